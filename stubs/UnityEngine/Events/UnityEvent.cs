// Stand-in for UnityEngine.Events.UnityEvent (Unity events): a list of listeners called in order by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public override void RemoveAllListeners() => _listeners.Clear();

        /// <summary>Calls every listener, in the order added (a listener added during the call waits for the next one).</summary>
        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
                listener();
        }
    }
}
