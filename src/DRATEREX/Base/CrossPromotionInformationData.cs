/*
 * Module settings under the key "DPCrosspromotion", adding one serialized integer overlay mode to
 * the shared module fields.
 */
using System;

namespace DRATEREX.Base
{
    [Serializable]
    public class CrossPromotionInformationData : ModuleInformationData
    {
        public int overlayMode;

        public override string ModuleKey
        {
            get
            {
                return "DPCrosspromotion";
            }
        }
    }
}
