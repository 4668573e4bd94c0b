// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent calls
// a scene sets up (kept as listeners too). As in Unity, Invoke skips a listener whose target
// object was destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract void CopyFrom(UnityEventBase other, Func<object, object> map);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [SerializeField] private List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        /// <summary>
        /// Listeners that come from the scene's persistent calls are held in the same list, so this
        /// clears them too, unlike Unity, where RemoveAllListeners removes only the listeners added
        /// from script.
        /// </summary>
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var l in _listeners.ToArray()) if (Alive(l)) l();
        }

        internal static bool Alive(Delegate d) => !(d.Target is Object o) || o != null;

        internal override void CopyFrom(UnityEventBase other, Func<object, object> map) =>
            _listeners = ((UnityEvent)other)._listeners.ConvertAll(l => Retarget(l, map));

        internal static TDelegate Retarget<TDelegate>(TDelegate d, Func<object, object> map) where TDelegate : Delegate
        {
            var target = d.Target == null ? null : map(d.Target);
            return target == null || ReferenceEquals(target, d.Target) ? d : (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), target, d.Method);
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [SerializeField] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var l in _listeners.ToArray()) if (UnityEvent.Alive(l)) l(arg0);
        }

        internal override void CopyFrom(UnityEventBase other, Func<object, object> map) =>
            _listeners = ((UnityEvent<T0>)other)._listeners.ConvertAll(l => UnityEvent.Retarget(l, map));
    }
}
