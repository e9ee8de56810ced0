// Stand-in for the Unity engine: Time, advanced by the player loop once a frame.
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float smoothDeltaTime { get; private set; }

        public static float realtimeSinceStartup
        {
            // Here this only steps when a frame begins; Unity reads it from the real clock, so it
            // also moves during a frame.
            get { return unscaledTime; }
        }

        public static int frameCount { get; private set; }

        public static float fixedTime { get; internal set; }

        public static float fixedDeltaTime { get; set; }

        public static float maximumDeltaTime { get; set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        static Time()
        {
            Reset();
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            smoothDeltaTime = 0f;
            frameCount = 0;
            fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            _timeScale = 1f;
        }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            unscaledDeltaTime = Mathf.Min(realDelta, maximumDeltaTime);
            unscaledTime += realDelta;
            deltaTime = unscaledDeltaTime * _timeScale;
            time += deltaTime;
            smoothDeltaTime = smoothDeltaTime == 0f ? deltaTime : Mathf.Lerp(smoothDeltaTime, deltaTime, 0.2f);
        }
    }
}
