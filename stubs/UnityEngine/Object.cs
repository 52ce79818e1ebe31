// Stand-in for the Unity engine (not Unity's code): the object model written from this project's
// callers. GameObjects form a tree of Transforms with components; a destroyed object reads as
// null; Instantiate copies serialized fields and re-points references inside the copied tree.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name and order are discarded here, whereas Unity's attribute keeps them as
        /// componentMenu and componentOrder.
        /// </summary>
        public AddComponentMenu(string menuName, int order = 0)
        {
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EnginePlayer.Clone(original);
        }

        public static Object Instantiate(Object original)
        {
            return EnginePlayer.Clone(original);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            EnginePlayer.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EnginePlayer.DestroyNow(obj);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the object alive through scene
        /// loads; EnginePlayer.Reset destroys every root object regardless.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;
        readonly Transform m_Transform;

        public GameObject(string name = "New Game Object") : this(name, false)
        {
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EnginePlayer.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only Awake is sent here, to behaviours not yet awoken; unlike Unity, neither activating
        /// nor deactivating sends OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
            EnginePlayer.Wake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component comp = (Component)Activator.CreateInstance(type, true);
            comp.m_GameObject = this;
            m_Components.Add(comp);
            EnginePlayer.Wake(this);
            return comp;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component comp in m_Components)
            {
                if (type.IsInstanceOfType(comp) && !comp.m_Destroyed)
                {
                    return comp;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject obj, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !obj.activeInHierarchy)
            {
                return;
            }
            foreach (Component comp in obj.m_Components)
            {
                if (comp is T && !comp.m_Destroyed)
                {
                    found.Add((T)(object)comp);
                }
            }
            foreach (Transform child in obj.transform.m_Children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// Inactive objects on the way up are searched too, whereas Unity's overload without
        /// includeInactive skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                T comp = t.gameObject.GetComponent<T>();
                if (comp != null)
                {
                    return comp;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        /// <summary>
        /// Setting this only stores the flag; Unity's setter also sends OnEnable or OnDisable,
        /// which this stub never sends.
        /// </summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField]
        internal Vector3 m_LocalPosition;
        [SerializeField]
        Vector3 m_LocalScale = Vector3.one;
        [SerializeField]
        Vector3 m_LocalEuler;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Attach(parent);
            if (worldPositionStays)
            {
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
                localRotation = parent == null ? rot : Quaternion.Inverse(parent.rotation) * rot;
                localPosition = parent == null ? pos : parent.InverseTransformPoint(pos);
            }
            EnginePlayer.Wake(gameObject);
        }

        internal void Attach(Transform parent)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
        }

        public int childCount { get { return m_Children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        /// <summary>
        /// Angles are stored as given and read back unchanged, so -90 stays -90; Unity derives them
        /// from the rotation and returns them normalised to 0–360.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get { return m_LocalEuler; }
            set { m_LocalEuler = value; }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(m_LocalEuler); }
            set { m_LocalEuler = value.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }
    }

    /// <summary>
    /// The anchored position is kept; the local position follows from the parent's rect, the
    /// anchors and the pivot, as the engine documents them.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField]
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField]
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField]
        Vector2 m_AnchoredPosition;

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set
            {
                m_AnchoredPosition = value;
                m_LocalPosition.z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? new Rect(0, 0, 0, 0) : p.rect;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return p.min + Vector2.Scale(p.size, anchor);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition.z = value.z;
            }
        }
    }

    /// <summary>
    /// The stand-in player: the scene's objects, the life-cycle messages and the frame loop. The
    /// host's part (the start in examples/, and tests) calls Run to play frames.
    /// </summary>
    public static class EnginePlayer
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> s_Pending = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static int s_LoadingPrefab;

        internal static void Register(GameObject obj)
        {
            if (s_LoadingPrefab > 0)
            {
                obj.m_IsPrefab = true;
            }
            else
            {
                s_Objects.Add(obj);
            }
        }

        /// <summary>Plays frames: time advances, behaviours start and update, due destroys run,
        /// and each shown text whose string changed is printed.</summary>
        public static void Run(int frames)
        {
            // Unlike Unity's player loop, no FixedUpdate, LateUpdate, OnEnable or OnDisable is
            // sent; a frame only runs Start, then Update, then due destroys.
            for (int i = 0; i < frames; i++)
            {
                // deltaTime is fixed from targetFrameRate (60 when it is 0 or less, giving 1/60 ≈
                // 0.0167 s) instead of measured as in Unity.
                Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                Time.time += Time.deltaTime;
                List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
                foreach (GameObject obj in InHierarchyOrder())
                {
                    foreach (Component comp in obj.m_Components)
                    {
                        if (comp is MonoBehaviour)
                        {
                            behaviours.Add((MonoBehaviour)comp);
                        }
                    }
                }
                foreach (MonoBehaviour b in behaviours)
                {
                    if (!b.m_Destroyed && b.m_Awoken && !b.m_Started && b.isActiveAndEnabled)
                    {
                        b.m_Started = true;
                        Send(b, "Start");
                    }
                }
                foreach (MonoBehaviour b in behaviours)
                {
                    if (!b.m_Destroyed && b.m_Started && b.isActiveAndEnabled)
                    {
                        Send(b, "Update");
                    }
                }
                for (int p = 0; p < s_Pending.Count; p++)
                {
                    if (s_Pending[p].Value <= Time.time)
                    {
                        Object due = s_Pending[p].Key;
                        s_Pending.RemoveAt(p--);
                        DestroyNow(due);
                    }
                }
                foreach (GameObject obj in InHierarchyOrder())
                {
                    foreach (Component comp in obj.m_Components)
                    {
                        UI.Text text = comp as UI.Text;
                        if (text != null)
                        {
                            string shown = text.isActiveAndEnabled ? text.text : "";
                            if (shown.Length > 0 && shown != text.m_Shown)
                            {
                                Console.WriteLine("[screen] " + PathOf(obj.transform) + ": " + shown);
                            }
                            text.m_Shown = shown;
                        }
                    }
                }
            }
        }

        /// <summary>Ends the scene as a fresh start of the player would: every object destroyed,
        /// PlayerPrefs, time and log handlers cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject obj in s_Objects.ToArray())
            {
                if (!obj.m_Destroyed && obj.transform.parent == null)
                {
                    DestroyNow(obj);
                }
            }
            s_Pending.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = 0;
            Application.Reset();
        }

        internal static List<GameObject> InHierarchyOrder()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject obj in s_Objects.ToArray())
            {
                if (!obj.m_Destroyed && obj.transform.parent == null)
                {
                    AddTree(obj.transform, list);
                }
            }
            return list;
        }

        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.m_Children.ToArray())
            {
                AddTree(child, list);
            }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        static void Send(Component comp, string message)
        {
            Type type = comp.GetType();
            string key = type.FullName + "." + message;
            MethodInfo method;
            if (!s_Methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[key] = method;
            }
            if (method != null)
            {
                try
                {
                    method.Invoke(comp, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        /// <summary>Awakes each behaviour of an object that is active in the hierarchy, with its
        /// children, once.</summary>
        internal static void Wake(GameObject obj)
        {
            if (obj.m_IsPrefab || obj.m_Destroyed || !obj.activeInHierarchy)
            {
                return;
            }
            foreach (Component comp in obj.m_Components.ToArray())
            {
                MonoBehaviour b = comp as MonoBehaviour;
                if (b != null && !b.m_Awoken && !b.m_Destroyed)
                {
                    b.m_Awoken = true;
                    Send(b, "Awake");
                }
            }
            foreach (Transform child in obj.transform.m_Children.ToArray())
            {
                Wake(child.gameObject);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
            {
                s_Pending.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                // A Transform passed here is removed from its object and marked destroyed, whereas
                // Unity refuses to destroy a Transform and logs an error.
                Component comp = (Component)obj;
                comp.m_GameObject.m_Components.Remove(comp);
                EndComponent(comp);
                return;
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component comp in go.m_Components.ToArray())
            {
                EndComponent(comp);
            }
            go.transform.Attach(null);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void EndComponent(Component comp)
        {
            MonoBehaviour b = comp as MonoBehaviour;
            if (b != null && b.m_Awoken)
            {
                Send(b, "OnDestroy");
            }
            comp.m_Destroyed = true;
        }

        internal static Object Clone(Object original)
        {
            Component comp = original as Component;
            // Only GameObjects and components can be copied: any other Object, such as a Material,
            // fails this cast, while Unity's Instantiate copies such assets too.
            GameObject source = comp != null ? comp.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject copy = CloneTree(source, null, map, sources);
            copy.name = source.name + "(Clone)";
            foreach (Component src in sources)
            {
                CopyFields(src, (Component)map[src], map);
            }
            Wake(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.transform.Attach(parent);
            map[source] = copy;
            map[source.transform] = copy.transform;
            sources.Add(source.transform);
            foreach (Component comp in source.m_Components)
            {
                if (!(comp is Transform) && !comp.m_Destroyed)
                {
                    Component c = (Component)Activator.CreateInstance(comp.GetType(), true);
                    c.m_GameObject = copy;
                    copy.m_Components.Add(c);
                    map[comp] = c;
                    sources.Add(comp);
                }
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CloneTree(child.gameObject, copy.transform, map, sources);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        object value = f.GetValue(source);
                        if (value == null && f.FieldType == typeof(string))
                        {
                            value = "";
                        }
                        if (CopyValue(ref value, map))
                        {
                            f.SetValue(target, value);
                        }
                    }
                }
            }
        }

        /// <summary>Serialized values are copied; other objects (events and the like) keep the
        /// new component's own.</summary>
        static bool CopyValue(ref object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Array array = value as Array;
            if (obj != null)
            {
                Object copy;
                if (map.TryGetValue(obj, out copy))
                {
                    value = copy;
                }
                return true;
            }
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    object item = copy.GetValue(i);
                    if (CopyValue(ref item, map))
                    {
                        copy.SetValue(item, i);
                    }
                }
                value = copy;
                return true;
            }
            // Reference values other than arrays and strings, including List<T> fields and
            // [Serializable] class instances, keep the new component's own value, while Unity's
            // serializer copies those too.
            return value == null || value is string || value.GetType().IsValueType;
        }
    }
}
