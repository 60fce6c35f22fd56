// Stand-in for the publisher SDK's interstitial ads (DRATEREX.Interstitial.Core): counts the remote-settings updates asked for. No ad is fetched or shown.
using UnityEngine;

namespace DRATEREX.Interstitial.Core
{
    public class DPInterstitialManager
    {
        static DPInterstitialManager instance;

        static DPInterstitialManager() { Host.Resetting += () => instance = null; }

        public static DPInterstitialManager Instance { get { return instance ?? (instance = new DPInterstitialManager()); } }

        public int RemoteSettingsUpdates { get; private set; }

        public void UpadateRemoteSettingsInterstitialData() { RemoteSettingsUpdates++; }
    }
}
