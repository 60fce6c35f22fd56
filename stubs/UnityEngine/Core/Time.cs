// Stand-in for Unity's Time: the frame clock that Host.Frame advances by a fixed delta.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; } = Host.FrameDelta;
        public static float unscaledDeltaTime { get { return Host.FrameDelta; } }
        /// <summary>
        /// FixedUpdate here runs once per frame regardless; in Unity this value sets its step.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Host.FrameDelta;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta * timeScale;
            time += deltaTime;
            unscaledTime += delta;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0;
            unscaledTime = 0;
            timeScale = 1f;
            deltaTime = Host.FrameDelta;
        }
    }
}
