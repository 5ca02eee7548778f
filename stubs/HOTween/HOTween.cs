// Stands in for HOTween (Holoville): the tween engine, ticked by its own DontDestroyOnLoad "HOTween" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public class HOTween : MonoBehaviour
    {
        static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
        static HOTween runner;

        public static Tweener To(object target, float duration, TweenParms p) { return Run(new Tweener(target, duration, p, false)); }
        public static Tweener From(object target, float duration, TweenParms p) { return Run(new Tweener(target, duration, p, true)); }

        public static int Kill(Tweener t)
        {
            if (t == null || t.IsDone) return 0;
            t.Kill();
            return 1;
        }

        static Tweener Run(Tweener t)
        {
            Add(t);
            return t;
        }

        internal static void Add(ABSTweenComponent c)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("HOTween");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<HOTween>();
            }
            if (!running.Contains(c)) running.Add(c);
        }

        internal static void Remove(ABSTweenComponent c) { running.Remove(c); }

        void Update()
        {
            foreach (ABSTweenComponent c in running.ToArray())
            {
                try { c.Step(Time.deltaTime); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Kill();
                }
            }
            running.RemoveAll(c => c.IsDone);
        }

        void OnDestroy()
        {
            if (runner == this) running.Clear();
        }
    }
}
