// Stand-in for the Unity engine: game time moves a fixed step each frame; real time is the clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static float _time, _unscaledTime;
        private static int _frameCount;

        public static float timeScale { get; set; } = 1f;
        public static float time { get { return _time; } }
        public static float deltaTime { get { return _frameCount == 0 ? 0f : PlayerLoop.FrameStep * timeScale; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        public static float unscaledDeltaTime { get { return _frameCount == 0 ? 0f : PlayerLoop.FrameStep; } }
        /// <summary>
        /// Unity smooths this over recent frames; this stub gives deltaTime unsmoothed.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Tracks time here; Unity advances fixedTime in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime { get { return _time; } }
        public static float timeSinceLevelLoad { get { return _time; } }
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return _frameCount; } }

        internal static void Advance()
        {
            _frameCount++;
            _time += PlayerLoop.FrameStep * timeScale;
            _unscaledTime += PlayerLoop.FrameStep;
        }

        internal static void Reset()
        {
            _time = 0f;
            _unscaledTime = 0f;
            _frameCount = 0;
            timeScale = 1f;
        }
    }
}
