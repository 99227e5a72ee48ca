// Stand-in for UnityEngine.GameObject (Unity engine object model): active state, layer, scene, components and their lookup.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Stubs;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tf;
        internal bool activeFlag = true;      // activeSelf
        internal bool activeInTree = true;    // activeInHierarchy, kept up to date by the engine
        internal Engine.SceneData sceneData;  // meaningful on root objects; children follow their root

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Engine.CreateGameObject(this, typeof(Transform), register: true);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        // Used by Instantiate: the clone is registered by the cloner once the whole hierarchy exists.
        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            activeFlag = active;
            Engine.CreateGameObject(this, transformType, register: false);
        }

        public GameObject gameObject => this;
        public Transform transform => tf;

        /// <summary>
        /// Any int is stored in this stub, whereas Unity accepts only layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeInTree && !destroyed;

        public Scene scene => new Scene(tf.root.gameObject.sceneData);

        public void SetActive(bool value)
        {
            if (destroyed || activeFlag == value) return;
            activeFlag = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in tf.children)
            {
                var found = child.go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t) found.Add(t);
            foreach (var child in tf.children) child.go.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // The active state is never checked here, whereas Unity's parameterless
            // GetComponentInParent returns components only from active objects.
            for (var t = tf; t != null; t = t.parent)
            {
                var found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }
}
