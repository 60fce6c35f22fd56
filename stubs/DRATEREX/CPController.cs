// Stand-in for the publisher SDK's cross-promotion controllers (DRATEREX.CrossPromotion, DRATEREX.CrossPromotion3): whether their buttons are animated in. Nothing is shown.
using UnityEngine;

namespace DRATEREX.CrossPromotion
{
    public static class CPController
    {
        static CPController() { Host.Resetting += () => IsIn = false; }

        public static bool IsIn { get; private set; }

        public static void AnimateCrossPromotionIn() { IsIn = true; }

        public static void AnimateCrossPromotionOut() { IsIn = false; }
    }
}

namespace DRATEREX.CrossPromotion3
{
    public static class CP3Controller
    {
        static CP3Controller() { Host.Resetting += () => IsIn = false; }

        public static bool IsIn { get; private set; }

        public static void AnimateIn() { IsIn = true; }

        public static void AnimateOut() { IsIn = false; }
    }
}
