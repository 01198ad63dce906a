// Stand-in for the Unity engine (UnityEngine): Object with Unity's null rule, Instantiate (cloning as Unity does), Destroy, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] string m_Name = "";
        internal static int NewId() => ++nextId;

        public string name
        {
            get => this is Component c && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.name : m_Name;
            set { if (this is Component c && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.name = value; else m_Name = value ?? ""; }
        }
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => id;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        /// <summary>The object itself if a GameObject, a component's GameObject, else null.</summary>
        internal static GameObject GameObjectOf(Object o) => o as GameObject ?? (o as Component)?.gameObject;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation, false, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation, false, true);

        /// <summary>Destroyed at the end of the frame (or when t seconds of game time have passed).</summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            if (IsNull(go)) return;
            // Any object under a parent marks its whole root here. Unity honours DontDestroyOnLoad
            // only on a root GameObject or a component on one, and otherwise logs a warning and
            // keeps nothing.
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Engine.FindObjects(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.FindObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    /// <summary>Instantiate: a fresh copy of the hierarchy, serialized fields copied as Unity copies them.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3 pos, Quaternion rot, bool parentGiven = false, bool placed = false)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = Object.GameObjectOf(original);
            if (srcGo == null)
            {
                // assets (sprites, clips, materials): a shallow copy
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                foreach (var f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
                copy.id = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            bool asset = Engine.InAssetScope;
            GameObject root = CreateTree(srcGo, map, pairs, asset);
            root.name = srcGo.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, src.GetType(), typeof(Component), map);
            Transform t = root.transform;
            if (placed)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = pos; t.rotation = rot;
            }
            else if (parent != null) t.SetParent(parent, worldStays);
            if (!asset) Engine.Activate(root);
            return map[original];
        }

        static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs, bool asset)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, asset);
            go.activeSelfRaw = src.activeSelf;
            go.tag = src.tag;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (Object.IsNull(c)) continue;
                Component n = c is Transform ? go.transform : go.AttachRaw(c.GetType());
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform.children)
            {
                var cgo = CreateTree(child.gameObject, map, pairs, asset);
                cgo.transform.AttachTo(go.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static FieldInfo[] SerializedFields(Type t, Type stop)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (Type k = t; k != null && k != stop && k != typeof(object); k = k.BaseType)
                    foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        bool marked = f.IsDefined(typeof(SerializeField), true);
                        if (!f.IsPublic && !marked) continue;
                        if (!marked || f.FieldType != typeof(object)) { if (!Serializable(f.FieldType, 0)) continue; }
                        list.Add(f);
                    }
                return fieldCache[t] = list.ToArray();
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Serializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return !t.IsGenericType;
            if (depth > 0 && (t.IsArray || IsList(t))) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), 1);
            if (IsList(t)) return Serializable(t.GetGenericArguments()[0], 1);
            if (typeof(Events.UnityEvent).IsAssignableFrom(t)) return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static void CopyFields(object src, object dst, Type t, Type stop, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(t, stop))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                var src = (IList)v; var n = (IList)Activator.CreateInstance(t);
                foreach (var e in src) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (!Serializable(t, 0)) return v;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in SerializedFields(t, typeof(object)))
                f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped in this stub, while Unity's HeaderAttribute keeps it in a public
    /// header field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// Unity's SpaceAttribute also has a constructor taking a height and keeps it in a height
    /// field; this one takes none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } }
    /// <summary>
    /// The bounds are ignored here, while Unity's RangeAttribute keeps them in public min and max
    /// fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type is taken here, whereas Unity's RequireComponent also has
        /// constructors for two and three types that fill m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    // Unused by src/, but src/ imports this namespace, and a namespace exists in an assembly only through a type.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { }
}
