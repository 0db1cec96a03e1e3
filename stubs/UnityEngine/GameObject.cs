// Stand-in for the Unity engine (UnityEngine): game objects, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal SceneData Scene;
        internal bool Building;
        internal bool IsAsset;
        bool _activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Host.Register(this);
            transform = new Transform { GameObjectRef = this };
            Components.Add(transform);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity raises an error for a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.Scene);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!was && activeInHierarchy)
                Host.Activated(this);
            else if (was && !activeInHierarchy)
                Host.Deactivated(this);
        }

        internal void MoveToScene(SceneData scene)
        {
            Scene?.Roots.Remove(this);
            Scene = scene;
            scene?.Roots.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.Types)
                    if (GetComponent(t) == null)
                        AddComponent(t);
            var c = (Component)Activator.CreateInstance(type);
            c.GameObjectRef = this;
            Components.Add(c);
            Host.Added(c);
            return c;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault(c => !((Component)(object)c).Destroyed);
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            list.AddRange(GetComponents<T>());
            foreach (var child in transform.Children)
                child.gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.GetComponents<T>())
                        return c;
            return default;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject GameObjectRef;
        internal bool Awoken, Started, EnableCalled;

        public GameObject gameObject => GameObjectRef;
        public Transform transform => GameObjectRef.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);

        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (Awoken && gameObject.activeInHierarchy && EnableCalled != value)
                {
                    EnableCalled = value;
                    Host.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
        internal override bool IsEnabled => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Done = true;
        }
    }
}
