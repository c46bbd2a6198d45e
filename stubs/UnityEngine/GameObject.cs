// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        readonly Transform m_transform;
        bool m_active = true;
        internal bool isAsset;
        string m_tag = "Untagged";

        /// <summary>
        /// Any int is kept as the layer here. Unity accepts only 0 to 31 and reports an error for
        /// other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineHost.assetScope > 0;
            m_transform = new Transform();
            m_transform.go = this;
            components.Add(m_transform);
            if (!isAsset) scene.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal static List<GameObject> SceneObjects() { return scene.ToList(); }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is not defined in its
        /// tag manager.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool CompareTag(string t) { return m_tag == t; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && !isAsset && !destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            ChangeActivation(() => m_active = value);
        }

        // Applies a change (active flag or parent) and runs Awake/OnEnable/OnDisable where the subtree's activeInHierarchy changed.
        internal void ChangeActivation(Action change)
        {
            var nodes = Subtree();
            var before = nodes.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < nodes.Count; i++)
            {
                var g = nodes[i];
                if (g.destroyed || g.activeInHierarchy == before[i]) continue;
                if (before[i])
                {
                    EngineHost.StopCoroutinesOf(g);
                    foreach (var b in g.components.OfType<Behaviour>().ToList()) b.Deactivate();
                }
                else foreach (var b in g.components.OfType<Behaviour>().ToList()) b.Activate();
            }
        }

        internal void ActivateCopy()
        {
            foreach (var g in Subtree())
                foreach (var b in g.components.OfType<Behaviour>().ToList()) b.Activate();
        }

        internal List<GameObject> Subtree()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
                foreach (var c in list[i].m_transform.children) list.Add(c.gameObject);
            return list;
        }

        internal void MarkAsset()
        {
            foreach (var g in Subtree()) { g.isAsset = true; scene.Remove(g); }
        }

        internal void DestroyHierarchy()
        {
            var nodes = Subtree();
            foreach (var g in nodes) EngineHost.StopCoroutinesOf(g);
            foreach (var g in nodes)
                foreach (var b in g.components.OfType<Behaviour>().ToList()) b.Deactivate();
            foreach (var g in nodes)
                foreach (var c in g.components.ToList())
                {
                    if (c is Behaviour b) { if (b.awoken && !b.destroyed) b.Call("OnDestroy"); EngineHost.Forget(b); }
                    c.destroyed = true;
                }
            foreach (var g in nodes) { g.destroyed = true; scene.Remove(g); }
            m_transform.Detach();
        }

        internal GameObject CopyHierarchy(Dictionary<Object, Object> map) { return CopyNode(null, map); }

        GameObject CopyNode(Transform parentCopy, Dictionary<Object, Object> map)
        {
            var g = new GameObject(name) { m_active = m_active, m_tag = m_tag, layer = layer };
            map[this] = g;
            map[m_transform] = g.m_transform;
            g.m_transform.CopyLocal(m_transform, parentCopy);
            foreach (var c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                if (copy is Behaviour b) b.CopyState((Behaviour)c);
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in m_transform.children) child.gameObject.CopyNode(g.m_transform, map);
            return g;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            if (type.Assembly != typeof(GameObject).Assembly) FillDefaults(c);
            components.Add(c);
            if (c is Behaviour b && activeInHierarchy) b.Activate();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return Typed(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)), type); }

        IEnumerable<Component> InChildren(bool includeInactive)
        {
            foreach (var g in Subtree())
                if (includeInactive || g.activeInHierarchy)
                    foreach (var c in g.components) if (!c.destroyed) yield return c;
        }
        IEnumerable<Component> InParents(bool includeInactive)
        {
            for (var t = m_transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (!c.destroyed) yield return c;
        }
        static Component[] Typed(IEnumerable<Component> found, Type type)
        {
            var list = found.ToList();
            var arr = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
            return arr as Component[] ?? list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().FirstOrDefault(); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return InChildren(includeInactive).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(includeInactive).OfType<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Typed(InChildren(includeInactive).Where(type.IsInstanceOfType), type); }
        public T GetComponentInParent<T>() { return InParents(false).OfType<T>().FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return InParents(false).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return InParents(includeInactive).OfType<T>().ToArray(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var b in components.OfType<Behaviour>().ToList())
                if (!b.destroyed) received |= b.Call(methodName, value, value != null);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var g in Subtree()) if (g.activeInHierarchy) g.SendMessage(methodName, value, g == this ? options : SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            var first = rooted ? parts[1] : parts[0];
            foreach (var g in scene.ToList())
            {
                if (!g.activeInHierarchy || g.name != first || (rooted && g.m_transform.parent != null)) continue;
                var rest = string.Join("/", parts.Skip(rooted ? 2 : 1));
                if (rest.Length == 0) return g;
                var t = g.m_transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return scene.Where(g => g.activeInHierarchy && g.m_tag == tag).ToArray(); }
    }
}
