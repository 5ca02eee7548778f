// Stand-in for the Unity engine (UnityEngine): EngineHost, the frame loop and hooks the host program and tests drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Pending
        {
            public MonoBehaviour target;
            public string method;
            public float at;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<string> guiPressed = new HashSet<string>();
        static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        static readonly HashSet<string> guiNext = new HashSet<string>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;
        internal static bool endPhase;
        internal static string levelToLoad;
        internal static AsyncOperation levelOp;

        public static Func<string, bool> SceneBuilder;
        public static event Action OnFrame;
        public static string PersistentDataPath { get; set; }
        public static string ResourcesPath { get; set; }
        public static string LoadedLevel { get; internal set; }
        public static bool QuitRequested { get; internal set; }
        public static string LastOpenedUrl { get; internal set; }
        public static IEnumerable<GameObject> AllObjects { get { return objects.ToArray(); } }

        static EngineHost()
        {
            ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
        }

        public static void PressKey(KeyCode key) { keysNext.Add(key); }
        public static void PressGuiButton(string text) { guiNext.Add(text); }

        // A prefab stays out of the running scene (no messages, not found); its copies start active.
        public static void MarkPrefab(GameObject go)
        {
            go.Deactivated();
            go.prefab = true;
        }

        public static void Step(float dt)
        {
            frame++;
            // Time moves only by the dt each Step is given, never by the clock as in Unity, so a
            // run's timing depends only on the steps passed in.
            Time.deltaTime = dt;
            Time.time += dt;
            Time.timeSinceLevelLoad += dt;
            Swap(keysNext, keysDown);
            Swap(guiNext, guiPressed);
            OnFrame?.Invoke();
            MonoBehaviour[] live = Live();
            foreach (MonoBehaviour mb in live.Where(m => !m.started && Runs(m)))
            {
                mb.started = true;
                object r = Send(mb, "Start");
                if (r is System.Collections.IEnumerator) mb.StartCoroutine((System.Collections.IEnumerator)r);
            }
            Each(live, "Update");
            foreach (Pending p in invokes.Where(p => p.at <= Time.time).ToList())
            {
                invokes.Remove(p);
                if (p.target != null) Send(p.target, p.method);
            }
            RunRoutines();
            Each(live, "LateUpdate");
            // OnGUI runs once per frame here, while Unity calls it once per GUI event (layout,
            // repaint, input), which is usually several times a frame.
            Each(Live(), "OnGUI");
            endPhase = true;
            RunRoutines();
            endPhase = false;
            guiPressed.Clear();
            keysDown.Clear();
            // Destroyed objects go only here, after OnGUI and the end-of-frame routines, while
            // Unity destroys them once the Update loop ends and before rendering.
            DestroyPending();
            if (levelToLoad != null) LoadPendingLevel();
        }

        public static void Reset()
        {
            levelToLoad = null;
            foreach (GameObject go in objects.ToArray()) Kill(go);
            // Objects made by OnDestroy handlers above (a singleton asked for again) go too.
            foreach (GameObject go in objects.ToArray()) Kill(go);
            objects.Clear();
            toDestroy.Clear();
            routines.Clear();
            invokes.Clear();
            keysNext.Clear();
            guiNext.Clear();
            frame = 0;
            Time.time = Time.deltaTime = Time.timeSinceLevelLoad = 0;
            SceneBuilder = null;
            OnFrame = null;
            LoadedLevel = LastOpenedUrl = null;
            QuitRequested = false;
            AudioSource.Played.Clear();
        }

        static void Swap<T>(HashSet<T> next, HashSet<T> now)
        {
            now.Clear();
            now.UnionWith(next);
            next.Clear();
        }

        static MonoBehaviour[] Live()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
        }

        static bool Runs(MonoBehaviour mb) { return mb.awoken && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy; }

        static void Each(MonoBehaviour[] live, string message)
        {
            foreach (MonoBehaviour mb in live)
                if (mb.started && Runs(mb)) Send(mb, message);
        }

        static void RunRoutines()
        {
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.owner.destroyed) c.done = true;
                else if (!c.done && c.Ready(endPhase)) c.Advance();
            routines.RemoveAll(c => c.done);
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                // A queued Transform is dropped silently by the test below, while Unity also keeps
                // it but logs an error.
                if (o is GameObject) Kill((GameObject)o);
                else if (o is Component && !(o is Transform) && !o.destroyed) Kill((Component)o);
            }
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            // The object's own OnDestroy runs before its children go, as in the engine.
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(m => m.awoken).ToArray()) Send(mb, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
            foreach (Component c in go.components.ToArray()) Kill(c, false);
            go.destroyed = true;
            go.transform.SetParentRaw(null);
            objects.Remove(go);
        }

        static void Kill(Component c, bool notify = true)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (notify && mb != null && mb.awoken) Send(mb, "OnDestroy");
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        static void LoadPendingLevel()
        {
            string name = levelToLoad;
            AsyncOperation op = levelOp;
            levelToLoad = null;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.prefab).ToArray()) Kill(go);
            Time.timeSinceLevelLoad = 0;
            LoadedLevel = name;
            if (SceneBuilder == null || !SceneBuilder(name)) Debug.LogError("Level '" + name + "' couldn't be loaded");
            if (op != null) op.isDone = true;
        }

        // Calls a parameterless method by name (private too, base classes too); exceptions are logged as the engine does.
        internal static object Send(MonoBehaviour target, string name)
        {
            Type type = target.GetType();
            var key = (type, name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
