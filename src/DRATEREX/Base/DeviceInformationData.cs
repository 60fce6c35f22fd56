namespace DRATEREX.Base
{
    /// <summary>
    /// Not marked Serializable, so JsonUtility does not fill it as a nested field; its values come
    /// from the advertising ID request.
    /// </summary>
    public class DeviceInformationData
    {
        #region Public Variables

        // Specifies the GUID for the advertising ID.
        public string advertisingIdentifier;

        // True if advertising tracking is enabled on the device.
        public bool advertisingIdentifierEnabled;
        #endregion
    }
}
