// Stand-in for UnityEngine.GameObject: components, activation, tags and lookup by name or tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        // A root GameObject built outside the scene (a prefab): no messages, not found by Find*.
        internal bool isPrefab;
        internal bool persistent;
        internal string sceneName;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        private GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            sceneName = SceneManager.GetActiveScene().name;
            var t = prefab ? new Transform() : new Transform();
            AttachTransform(t);
            if (!prefab) Engine.Register(this);
        }

        // Stand-in only: a GameObject outside the scene, as a prefab asset is.
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        internal void AttachTransform(Transform t)
        {
            t.gameObject = this;
            components.Insert(0, t);
        }

        // Swaps the Transform for a RectTransform, as a UI object has.
        internal RectTransform MakeRect()
        {
            if (transform is RectTransform rt) return rt;
            var old = transform;
            var r = new RectTransform { gameObject = this };
            r.CopyFrom(old);
            components[0] = r;
            old.destroyed = true;
            return r;
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefab;

        public Scene scene => new Scene(transform.root.gameObject.persistent ? "DontDestroyOnLoad" : sceneName);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Engine.ActiveBehaviours(this);
            active = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return MakeRect();
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serializer.FillNulls(c);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
                return Engine.AllGameObjects(false).FirstOrDefault(g => Engine.PathOf(g).EndsWith(name.TrimStart('/')) && (name.StartsWith("/") ? Engine.PathOf(g) == name.TrimStart('/') : true));
            return Engine.AllGameObjects(false).FirstOrDefault(g => g.name == name);
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// A tag that is not defined just gives null here, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.AllGameObjects(false).FirstOrDefault(g => g.tag == tag);
    }
}
