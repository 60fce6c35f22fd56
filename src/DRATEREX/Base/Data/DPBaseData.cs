/*
 * Loads the bundled runtime setup from a JSON text resource, then fills its device section with
 * the advertising identifier. GetRuntimeCoreData builds a fresh coreData on each call and
 * deserializes the resource into it with JsonUtility. It then starts the identifier request, and
 * the result callback writes into that same object after it has been returned.
 */
using UnityEngine;

namespace DRATEREX.Base.Data
{
    /// <summary>
    /// Provides runtime data containing information about overall setup.
    /// </summary>
    public class DPBaseData
    {
        #region Private Variables

        private static readonly string baseDataLogTag = "<color=orange>" + typeof(DPBaseData).Name + "</color>";

        private string jsonData;
        private DPBaseRuntimeCoreData coreData;

        private const string BaseRuntimeDataResource = "DPBaseRuntimeData";

        #endregion

        public DPBaseData()
        {
        }

        #region Public Methods

        /// <summary>
        /// Returns DPBaseRuntimeCoreData
        /// </summary>
        public DPBaseRuntimeCoreData GetRuntimeCoreData()
        {
            DPLogger.Log(baseDataLogTag, "Reading runtime core data.");

            coreData = new DPBaseRuntimeCoreData();

            jsonData = Resources.Load(BaseRuntimeDataResource).ToString();

            if (jsonData != null)
            {
                coreData = JsonUtility.FromJson<DPBaseRuntimeCoreData>(jsonData);
            }

            ReadDeviceInformationData();

            return coreData;
        }

        private void ReadDeviceInformationData()
        {
            DPLogger.Log(baseDataLogTag, "Reading device information data.");

            if (!Application.RequestAdvertisingIdentifierAsync(OnRequestAdvertisingIdentifierComplete))
            {
                // When Unity refuses the asynchronous request, the same handler runs at once with
                // an empty ID and tracking off.
                OnRequestAdvertisingIdentifierComplete(string.Empty, false, string.Empty);
            }
        }

        private void OnRequestAdvertisingIdentifierComplete(string advertisingId, bool trackingEnabled, string errorMsg)
        {
            // These fields land on the instance already handed to the caller, so they may be
            // filled after the return.
            coreData.deviceInformationData.advertisingIdentifier = advertisingId;
            coreData.deviceInformationData.advertisingIdentifierEnabled = trackingEnabled;
        }

        #endregion
    }
}
