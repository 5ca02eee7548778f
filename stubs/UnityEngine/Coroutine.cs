// Stand-in for the Unity engine (UnityEngine): Coroutine and the yield instructions (WaitForSeconds, WaitForEndOfFrame).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string method;
        internal bool done;
        readonly IEnumerator routine;
        object wait;
        int frame;
        bool lateYield;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.routine = routine;
            this.method = method;
        }

        // Whether the yielded value lets the routine go on in this phase of the current frame.
        internal bool Ready(bool endPhase)
        {
            bool later = frame < EngineHost.frame;
            if (wait is WaitForEndOfFrame) return endPhase && (later || !lateYield);
            if (endPhase) return false;
            if (wait is WaitForSeconds) return later && Time.time >= until;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            return later;
        }

        internal void Advance()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            wait = routine.Current;
            frame = EngineHost.frame;
            lateYield = EngineHost.endPhase;
            if (wait is WaitForSeconds) until = Time.time + ((WaitForSeconds)wait).seconds;
            if (wait is IEnumerator) wait = owner.StartCoroutine((IEnumerator)wait);
        }
    }
}
