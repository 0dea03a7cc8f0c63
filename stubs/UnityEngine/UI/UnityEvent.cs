// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0> with
// serialized persistent calls (wired in the scene, followed by Instantiate) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One call wired in the scene: a method of target by name. With hasArgument the method gets the
    // static argument (objectArgument, or stringArgument converted to its parameter type); without,
    // it takes no parameter or the event's own argument.
    [Serializable]
    public class PersistentCall
    {
        /// <summary>
        /// Unity's PersistentCall instead stores a listener mode, a typed argument set and a call
        /// state, so a call there can be switched off or limited to the editor; here every call
        /// with a target and method name runs.
        /// </summary>
        public UnityEngine.Object target;
        public string methodName;
        public bool hasArgument;
        public string stringArgument;
        public UnityEngine.Object objectArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Calls;

        private List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        private List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

        /// <summary>
        /// Unity's UnityEventBase has no such methods; adding persistent listeners from code there
        /// goes through the editor-only UnityEventTools.
        /// </summary>
        public void AddPersistentListener(UnityEngine.Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(UnityEngine.Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName, hasArgument = true };
            if (argument is UnityEngine.Object o) call.objectArgument = o;
            else call.stringArgument = Convert.ToString(argument, CultureInfo.InvariantCulture);
            Persistent.Add(call);
        }

        public int GetPersistentEventCount() { return Persistent.Count; }

        public void RemoveAllListeners() { Calls.Clear(); }

        protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }
        protected void RemoveCall(Delegate d) { Calls.Remove(d); }

        // Persistent calls first, then a snapshot of the runtime listeners (those on destroyed
        // objects skipped, as Unity does).
        protected List<Delegate> PrepareInvoke(Type argType, object arg)
        {
            var live = new List<Delegate>();
            foreach (var d in Calls.ToArray())
                if (!(d.Target is UnityEngine.Object uo && uo == null)) live.Add(d);
            foreach (var call in Persistent.ToArray())
            {
                if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                InvokePersistent(call, argType, arg);
            }
            return live;
        }

        private static void InvokePersistent(PersistentCall call, Type argType, object arg)
        {
            // Unity binds a persistent call by its stored mode and argument type; here the method
            // is looked up by name on each invoke, with a one-parameter overload preferred and the
            // zero-parameter one as fallback.
            MethodInfo zero = null, one = null;
            for (var t = call.target.GetType(); t != null && (zero == null || one == null); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != call.methodName || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null) zero = m;
                    else if (ps.Length == 1 && one == null && (call.hasArgument
                        || (argType != null && ps[0].ParameterType.IsAssignableFrom(argType)))) one = m;
                }
            }
            if (call.hasArgument && one != null)
            {
                Type pt = one.GetParameters()[0].ParameterType;
                object value = call.objectArgument != null ? (object)call.objectArgument
                    : pt.IsEnum ? Enum.Parse(pt, call.stringArgument)
                    : Convert.ChangeType(call.stringArgument, pt, CultureInfo.InvariantCulture);
                Call(one, call.target, new[] { value });
            }
            else if (!call.hasArgument && one != null) Call(one, call.target, new[] { arg });
            else if (zero != null) Call(zero, call.target, new object[0]);
            else Debug.LogError("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name);
        }

        private static void Call(MethodInfo m, object target, object[] args)
        {
            try { m.Invoke(m.IsStatic ? null : target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (var d in PrepareInvoke(null, null)) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (var d in PrepareInvoke(typeof(T0), arg0)) ((UnityAction<T0>)d)(arg0); }
    }
}
