// Stand-in for the publisher SDK's DPBase (DRATEREX.Base): it launches the SDK's utilities and modules (ads, cross-promotion, offers) and says whether one covers the screen. Nothing is shown.
using System;
using UnityEngine;

namespace DRATEREX.Base
{
    public class DPBase
    {
        static DPBase instance;

        static DPBase() { Host.Resetting += () => { instance = null; IsOnScreen = false; }; }

        public static DPBase Instance { get { return instance ?? (instance = new DPBase()); } }

        /// <summary>Whether one of the SDK's modules covers the screen; the host sets it while one would.</summary>
        public static bool IsOnScreen { get; set; }

        public bool Launched { get; private set; }

        public event Action UtilitiesAndModulesLaunched;

        public void LaunchUtilitiesAndModules()
        {
            Launched = true;
            if (UtilitiesAndModulesLaunched != null) UtilitiesAndModulesLaunched();
        }
    }
}
