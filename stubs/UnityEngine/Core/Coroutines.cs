// Stand-in for the Unity engine's coroutine types: Coroutine and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    // Runs as a nested routine that keeps waiting until the unscaled clock reaches its end.
    public class WaitForSecondsRealtime : IEnumerator
    {
        readonly float m_Time;
        float m_Until = -1f;
        public WaitForSecondsRealtime(float time) { m_Time = time; }
        public object Current { get { return null; } }
        public bool MoveNext()
        {
            if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + m_Time;
            if (Time.realtimeSinceStartup < m_Until) return true;
            m_Until = -1f;
            return false;
        }
        public void Reset() { }
    }
}
