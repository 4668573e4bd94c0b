// Stand-in for UnityEngine's GameObject, Component, Behaviour and MonoBehaviour: components,
// activity, tags and layers, the lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy)
// and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        internal Scene _scene;
        internal bool _wasActive;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var c in components) AddComponent(c);
        }

        internal GameObject(string name, bool placeInScene)
        {
            this.name = name;
            AddComponentSilently(typeof(Transform));
            if (placeInScene) MoveToScene(SceneManager.GetActiveScene());
            Engine.Register(this);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string can be set as a tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is taken as a layer here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent == null ? _scene.IsLive : transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.parent == null ? _scene : transform.root.gameObject._scene;

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            RefreshActivity();
        }

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        internal void MoveToScene(Scene s)
        {
            _scene = s;
            RefreshActivity();
        }

        // Runs Awake/OnEnable/OnDisable down the hierarchy after a change of activity.
        internal void RefreshActivity()
        {
            bool active = activeInHierarchy;
            if (active != _wasActive)
            {
                _wasActive = active;
                foreach (var c in Components.ToArray())
                    if (c is Behaviour b) b.RefreshEnabled();
                    else if (active) c.EnsureAwake();
            }
            foreach (var child in transform.Children.ToArray()) child.gameObject.RefreshActivity();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = AddComponentSilently(type);
            if (activeInHierarchy)
            {
                if (c is Behaviour b) b.RefreshEnabled();
                else c.EnsureAwake();
            }
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            c.name = name;
            if (c is Transform t && Components.Count > 0)
            {
                // A RectTransform takes the place of the plain Transform.
                var old = transform;
                t.CopyLocal(old);
                t.SetParentSilently(old.parent);
                foreach (var child in old.Children.ToArray()) child.SetParentSilently(t);
                old.SetParentSilently(null);
                Components[0] = t;
                return c;
            }
            Components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => Components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
        /// <summary>As in Unity, the object it is called on is searched even when inactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponents<T>().Concat(GetComponentsInChildren<T>(includeInactive)).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }

        public bool CompareTag(string t) => _gameObject.CompareTag(t);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        internal void EnsureAwake()
        {
            if (_awoken) return;
            _awoken = true;
            Messages.Call(this, "Awake");
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;
        internal bool _isEnabledLive;
        internal bool _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                RefreshEnabled();
            }
        }

        public bool isActiveAndEnabled => _isEnabledLive;

        internal void RefreshEnabled()
        {
            if (_destroyed || _gameObject == null) return;
            bool goActive = _gameObject.activeInHierarchy;
            if (goActive) EnsureAwake();
            if (_destroyed) return;
            bool live = goActive && _enabled;
            if (live == _isEnabledLive) return;
            _isEnabledLive = live;
            if (live)
            {
                Engine.AddLive(this);
                Messages.Call(this, "OnEnable");
            }
            else
            {
                if (!goActive && this is MonoBehaviour mb) mb.StopAllCoroutines();
                Messages.Call(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
    }
}
