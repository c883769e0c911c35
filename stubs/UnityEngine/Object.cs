// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform, doing the work in a plain way (no engine behind it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = string.Empty;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) { return !Alive(a) && !Alive(b); }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_Destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj) { if (Alive(obj)) { Player.s_Destroys.Add(obj); } }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) { obj.DoDestroy(); } }
        internal virtual void DoDestroy() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject;
            if (obj is Component) { go = ((Component)obj).gameObject; }
            // Unity keeps only root objects and warns when given a child. This stub instead marks
            // the root of whatever hierarchy the object sits in, so passing a child keeps its
            // whole tree.
            if (Alive(go)) { go.transform.root.gameObject.m_Keep = true; }
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) { return ((GameObject)original).Clone(); }
            if (original is Component)
            {
                Component c = (Component)original;
                GameObject copy = c.gameObject.Clone();
                return copy.m_Components[c.gameObject.m_Components.IndexOf(c)];
            }
            Object o = (Object)original.MemberwiseClone();
            o.name = original.name + "(Clone)";
            return o;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Scene = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_InScene;
        internal bool m_Keep;
        private bool m_Active = true;
        private Transform m_Transform;

        /// <summary>
        /// This is a plain field. Unity throws when a tag is set that is not defined in the
        /// project, but here any string is taken.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            if (inScene) { s_Scene.Add(this); }
            AddComponent<Transform>();
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && (null == m_Transform.parent || m_Transform.parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// Only the flag changes here. Unity would also call OnEnable or OnDisable on the enabled
        /// behaviours of the object and its children.
        /// </summary>
        public void SetActive(bool value) { m_Active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (null == GetComponent(req.m_Type)) { AddComponent(req.m_Type); }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            if (c is Transform)
            {
                // A RectTransform takes the place of the object's Transform.
                if (null != m_Transform)
                {
                    if (!type.IsSubclassOf(m_Transform.GetType())) { return m_Transform; }
                    ((Transform)c).TakeOver(m_Transform);
                    m_Components.Remove(m_Transform);
                }
                m_Transform = (Transform)c;
                m_Components.Insert(0, c);
                return c;
            }
            m_Components.Add(c);
            if (m_InScene) { Player.Awake(c); }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }
        public Component GetComponent(Type type)
        {
            return m_Components.Find(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws. Inactive
            // objects are skipped, as in Unity.
            return s_Scene.Find(g => g.tag == tag && !g.m_Destroyed && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        internal override void DoDestroy()
        {
            if (m_Destroyed) { return; }
            for (int i = m_Transform.childCount - 1; i >= 0; --i) { m_Transform.GetChild(i).gameObject.DoDestroy(); }
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is Transform)) { c.DoDestroy(); }
            }
            m_Transform.SetParent(null, false);
            m_Transform.m_Destroyed = true;
            s_Scene.Remove(this);
            m_Destroyed = true;
        }

        /// <summary>Copies the hierarchy with its components' serialized fields; Awake runs on the copy.</summary>
        internal GameObject Clone()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(map);
            copy.name = name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) { CopyFields(pair.Key, pair.Value, map); }
            }
            copy.AwakeTree();
            return copy;
        }

        private GameObject CloneTree(Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(name, true);
            go.tag = tag;
            go.m_Active = m_Active;
            map[this] = go;
            foreach (Component c in m_Components)
            {
                Component nc;
                if (c is Transform)
                {
                    nc = go.AddComponent(c.GetType());
                }
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.m_GameObject = go;
                    go.m_Components.Add(nc);
                }
                map[c] = nc;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.gameObject.CloneTree(map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private void AwakeTree()
        {
            foreach (Component c in m_Components.ToArray()) { Player.Awake(c); }
            foreach (Transform child in m_Transform.m_Children.ToArray()) { child.gameObject.AwakeTree(); }
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) { continue; }
                    if (f.IsNotSerialized || f.IsInitOnly) { continue; }
                    object v = f.GetValue(from);
                    Object mapped;
                    if (v is Object && map.TryGetValue((Object)v, out mapped)) { v = mapped; }
                    else if (!(v is Object) && v != null && !f.FieldType.IsValueType && !(v is string)) { continue; }
                    f.SetValue(to, v);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        internal override void DoDestroy()
        {
            if (m_Destroyed) { return; }
            MonoBehaviour mb = this as MonoBehaviour;
            if (null != mb && mb.m_Awoken)
            {
                Player.Send(mb, "OnDestroy");
                Player.s_Behaviours.Remove(mb);
            }
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        /// <summary>
        /// The setter only flips the flag. Unity calls OnEnable or OnDisable when the value changes
        /// on an active object.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            if (null != m_Parent) { m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this; }
            m_Children.AddRange(old.m_Children);
            m_Children.ForEach(c => c.m_Parent = this);
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { return null == m_Parent ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if (null == t) { return null; }
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            if (null != m_Parent) { m_Parent.m_Children.Remove(this); }
            m_Parent = p;
            if (null != p) { p.m_Children.Add(this); }
            if (worldPositionStays) { position = world; }
        }

        public void SetSiblingIndex(int index)
        {
            if (null == m_Parent) { return; }
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Math.Max(0, Math.Min(index, m_Parent.m_Children.Count)), this);
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        /// <summary>Plainly the parent's position plus the local position (no rotation or scale).</summary>
        public Vector3 position
        {
            get { return null == m_Parent ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = null == m_Parent ? value : value - m_Parent.position; }
        }
    }

    /// <summary>Anchors collapsed at one point with the pivot in the middle.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 m_SizeDelta;

        private RectTransform() { }

        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 offsetMin { get { return anchoredPosition - m_SizeDelta * 0.5f; } set { SetOffsets(value, offsetMax); } }
        public Vector2 offsetMax { get { return anchoredPosition + m_SizeDelta * 0.5f; } set { SetOffsets(offsetMin, value); } }

        private void SetOffsets(Vector2 min, Vector2 max)
        {
            m_SizeDelta = max - min;
            anchoredPosition = (min + max) * 0.5f;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type;
        public RequireComponent(Type type) { m_Type = type; }
    }
}
