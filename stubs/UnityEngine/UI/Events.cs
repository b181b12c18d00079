// Stand-in for the UnityEngine engine: UnityEngine.Events (UnityEvent and UnityAction), listeners added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        // A copy is called, so a listener may add or remove listeners while the event runs.
        protected readonly List<TAction> calls = new List<TAction>();
        protected TAction[] Calls => calls.ToArray();
        public void AddListener(TAction call) { calls.Add(call); }
        /// <summary>
        /// Removes only the first equal entry; Unity removes every listener with the same target
        /// and method.
        /// </summary>
        public void RemoveListener(TAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
    }

    [Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() { foreach (var c in Calls) c(); } }
    [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) { foreach (var c in Calls) c(a); } }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { public void Invoke(T0 a, T1 b) { foreach (var c in Calls) c(a, b); } }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { public void Invoke(T0 a, T1 b, T2 c) { foreach (var f in Calls) f(a, b, c); } }
    [Serializable] public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { public void Invoke(T0 a, T1 b, T2 c, T3 d) { foreach (var f in Calls) f(a, b, c, d); } }
}
