// Stand-in for UnityEngine.Time (engine not rebuilt): a fixed step a frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The unscaled length of one frame of the stand-in's loop.</summary>
        public static float frameStep = 0.02f;
        static float levelLoadTime;
        internal static bool inFixed;
        static float scaledDelta, scaledTime, unscaled;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => inFixed ? fixedDeltaTime * timeScale : scaledDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => scaledTime;
        public static float unscaledTime => unscaled;
        /// <summary>
        /// Here this is the same sum of fixed frame steps as unscaledTime, not wall-clock time as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup => unscaled;
        public static float timeSinceLevelLoad => scaledTime - levelLoadTime;
        public static int frameCount { get; private set; }

        internal static void ResetClock() { scaledDelta = scaledTime = unscaled = levelLoadTime = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = frameStep;
            unscaled += frameStep;
            scaledDelta = frameStep * timeScale;
            scaledTime += scaledDelta;
        }
        internal static void OnLevelLoaded() => levelLoadTime = scaledTime;
    }
}
