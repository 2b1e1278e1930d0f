// Stand-in of Unity's UnityEngine.Time for running the game's scripts outside Unity.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static float _timeScale = 1f;

        // advanced by StandIn.Player.Step
        internal static double Now;
        internal static double UnscaledNow;
        internal static double FixedNow;
        internal static float Delta;
        internal static float UnscaledDelta;
        internal static int Frame;
        internal static bool InFixedStep;

        // inside FixedUpdate Unity reports the fixed step and the fixed clock, as here
        public static float deltaTime => InFixedStep ? fixedDeltaTime : Delta;
        public static float time => (float)(InFixedStep ? FixedNow : Now);
        public static float unscaledDeltaTime => UnscaledDelta;
        public static float unscaledTime => (float)UnscaledNow;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount => Frame;
        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0 ? 0 : value;
        }
    }
}
