/*
 * Serializable record of a scene's path with its loaded and active flags.
 */
using System;

namespace Utilities
{
    [Serializable]
    public class SceneSetup
    {
        public bool isActive;
        public bool isLoaded;
        public string path;
    }
}
