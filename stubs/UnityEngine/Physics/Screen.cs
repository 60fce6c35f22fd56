// Stand-in for Unity's Screen: the size the host sets (1920x1080 by default), read by the camera and the UI.
namespace UnityEngine
{
    public static class Screen
    {
        const int DefaultWidth = 1920;
        const int DefaultHeight = 1080;

        static int widthValue = DefaultWidth;
        static int heightValue = DefaultHeight;

        static Screen()
        {
            Host.Resetting += () =>
            {
                widthValue = DefaultWidth;
                heightValue = DefaultHeight;
                fullScreen = true;
            };
        }

        /// <summary>In pixels; the host may set it (stand-in only).</summary>
        public static int width { get { return widthValue; } set { widthValue = value; } }
        public static int height { get { return heightValue; } set { heightValue = value; } }

        public static bool fullScreen { get; set; } = true;
    }
}
