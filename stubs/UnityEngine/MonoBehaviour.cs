// Stand-in for the Unity engine (UnityEngine): Behaviour and MonoBehaviour (messages, coroutines, Invoke by name).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && gameObject.activeInHierarchy) EngineHost.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            awoken = started = false;
        }

        internal override void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                EngineHost.Send(this, "Awake");
            }
            if (enabled && gameObject.activeInHierarchy) EngineHost.Send(this, "OnEnable");
        }

        internal void Disable()
        {
            StopAllCoroutines();
            if (awoken && enabled) EngineHost.Send(this, "OnDisable");
        }

        // Runs the routine at once up to its first yield, like the engine.
        public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            return Run(EngineHost.Send(this, methodName) as IEnumerator, methodName);
        }

        Coroutine Run(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            // A name with no matching method gives null here without a log; Unity logs an error.
            if (routine == null) return null;
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineHost.routines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.routines.Where(c => c.owner == this && c.method == methodName))
                c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.routines.Where(c => c.owner == this))
                c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add(new EngineHost.Pending { target = this, method = methodName, at = Time.time + time });
        }

        public void CancelInvoke(string methodName) { EngineHost.invokes.RemoveAll(p => p.target == this && p.method == methodName); }

        public bool IsInvoking(string methodName) { return EngineHost.invokes.Exists(p => p.target == this && p.method == methodName); }
    }
}
