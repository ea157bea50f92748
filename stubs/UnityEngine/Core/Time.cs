// Stand-in for UnityEngine.Time: the game clock of the frame loop (exactly 1/30 s a frame, fixed step 0.02 s).
namespace UnityEngine
{
    public static class Time
    {
        internal const float c_FixedStep = 0.02f;

        // Inside FixedUpdate the clock reads the fixed-step time, as in Unity.
        public static float time
        {
            get { return (float)(EngineLoop.s_InFixedUpdate ? EngineLoop.s_FixedTime : EngineLoop.s_Time); }
        }

        public static float deltaTime
        {
            get { return EngineLoop.s_InFixedUpdate ? c_FixedStep : EngineLoop.FrameTime; }
        }

        public static float fixedDeltaTime
        {
            get { return c_FixedStep; }
        }

        // The run is repeatable: real time follows the frame clock.
        public static float realtimeSinceStartup
        {
            get { return (float)EngineLoop.s_Time; }
        }

        public static int frameCount
        {
            get { return (int)EngineLoop.s_Frame; }
        }
    }
}
