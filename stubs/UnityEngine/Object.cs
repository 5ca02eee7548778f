// Stand-in for the Unity engine (UnityEngine): Object, the base of GameObject and components, with fake null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) EngineHost.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { return FindAll(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T)).Cast<T>().ToArray(); }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy))
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.Where(type.IsInstanceOfType)) yield return c;
            }
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Awake and OnEnable of the copy run inside Instantiate(original), before the position
            // and rotation are set. Unity places the copy first, so its Awake already sees the new
            // position.
            Object copy = Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        // Deep copy of the GameObject tree; fields pointing inside the tree are re-pointed at the copies.
        public static Object Instantiate(Object original)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(root, null, map);
            copy.name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                Repoint(pair.Value, map);
            copy.Activated();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.activeSelf || src.prefab);
            map[src] = go;
            go.layer = src.layer;
            Transform t = go.transform;
            map[src.transform] = t;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            t.SetParentRaw(parent);
            foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // unlike Unity's Instantiate, which copies only serialized fields and leaves the
                // rest at their defaults.
                Component cc = (Component)c.MemberwiseClone();
                cc.Attach(go);
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, t, map);
            return go;
        }

        static void Repoint(Object copy, Dictionary<Object, Object> map)
        {
            for (Type type = copy.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                RepointFields(copy, type, map);
        }

        static void RepointFields(object copy, Type type, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object v = f.GetValue(copy);
                if (v is Delegate) f.SetValue(copy, null);
                else if (v is Object && map.ContainsKey((Object)v)) f.SetValue(copy, map[(Object)v]);
                else if (v is Array || v is IList && v.GetType().IsGenericType)
                {
                    // Arrays and lists are serialized by value: each copy gets its own.
                    IList list = v is Array ? (IList)((Array)v).Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] is Object && map.ContainsKey((Object)list[i])) list[i] = map[(Object)list[i]];
                    f.SetValue(copy, list);
                }
            }
        }
    }
}
