using System;

namespace DRATEREX.Base
{
    /// <summary>
    /// The SDK's setup as read from the DPBaseRuntimeData resource, with the device's advertising
    /// data filled in after.
    /// </summary>
    [Serializable]
    public class DPBaseRuntimeCoreData
    {
        public BaseInformationData baseInformationData;
        public CrossPromotionInformationData crossPromotionInformationData;
        public IAPInformationData iapInformationData;
        public DeviceInformationData deviceInformationData = new DeviceInformationData();
    }
}
