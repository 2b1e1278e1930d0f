// Stand-in of Unity's UnityEngine.Time for running the game's scripts outside Unity.
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        // advanced by StandIn.Player.Step
        internal static double Now;
        internal static double UnscaledNow;
        internal static double FixedNow;
        internal static float Delta;
        internal static float UnscaledDelta;
        internal static int Frame;
        internal static bool InFixedStep;

        // inside FixedUpdate Unity reports the fixed step, as here
        public static float deltaTime => InFixedStep ? fixedDeltaTime : Delta;
        public static float unscaledDeltaTime => UnscaledDelta;
        public static float unscaledTime => (float)UnscaledNow;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount => Frame;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0 ? 0 : value;
        }
    }
}
