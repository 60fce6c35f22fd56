// Stand-in for the publisher SDK's in-app purchases (DRATEREX.IAP): the game's listener is told of setup and purchases, and the starter offer is shown or hidden. Nothing is paid: only a test's own Buy reports a purchase.
using UnityEngine;

namespace DRATEREX.IAP
{
    public interface IIAPListener
    {
        void DoSetupCompleted();
        void DoToggleStoreUI(bool isOpen);
        void DoItemBought(string ID);
    }

    public static class IAP
    {
        static IIAPListener listener;

        static IAP() { Host.Resetting += () => { listener = null; IsStarterUIShown = false; }; }

        public static bool IsStarterUIShown { get; private set; }

        public static void Init(IIAPListener iapListener)
        {
            listener = iapListener;
            listener.DoSetupCompleted();
        }

        public static void ShowStarterUI() { IsStarterUIShown = true; }

        public static void HideStarterUI() { IsStarterUIShown = false; }

        /// <summary>Stand-in only: a purchase of the item completes (only a test calls this).</summary>
        public static void Buy(string itemId)
        {
            if (listener != null) listener.DoItemBought(itemId);
        }
    }
}
