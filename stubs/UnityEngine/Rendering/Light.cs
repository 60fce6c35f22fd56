// Stand-in for Unity's Light and AudioListener: their settings are kept and read back; nothing is lit or heard.
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public float colorTemperature { get; set; } = 6570f;
        public bool useColorTemperature { get; set; }
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
    }

    public sealed class AudioListener : Behaviour
    {
        static float volumeValue = 1f;
        static bool hooked;

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Host.Resetting += () => { volumeValue = 1f; pause = false; };
        }

        /// <summary>The master volume (0..1), kept and read back.</summary>
        public static float volume { get { Hook(); return volumeValue; } set { Hook(); volumeValue = Mathf.Clamp01(value); } }

        static bool pauseValue;
        /// <summary>Whether all audio is paused, kept and read back.</summary>
        public static bool pause { get { Hook(); return pauseValue; } set { Hook(); pauseValue = value; } }

        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
    }

    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }
}
