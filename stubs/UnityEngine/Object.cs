// Part of the Unity engine stand-in: UnityEngine.Object (destroyed equals null, Destroy, Instantiate as a deep copy, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61,
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;

        public string name
        {
            get { return this is Component c && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { if (this is Component c && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        private static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if ((object)go == null) return;
            Transform t = go.m_Transform;
            while ((object)t.m_Parent != null) t = t.m_Parent;
            t.m_GameObject.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.LiveActiveObjects(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in EngineHost.LiveActiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }

        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, Vector3.zero, Quaternion.identity); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        // ---- the deep copy behind Instantiate

        private static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if ((object)srcGo == null)
            {
                Object copy;
                if (original.GetType().Assembly == typeof(Object).Assembly) copy = (Object)original.MemberwiseClone();
                else
                {
                    copy = (Object)NewInstance(original.GetType());
                    CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                }
                copy.m_Destroyed = false;
                copy.m_DestroyQueued = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(srcGo, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
            root.m_Name = srcGo.m_Name + "(Clone)";
            if (placed) { root.m_Transform.localPosition = position; root.m_Transform.localRotation = rotation; }
            EngineHost.GoLive(root, parent, placed);
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = GameObject.CreateAsset(src.m_Name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.CopyValuesFrom(src.m_Transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)NewInstance(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cc = CopyTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { EngineHost.LogException(e.InnerException); return RuntimeHelpers.GetUninitializedObject(t); }
        }

        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_CopyFields = new ConcurrentDictionary<Type, FieldInfo[]>();

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);
        }

        // Unity's serialized fields: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        // Engine types (this assembly) also keep their auto-property values.
        private static FieldInfo[] FieldsToCopy(Type type)
        {
            return s_CopyFields.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                        if (engine ? serialized || f.Name.EndsWith("k__BackingField", StringComparison.Ordinal) : serialized && IsSerializableType(f.FieldType))
                            list.Add(f);
                    }
                }
                return list.ToArray();
            });
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return Marked(t) || t.Assembly == typeof(Object).Assembly;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsClass && Marked(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(object);
        }

        private static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsToCopy(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            // A [Serializable] struct is copied field by field, so its references point into the copy too.
            if (t.IsValueType && Marked(t) && !t.IsPrimitive && !t.IsEnum && depth < 10)
            {
                object copy = Activator.CreateInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            if (Marked(t) && depth < 10)
            {
                object copy = NewInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
