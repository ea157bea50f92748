// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds, WaitForEndOfFrame and Coroutine: what a coroutine
// yields to say when it resumes (the frame loop in EngineLoop does the resuming).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Web,
            Nested
        }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal Wait m_Wait;
        internal long m_YieldFrame;
        internal double m_Until;
        internal WWW m_WWW;
        internal Coroutine m_Inner;
        internal Coroutine m_Parent;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }
    }
}
