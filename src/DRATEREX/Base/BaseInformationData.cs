/*
 * Serializable holder of three boolean switches, each false by default.
 */
using System;

namespace DRATEREX.Base
{
    [Serializable]
    public class BaseInformationData
    {
        public bool killOutgoingTraffic;
        public bool killParentsLock;
        public bool forceTestModeOn;
    }
}
