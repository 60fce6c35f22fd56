using System;

namespace DRATEREX.Base
{
    /// <summary>
    /// Each module has to extend this base class, inside the Base.
    /// Contains version, extra parameters required to run the module, and the module key, such as 'DPCrosspromotion', used for identification.
    /// </summary>
    [Serializable]
    public abstract class ModuleInformationData
    {
        /// <summary>
        /// Public fields are what JsonUtility fills from the setup data; renaming one stops it
        /// loading.
        /// </summary>
        public bool enabled;
        public string version;
        public string apiVersion;
        public string[] dataFetchingArguments;

        /// <summary>
        /// Each subclass returns a constant key that identifies the module.
        /// </summary>
        public abstract string ModuleKey { get; }
    }
}
