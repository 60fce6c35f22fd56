/*
 * Module settings under the key "DPIAP", adding four serialized string settings to the shared
 * module fields: two identifiers and two payment keys.
 */
using System;

namespace DRATEREX.Base
{
    /// <summary>
    /// Defines the template for IAP Data
    /// </summary>
    [Serializable]
    public class IAPInformationData : ModuleInformationData
    {
        public override string ModuleKey
        {
            get
            {
                return "DPIAP";
            }
        }

        public string huaweiAppID;

        public string huaweiCPID;

        public string huaweiPublicPaymentKey;

        public string huaweiPrivatePaymentKey;
    }
}
