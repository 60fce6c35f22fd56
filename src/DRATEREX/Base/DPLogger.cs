using UnityEngine;

namespace DRATEREX.Base
{
    /// <summary>
    /// Logs the SDK's messages under a tag.
    /// </summary>
    public static class DPLogger
    {
        public static void Log(string tag, string message)
        {
            Debug.Log(tag + ": " + message);
        }
    }
}
