// Stand-in for the engine (UnityEngine): plain, written from how the game calls it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal readonly int _id = ++_nextId;
        internal bool _destroyed;
        string _name;
        public HideFlags hideFlags;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        /// <summary>
        /// This stub returns only the name, unlike Unity, whose ToString adds the type in
        /// parentheses after the name.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj)
        {
            if (obj) EngineLoop.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go) go.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        /// <summary>
        /// Only components are searched here, so asking for GameObject gives null, unlike Unity,
        /// which can also return an active GameObject.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var c in EngineLoop.Components)
                if (!c._destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var c in EngineLoop.Components)
                if (!c._destroyed && c is T t && c.gameObject.activeInHierarchy) list.Add(t);
            return list.ToArray();
        }

        public static Object Instantiate(Object original) => Clone(original, null);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        // Clones the whole hierarchy, copies every field and points references into the original at the clones.
        static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneObject(source, parent, map);
            root.name = source.name + "(Clone)";
            if (parent == null)
            {
                root.transform._localPosition = source.transform.position;
                root.transform._localRotation = source.transform.rotation;
            }
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (root.activeInHierarchy) EngineLoop.Activate(root, true);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform, source._activeSelf);
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            map[source.transform] = go.transform;
            var st = source.transform;
            var t = go.transform;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (st is RectTransform sr) ((RectTransform)t).anchoredPosition = sr.anchoredPosition;
            if (parent != null) t.Attach(parent);
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                map[c] = go.AddComponentInternal(c.GetType(), false);
            }
            foreach (var child in st._children) CloneObject(child.gameObject, t, map);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] FieldsOf(Type type)
        {
            if (_fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return _fields[type] = list.ToArray();
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
            // Every instance field is copied, including private and unserialized ones. Reference
            // values other than arrays, such as lists, are shared with the original. Unity copies
            // only serialized fields and gives the clone its own serialized lists and objects.
            foreach (var f in FieldsOf(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map));
            to.OnCloned();
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                if (copy.Rank == 1 && typeof(Object).IsAssignableFrom(copy.GetType().GetElementType()))
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
