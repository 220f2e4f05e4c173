// Stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        // A copy for Instantiate: listeners on objects of the copied tree move to their copies.
        internal UnityEventBase CloneFor(IDictionary<object, object> map)
        {
            // Runtime listeners are copied and rebound to the copied targets, unlike Unity, where
            // Instantiate does not copy listeners added by AddListener.
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in calls)
                copy.calls.Add(d.Target != null && map.TryGetValue(d.Target, out var target)
                    ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}
