// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
// A plain in-memory hierarchy run by UnityEngine.StandIn.Engine on a simulated clock; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Only four HideFlags members are declared here. Unity also defines HideInInspector,
    /// DontSaveInEditor, NotEditable, DontSaveInBuild and DontUnloadUnusedAsset.
    /// </summary>
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int _nextId;
        private readonly int _id;
        internal bool _alive;
        private string _name;

        public Object()
        {
            _id = ++_nextId;
            // assets made with new are alive; a component is alive only once attached to a GameObject
            _alive = !(this is Component);
        }

        public virtual string name
        {
            get => _name ?? string.Empty;
            set => _name = value;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a._alive;
            bool bNull = b is null || !b._alive;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && o._alive;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && !_alive;

        public override int GetHashCode() => _id;

        /// <summary>
        /// This stub writes the short type name, as in "Player (GameObject)". Unity writes the full
        /// type name, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Clone(original, null, false);
            Transform t = TransformOf(clone);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Clone(original, parent, false);
            Transform t = TransformOf(clone);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original) => Clone(original, null, false);

        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);

        private static Transform TransformOf(Object o) => o is GameObject go ? go.transform : o is Component c ? c.transform : null;

        private static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return GameObjectCloner.Clone(go, parent, worldPositionStays);
            }
            if (original is Component component)
            {
                GameObject copy = GameObjectCloner.Clone(component.gameObject, parent, worldPositionStays);
                int index = component.gameObject._components.IndexOf(component);
                return copy._components[index];
            }
            Object asset = (Object)original.MemberwiseClone();
            asset._alive = true;
            asset.name = original.name + "(Clone)";
            return asset;
        }

        #endregion

        #region Destroy

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here. Unity refuses to destroy project assets and logs
        /// an error unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null)
            {
                return;
            }
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform here takes down its whole GameObject tree. Unity refuses
                // to destroy a Transform and logs an error asking for the GameObject to be
                // destroyed instead.
                tr.gameObject.DestroyTree();
            }
            else if (obj is Component c)
            {
                c.gameObject.RemoveComponent(c);
            }
            else
            {
                obj._alive = false;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = TransformOf(target);
            if (t != null)
            {
                // The stub moves any target by way of its root. Unity honours DontDestroyOnLoad
                // only for root GameObjects, or components on them, and warns for anything else.
                t.root.gameObject._scene = SceneManager.DontDestroyScene;
            }
        }

        #endregion

        #region Find

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type == typeof(GameObject))
                {
                    return go;
                }
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        #endregion
    }

    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> _all = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal Scene _scene;
        private bool _activeSelf = true;
        private bool _destroying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _scene = SceneManager.SceneForNewObjects;
            _all.Add(this);
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            AttachComponent(rect ? new RectTransform() : new Transform());
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        /// <summary>Stand-in only: creates an object without its Transform, for the cloner.</summary>
        internal GameObject(string name, Transform transform, bool active)
        {
            this.name = name;
            _activeSelf = active;
            _scene = SceneManager.SceneForNewObjects;
            _all.Add(this);
            AttachComponent(transform);
        }

        internal static List<GameObject> AllObjects() => _all.Where(g => g._alive).ToList();

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag is set that is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public Scene scene => transform.root.gameObject._scene;

        public bool CompareTag(string value) => tag == value;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _alive && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || !_alive)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                PropagateActivation(isActive);
            }
        }

        internal void PropagateActivation(bool active)
        {
            if (!active)
            {
                Engine.StopCoroutinesOf(this);
            }
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && c._alive)
                {
                    if (active)
                    {
                        mb.OnActivated();
                    }
                    else
                    {
                        mb.OnDeactivated();
                    }
                }
            }
            foreach (Transform child in transform.Children)
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.PropagateActivation(active);
                }
            }
        }

        #region Components

        internal void AttachComponent(Component c)
        {
            c._gameObject = this;
            c._alive = true;
            _components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.OnActivated();
            }
            return c;
        }

        private void ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t._gameObject = this;
            t._alive = true;
            t.CopyFrom(old);
            _components[0] = t;
            old._alive = false;
        }

        internal void RemoveComponent(Component c)
        {
            if (!_components.Contains(c))
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                mb.OnDestroyed(activeInHierarchy);
            }
            _components.Remove(c);
            c._alive = false;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (c._alive && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type) => _components.FirstOrDefault(c => c._alive && c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => _components.Where(c => c._alive && c is T).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => _components.Where(c => c._alive && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in transform.Children)
            {
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.Children)
            {
                child.gameObject.CollectInChildren(list, includeInactive);
            }
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    list.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        /// <summary>
        /// A message with no matching method is dropped silently here. Unity's default
        /// RequireReceiver option logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && c._alive)
                {
                    MethodInfo m = Engine.FindMethod(mb.GetType(), methodName);
                    if (m != null)
                    {
                        m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
                    }
                }
            }
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            SendMessage(methodName, value);
            foreach (Transform child in transform.Children)
            {
                child.gameObject.BroadcastMessage(methodName, value);
            }
        }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.activeInHierarchy && go.transform.parent == null)
                {
                    if (go.name == name)
                    {
                        return go;
                    }
                    Transform t = go.transform.FindDeep(name);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        #endregion

        internal void DestroyTree()
        {
            if (!_alive || _destroying)
            {
                return;
            }
            _destroying = true;
            bool wasActive = activeInHierarchy;
            if (wasActive)
            {
                Engine.StopCoroutinesOf(this);
            }
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && c._alive)
                {
                    mb.OnDestroyed(wasActive);
                }
            }
            transform.DetachFromParent();
            foreach (Component c in _components)
            {
                c._alive = false;
            }
            _alive = false;
            _all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null) => _gameObject.SendMessage(methodName, value);

        public void BroadcastMessage(string methodName, object value = null) => _gameObject.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb && _alive && gameObject.activeInHierarchy)
                {
                    mb.OnEnabledChanged(value);
                }
            }
        }

        public bool isActiveAndEnabled => _alive && _enabled && gameObject.activeInHierarchy;

        internal void SetEnabledSilently(bool value)
        {
            _enabled = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _enabledCalled;

        public bool useGUILayout { get; set; } = true;

        #region Lifecycle (driven by GameObject and Engine)

        internal void OnActivated()
        {
            if (!_awoken)
            {
                _awoken = true;
                Engine.Register(this);
                Engine.SendMessage(this, "Awake");
                if (!_alive || !gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (enabled && !_enabledCalled)
            {
                _enabledCalled = true;
                Engine.SendMessage(this, "OnEnable");
            }
        }

        internal void OnDeactivated()
        {
            if (_enabledCalled)
            {
                _enabledCalled = false;
                Engine.SendMessage(this, "OnDisable");
            }
        }

        internal void OnEnabledChanged(bool value)
        {
            if (value)
            {
                OnActivated();
            }
            else
            {
                OnDeactivated();
            }
        }

        internal void OnDestroyed(bool wasActive)
        {
            Engine.CancelAllInvokes(this);
            Engine.StopCoroutinesOf(this);
            OnDeactivated();
            if (_awoken)
            {
                Engine.SendMessage(this, "OnDestroy");
            }
            Engine.Unregister(this);
        }

        #endregion

        #region Coroutines

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine);

        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);

        public void StopAllCoroutines() => Engine.StopCoroutinesOf(this);

        #endregion

        #region Invoke

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelAllInvokes(this);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public bool IsInvoking() => Engine.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        #endregion

        public static void print(object message) => Debug.Log(message);
    }
}
