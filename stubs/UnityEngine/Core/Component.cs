// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine object model): components on a GameObject, enabled state, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value)
        {
            if (go != null) go.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        // Hook for stand-in components: called right after the component is attached (AddComponent, or
        // Instantiate once the fields are copied), before the game's Awake. Initialise per-instance state here.
        internal virtual void OnStubAwake() { }

        // Hook for stand-in components: called when the component is destroyed (after OnDestroy messages).
        internal virtual void OnStubDestroy() { }

        // Hook for stand-in components: called when the object turns active in the hierarchy once the scene build is
        // done (loaded, instantiated or added active, SetActive(true) on it or a parent), and when it turns inactive.
        internal virtual void OnStubActive(bool active) { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }

        internal void SetEnabledSilently(bool value) => enabledFlag = value;

        public bool isActiveAndEnabled => enabledFlag && !destroyed && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Engine bookkeeping (not copied by Instantiate).
        internal Engine.MessageTable messages;
        internal bool awoken, started, startQueued;
        internal bool enabledState;               // OnEnable delivered and no OnDisable since
        internal List<Coroutine> routines;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        public static void print(object message) => Debug.Log(message);
    }
}
