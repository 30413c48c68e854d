// Stand-in for Unity's coroutine handle and yield instructions (run by StandIn.Coroutines).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object waitingOn;
        internal double resumeAt;
        internal int yieldFrame;
        internal bool endOfFrame;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    /// <summary>
    /// Unity's class derives from CustomYieldInstruction. Here it is a plain class, neither a
    /// YieldInstruction nor an IEnumerator.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    // A yield instruction that waits while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Only 0 until done and then 1, while Unity reports progress in between.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
    }
}
