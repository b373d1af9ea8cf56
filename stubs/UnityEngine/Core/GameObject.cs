// Part of the Unity engine stand-in: GameObject, a node of the scene tree holding components,
// with Unity's activation rules (SetActive, activeSelf, activeInHierarchy) and component look-ups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> ComponentList = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        internal bool _activeInHierarchy;
        /// <summary>True while Instantiate builds the tree: components are not woken yet.</summary>
        internal bool _constructing;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            bool rect = components != null && components.Contains(typeof(RectTransform));
            _transform = rect ? new RectTransform() : new Transform();
            _transform.Attach(this);
            ComponentList.Add(_transform);
            _activeInHierarchy = true;
            All.Add(this);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (type != typeof(Transform) && type != typeof(RectTransform))
                    {
                        AddComponent(type);
                    }
                }
            }
        }

        internal GameObject(string name, bool constructing) : this(name)
        {
            _constructing = constructing;
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is stored as it stands; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Any int is kept; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeInHierarchy && !_destroyed; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            RefreshActive();
        }

        internal bool ParentActive
        {
            get
            {
                Transform parent = _transform.parent;
                return parent == null || parent.gameObject._activeInHierarchy;
            }
        }

        /// <summary>Recomputes activeInHierarchy of this subtree, then runs OnEnable/OnDisable (and the first Awake)
        /// where it changed, object by object from the top: as in Unity, a script woken finds the objects below it
        /// already active.</summary>
        internal void RefreshActive()
        {
            if (_destroyed)
            {
                return;
            }
            List<GameObject> changed = new List<GameObject>();
            UpdateActive(changed);
            foreach (GameObject go in changed)
            {
                if (go._constructing || go._destroyed)
                {
                    continue;
                }
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (go._activeInHierarchy)
                    {
                        c.OnHierarchyActivated();
                    }
                    else
                    {
                        c.OnHierarchyDeactivated();
                    }
                }
            }
        }

        private void UpdateActive(List<GameObject> changed)
        {
            bool now = _activeSelf && ParentActive;
            if (now != _activeInHierarchy)
            {
                _activeInHierarchy = now;
                changed.Add(this);
            }
            foreach (Transform child in _transform.Children.ToArray())
            {
                child.gameObject.UpdateActive(changed);
            }
        }

        /// <summary>Wakes the components of a finished (instantiated) subtree.</summary>
        internal void FinishConstruction()
        {
            _constructing = false;
            if (_activeInHierarchy)
            {
                foreach (Component c in ComponentList.ToArray())
                {
                    c.OnHierarchyActivated();
                }
            }
            foreach (Transform child in _transform.Children.ToArray())
            {
                child.gameObject.FinishConstruction();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return _transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: '" + componentType.Name + "' is not a component that can be added.");
                return null;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("AddComponent: '" + name + "' already has a " + componentType.Name + ", which allows one only.");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component.Attach(this);
            ComponentList.Add(component);
            if (!_constructing && activeInHierarchy)
            {
                component.OnHierarchyActivated();
            }
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement.Attach(this);
            replacement.CopyFrom(old);
            int index = ComponentList.FindIndex(c => ReferenceEquals(c, old));
            ComponentList[index] = replacement;
            _transform = replacement;
            old._destroyed = true;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in ComponentList)
            {
                if (!c._destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return ComponentsOf(typeof(T)).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(ComponentsOf(typeof(T)).Cast<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return ComponentsOf(type).ToArray();
        }

        internal IEnumerable<Component> ComponentsOf(Type type)
        {
            return ComponentList.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToList();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return ComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(ComponentsInChildren(typeof(T), includeInactive).Cast<T>());
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return ComponentsInChildren(type, false).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).ToArray();
        }

        /// <summary>Depth first, this object first; inactive objects are skipped unless asked for.</summary>
        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found;
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (_destroyed || (!includeInactive && !activeInHierarchy))
            {
                return;
            }
            found.AddRange(ComponentsOf(type));
            foreach (Transform child in _transform.Children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)ComponentsInParent(typeof(T), includeInactive).FirstOrDefault();
        }

        public Component GetComponentInParent(Type type)
        {
            return ComponentsInParent(type, false).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>()
        {
            return ComponentsInParent(typeof(T), false).Cast<T>().ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            return ComponentsInParent(type, includeInactive).ToArray();
        }

        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.ComponentsOf(type));
                }
            }
            return found;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Calls the method on every script of this object that has it; true when one had.</summary>
        private bool Deliver(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb && !c._destroyed)
                {
                    received |= Callbacks.InvokeMessage(mb, methodName, value);
                }
            }
            return received;
        }

        /// <summary>This object's scripts, then its parent's and so on up to the root (active objects only).</summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    received |= t.gameObject.Deliver(methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                foreach (GameObject root in All.Where(g => g.transform.parent == null && g.activeInHierarchy).ToArray())
                {
                    string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                    if (root.name == parts[0])
                    {
                        Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                return null;
            }
            return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g._destroyed);
        }

        /// <summary>Destroys the subtree: OnDisable for every object (parents first), then OnDestroy (parents first).</summary>
        internal override void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(tree);
            foreach (GameObject go in tree)
            {
                if (go._activeInHierarchy)
                {
                    foreach (Component c in go.ComponentList.ToArray())
                    {
                        c.OnHierarchyDeactivated();
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    c.TearDown(false);
                }
                go._destroyed = true;
                All.RemoveAll(g => ReferenceEquals(g, go));
            }
            _transform.SetParentRaw(null);
        }

        private void CollectTree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in _transform.Children)
            {
                child.gameObject.CollectTree(tree);
            }
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
