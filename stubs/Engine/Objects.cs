// Stand-in for the Unity engine: objects, game objects, components and behaviours, the world's
// hierarchy, the editor's serializer defaults and Instantiate's deep copy. Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal readonly int m_InstanceId = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        /// <summary>GameObject: leaves the world with its children at the end of the frame (or after
        /// t seconds of scaled time). Component: is removed from its object.</summary>
        public static void Destroy(Object obj, float t = 0f) { World.Destroy(obj, t); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent); }

        /// <summary>Components of type T (or GameObjects) on objects active in the hierarchy.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object { return World.FindObjectsOfType<T>(); }

        // A destroyed object compares equal to null, as in the engine.
        static bool IsNull(Object o) { return o is null || o.m_Destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other)
        {
            if (other is null) return m_Destroyed;
            Object o = other as Object;
            return !(o is null) && this == o;
        }
        public override int GetHashCode() { return m_InstanceId; }
        public override string ToString() { return (GetName() ?? "") + " (" + GetType().FullName + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        readonly Transform m_Transform;
        string m_Tag = "Untagged";

        /// <summary>An active object with a Transform, a root of the world.</summary>
        public GameObject(string name)
        {
            SetName(name);
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            World.Roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub. Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                {
                    GameObject g = t.m_GameObject;
                    if (g.m_Destroyed || !g.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            // Only Awake and the stopping of coroutines follow an activity change here. Unity also
            // sends OnEnable or OnDisable to the enabled behaviours that became active or
            // inactive, which this stub never does.
            World.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: " + componentType + " is not a concrete Component type");
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            Component c = (Component)Cloner.Create(componentType);
            c.m_GameObject = this;
            m_Components.Add(c);
            Cloner.InitSerialized(c, c.GetType(), 0);
            // Unity follows Awake with OnEnable on an enabled behaviour of an active object; this
            // stub sends no OnEnable.
            if (c is MonoBehaviour mb && activeInHierarchy) World.Awake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            CollectInChildren(this, list);
            return list.ToArray();
        }
        static void CollectInChildren<T>(GameObject go, List<T> list)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            foreach (Transform child in go.m_Transform.m_Children) CollectInChildren(child.m_GameObject, list);
        }

        /// <summary>The first active object of that name anywhere in the hierarchy, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in World.Roots.ToArray())
            {
                GameObject found = FindActive(root, name);
                if (!(found is null)) return found;
            }
            return null;
        }
        static GameObject FindActive(GameObject go, string name)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return null;
            // The whole name is compared, so a name holding a '/' finds nothing here. Unity's
            // GameObject.Find walks such a name as a path through the hierarchy.
            if (go.name == name) return go;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject found = FindActive(child.m_GameObject, name);
                if (!(found is null)) return found;
            }
            return null;
        }

        /// <summary>Calls the method of that name, public or not, on every MonoBehaviour of this
        /// object; with value as its argument when the method takes one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // In this stub, a method name that no behaviour declares is silently ignored. Unity's
            // SendMessage without options requires a receiver and logs an error when no behaviour
            // has the method.
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Messages.Send(mb, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject is null ? null : m_GameObject.transform; } }
        internal override string GetName() { return m_GameObject is null ? base.GetName() : m_GameObject.name; }
        internal override void SetName(string value) { if (m_GameObject is null) base.SetName(value); else m_GameObject.name = value; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        /// <summary>The first T on this object or a parent; inactive ones count when includeInactive.</summary>
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        /// <summary>
        /// Setting enabled sends nothing in this stub. On an active object, Unity calls OnEnable or
        /// OnDisable when the value changes.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;

        /// <summary>Runs the routine up to its first yield now, then once a frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }
    }

    /// <summary>The world: its root objects, activation and destruction.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly List<Object> s_EndOfFrame = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_Timed = new List<KeyValuePair<Object, double>>();

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) { list.RemoveAt(i); return; }
        }

        internal static bool Runnable(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && !(mb.m_GameObject is null) && mb.m_GameObject.activeInHierarchy;
        }

        /// <summary>Every MonoBehaviour on objects active in the hierarchy, parents first.</summary>
        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in Roots) Collect(root, list);
            return list;
        }
        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components) if (c is MonoBehaviour mb && !mb.m_Destroyed) list.Add(mb);
            foreach (Transform child in go.transform.m_Children) Collect(child.m_GameObject, list);
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            Messages.Call(mb, "Awake", null);
        }

        /// <summary>After activeSelf or the parent changed: Awake what became active, stop the
        /// coroutines of what became inactive.</summary>
        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) AwakeTree(go); else StopTree(go);
        }
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Awoken && !mb.m_Destroyed && go.activeInHierarchy) Awake(mb);
            foreach (Transform child in go.transform.m_Children.ToArray()) AwakeTree(child.m_GameObject);
        }
        static void StopTree(GameObject go)
        {
            foreach (Component c in go.m_Components) if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            foreach (Transform child in go.transform.m_Children) StopTree(child.m_GameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (t > 0f) s_Timed.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else if (!s_EndOfFrame.Exists(o => ReferenceEquals(o, obj))) s_EndOfFrame.Add(obj);
        }

        internal static void RunTimedDestroys()
        {
            for (int i = 0; i < s_Timed.Count; i++)
            {
                if (Time.s_Time + 1e-6 >= s_Timed[i].Value)
                {
                    Destroy(s_Timed[i].Key, 0f);
                    s_Timed.RemoveAt(i--);
                }
            }
        }

        internal static void RunEndOfFrameDestroys()
        {
            while (s_EndOfFrame.Count > 0)
            {
                Object[] batch = s_EndOfFrame.ToArray();
                s_EndOfFrame.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        /// <summary>
        /// No OnDisable or OnDestroy reaches the destroyed behaviours in this stub. Unity calls
        /// both when a behaviour's component or game object is destroyed.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                Transform t = go.transform;
                if (t.m_Parent is null) RemoveRef(Roots, go); else RemoveRef(t.m_Parent.m_Children, t);
                t.m_Parent = null;
                MarkTree(go);
            }
            else if (obj is Transform)
            {
                Console.Error.WriteLine("Destroying the Transform of a GameObject is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (!(c.m_GameObject is null)) RemoveRef(c.m_GameObject.m_Components, c);
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            else obj.m_Destroyed = true;
        }
        static void MarkTree(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.transform.m_Children) MarkTree(child.m_GameObject);
        }

        internal static void Clear()
        {
            foreach (GameObject root in Roots.ToArray()) DestroyNow(root);
            Roots.Clear();
            s_EndOfFrame.Clear();
            s_Timed.Clear();
        }

        internal static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject root in Roots) FindIn(root, list);
            return list.ToArray();
        }
        static void FindIn<T>(GameObject go, List<T> list) where T : Object
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            if (go is T g) list.Add(g);
            foreach (Component c in go.m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            foreach (Transform child in go.transform.m_Children) FindIn(child.m_GameObject, list);
        }
    }

    /// <summary>What the editor's serializer does: fields that it keeps, defaults it fills in,
    /// and Instantiate's deep copy.</summary>
    internal static class Cloner
    {
        const int MaxDepth = 10;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        enum Kind { Skip, Simple, ObjectRef, Array, List, Struct, Class }

        static readonly Dictionary<Type, Kind> s_Kinds = new Dictionary<Type, Kind>();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return RuntimeHelpers.GetUninitializedObject(type);
            try { return Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }
        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (CustomAttributeData a in f.CustomAttributes)
            {
                string n = a.AttributeType.Name;
                // In this stub, [SerializeReference] is treated like [SerializeField]. A null
                // class field therefore gets a new instance, and fields of abstract or interface
                // types are dropped. Unity leaves such fields null until they are assigned and
                // serializes them by reference, polymorphic types included.
                if (n == "SerializeField" || n == "SerializeFieldAttribute" || n == "SerializeReference") return true;
            }
            return false;
        }

        /// <summary>Fields the serializer keeps, declared on type t itself. Engine types (the
        /// stand-ins' own components) keep every field that is not [NonSerialized].</summary>
        static FieldInfo[] SerializedFields(Type t)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(t, out result)) return result;
            var list = new List<FieldInfo>();
            bool engine = IsEngineType(t) && typeof(Object).IsAssignableFrom(t);
            foreach (FieldInfo f in t.GetFields(Declared))
            {
#pragma warning disable SYSLIB0050 // [NonSerialized] is what the engine's serializer honours
                if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) continue;
#pragma warning restore SYSLIB0050
                if (!engine && !f.IsPublic && !HasSerializeField(f)) continue;
                if (KindOf(f.FieldType) == Kind.Skip) continue;
                list.Add(f);
            }
            result = list.ToArray();
            s_Fields[t] = result;
            return result;
        }

        static Kind KindOf(Type t)
        {
            Kind k;
            if (s_Kinds.TryGetValue(t, out k)) return k;
            s_Kinds[t] = Kind.Skip; // guards recursion through element types
            // This stub counts every struct as serializable and keeps arrays of arrays and lists
            // of lists. Unity serializes a custom struct only when it is marked [Serializable],
            // and it does not serialize multilevel types such as List<List<T>> or jagged arrays.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) k = Kind.Simple;
            else if (typeof(Object).IsAssignableFrom(t)) k = Kind.ObjectRef;
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsByRef) k = Kind.Skip;
            else if (t.IsArray) k = t.GetArrayRank() == 1 && KindOf(t.GetElementType()) != Kind.Skip ? Kind.Array : Kind.Skip;
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) k = KindOf(t.GetGenericArguments()[0]) != Kind.Skip ? Kind.List : Kind.Skip;
            else if (t.IsValueType) k = t.IsGenericTypeDefinition ? Kind.Skip : Kind.Struct;
            else if (t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsDefined(typeof(SerializableAttribute), false)
                     && !(t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))) k = Kind.Class;
            else k = Kind.Skip;
            s_Kinds[t] = k;
            return k;
        }

        static IEnumerable<Type> Chain(Type t)
        {
            for (; t != null && !IsEngineBase(t); t = t.BaseType) yield return t;
        }

        /// <summary>The editor's defaults: null [Serializable] class fields get an instance, null
        /// lists and arrays are empty, recursively.</summary>
        internal static void InitSerialized(object instance, Type type, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (Type t in Chain(type))
            {
                foreach (FieldInfo f in SerializedFields(t))
                {
                    Kind k = KindOf(f.FieldType);
                    object v = f.GetValue(instance);
                    switch (k)
                    {
                        case Kind.Class:
                            if (v == null)
                            {
                                if (depth + 1 > MaxDepth) break;
                                v = Create(f.FieldType);
                                f.SetValue(instance, v);
                            }
                            InitSerialized(v, v.GetType(), depth + 1);
                            break;
                        case Kind.List:
                            if (v == null) f.SetValue(instance, Activator.CreateInstance(f.FieldType));
                            break;
                        case Kind.Array:
                            if (v == null) f.SetValue(instance, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                            break;
                        case Kind.Struct:
                            if (!IsEngineType(f.FieldType) && !(f.FieldType.Namespace ?? "").StartsWith("System", StringComparison.Ordinal))
                            {
                                InitSerialized(v, f.FieldType, depth + 1); // v is a boxed copy
                                f.SetValue(instance, v);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>Clones the original's GameObject with its children and components.</summary>
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (source is null && original is Component comp) source = comp.m_GameObject;
            if (source is null)
            {
                // A plain object (material, sprite ...): a new one with its fields copied.
                Object copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var p in pairs)
            {
                Component s = p.Key, d = p.Value;
                if (s is Behaviour sb) ((Behaviour)d).m_Enabled = sb.m_Enabled;
                CopyFields(s, d, s.GetType(), map, 0);
                InitSerialized(d, d.GetType(), 0);
            }

            Transform rt = root.transform, st = source.transform;
            if (!(parent is null))
            {
                rt.SetParentInternal(parent, false);
            }
            else
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotZ = st.WorldRotZ;
            }
            if (root.activeInHierarchy) World.AwakeTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.m_ActiveSelf = src.m_ActiveSelf;
            Transform st = src.transform, gt = go.transform;
            gt.m_LocalPosition = st.m_LocalPosition;
            gt.m_LocalRotZ = st.m_LocalRotZ;
            gt.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = gt;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Create(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.m_GameObject, map, pairs);
                cc.transform.SetParentInternal(gt, false);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            foreach (Type t in Chain(type))
            {
                foreach (FieldInfo f in SerializedFields(t))
                {
                    object v;
                    if (TryCopy(f.FieldType, f.GetValue(src), map, depth, out v)) f.SetValue(dst, v);
                }
            }
        }

        /// <summary>The copy of one serialized value; false leaves the new instance's default.</summary>
        static bool TryCopy(Type declared, object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = null;
            Kind k = KindOf(declared);
            if (k == Kind.Skip) return false;
            if (value == null) return k != Kind.Struct;
            switch (k)
            {
                case Kind.Simple:
                    result = value;
                    return true;
                case Kind.ObjectRef:
                    object mapped;
                    result = map.TryGetValue(value, out mapped) ? mapped : value;
                    return true;
                case Kind.Array:
                {
                    var a = (Array)value;
                    Type et = declared.GetElementType();
                    Array na = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        object e;
                        if (TryCopy(et, a.GetValue(i), map, depth + 1, out e)) na.SetValue(e, i);
                    }
                    result = na;
                    return true;
                }
                case Kind.List:
                {
                    var l = (IList)value;
                    Type et = declared.GetGenericArguments()[0];
                    var nl = (IList)Activator.CreateInstance(declared);
                    foreach (object item in l)
                    {
                        object e;
                        nl.Add(TryCopy(et, item, map, depth + 1, out e) ? e : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    }
                    result = nl;
                    return true;
                }
                case Kind.Struct:
                {
                    // value is already a boxed copy; fix up the fields that hold references.
                    foreach (FieldInfo f in declared.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        Kind fk = KindOf(f.FieldType);
                        if (fk == Kind.Simple) continue;
                        object v;
                        if (depth < MaxDepth && TryCopy(f.FieldType, f.GetValue(value), map, depth + 1, out v)) f.SetValue(value, v);
                        else if (!f.FieldType.IsValueType) f.SetValue(value, null);
                    }
                    result = value;
                    return true;
                }
                case Kind.Class:
                {
                    if (depth >= MaxDepth) return true; // null
                    Type rt = value.GetType();
                    if (KindOf(rt) != Kind.Class) return false;
                    object copy = Create(rt);
                    CopyFields(value, copy, rt, map, depth + 1);
                    result = copy;
                    return true;
                }
            }
            return false;
        }
    }
}
