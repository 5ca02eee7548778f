// Stands in for HOTween's Tweener: tweens members of a target, found by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly object target;
        readonly TweenParms parms;
        readonly List<(MemberInfo m, object from, object to, ABSTweenPlugin plug)> props = new List<(MemberInfo, object, object, ABSTweenPlugin)>();
        float duration, elapsed;
        bool started;

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            this.target = target;
            this.duration = duration;
            this.parms = parms ?? new TweenParms();
            if (isFrom)
            {
                Setup(true);
                Apply(0f);
            }
        }

        void Setup(bool isFrom)
        {
            foreach (var (name, value, rel) in parms.props)
            {
                MemberInfo m = Find(target.GetType(), name);
                Type type = m is PropertyInfo ? ((PropertyInfo)m).PropertyType : ((FieldInfo)m).FieldType;
                ABSTweenPlugin plug = value as ABSTweenPlugin;
                object cur = Get(m), given = plug != null ? plug.endValue : value;
                if (given is IConvertible && given.GetType() != type) given = Convert.ChangeType(given, type);
                if (rel) given = Comb(cur, 1f, given, 1f);
                props.Add(isFrom ? (m, given, cur, plug) : (m, cur, given, plug));
            }
            // In this stub the speed-based duration is the distance of the first property only,
            // read as a number and divided by the given speed. For example, 0 to 10 at speed 5
            // lasts 2 seconds. HOTween instead has each property's plugin work out the duration,
            // vector properties included.
            if (parms.speedBased && props.Count > 0)
                duration = (float)(Math.Abs(Convert.ToDouble(props[0].to) - Convert.ToDouble(props[0].from)) / duration);
        }

        static MemberInfo Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetProperty(name, Flags) ?? t.GetField(name, Flags);
                if (m != null) return m;
            }
            throw new ArgumentException("HOTween: " + type.Name + " has no member " + name);
        }

        object Get(MemberInfo m) { return m is PropertyInfo ? ((PropertyInfo)m).GetValue(target) : ((FieldInfo)m).GetValue(target); }

        void Set(MemberInfo m, object v)
        {
            if (m is PropertyInfo) ((PropertyInfo)m).SetValue(target, v);
            else ((FieldInfo)m).SetValue(target, v);
        }

        // a*ka + b*kb for the tweenable types.
        static object Comb(object a, float ka, object b, float kb)
        {
            // In this stub only float, double, int, Vector3 and Color can be combined, and any
            // other type throws. HOTween also tweens types such as Vector2 and Quaternion through
            // its built-in plugins.
            if (a is float) return (float)a * ka + (float)b * kb;
            if (a is double) return (double)a * ka + (double)b * kb;
            if (a is int) return (int)Math.Round((int)a * ka + (int)b * (double)kb);
            if (a is Vector3)
            {
                Vector3 v = (Vector3)a, w = (Vector3)b;
                return new Vector3(v.x * ka + w.x * kb, v.y * ka + w.y * kb, v.z * ka + w.z * kb);
            }
            if (a is Color)
            {
                Color c = (Color)a, e = (Color)b;
                return new Color(c.r * ka + e.r * kb, c.g * ka + e.g * kb, c.b * ka + e.b * kb, c.a * ka + e.a * kb);
            }
            throw new ArgumentException("HOTween can't tween a " + a.GetType().Name);
        }

        void Apply(float t)
        {
            foreach (var p in props)
                Set(p.m, p.plug != null ? p.plug.Evaluate(p.from, p.to, t) : Comb(p.from, 1f - t, p.to, t));
        }

        void Begin()
        {
            started = true;
            if (props.Count == 0) Setup(false);
            if (parms.onStart != null) parms.onStart(this);
        }

        void Finish()
        {
            if (!started) Begin();
            Apply(1f);
            isComplete = true;
            if (parms.onComplete != null) parms.onComplete(this);
        }

        internal override float Step(float dt)
        {
            if (IsDone) return dt;
            if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
            {
                Kill();
                return dt;
            }
            elapsed += dt;
            if (elapsed < parms.delay) return 0f;
            if (!started) Begin();
            float run = elapsed - parms.delay;
            if (run < duration)
            {
                Apply(Ease(parms.ease, run / duration));
                return 0f;
            }
            Finish();
            return run - duration;
        }

        public override void Complete()
        {
            if (!IsDone) Finish();
        }

        static float Ease(EaseType e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case EaseType.EaseInBack: return t * t * ((s + 1) * t - s);
                case EaseType.EaseOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return -t * (t - 2);
                case EaseType.EaseOutCubic: t -= 1; return t * t * t + 1;
                case EaseType.EaseOutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + .984375f;
                default: return t;
            }
        }
    }
}
