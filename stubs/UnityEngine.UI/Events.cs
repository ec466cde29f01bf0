// Stand-in for UnityEngine.Events (UnityAction, UnityEvent): runtime listeners plus persistent calls from prefab data, invoked by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall { public Object target; public string method; public bool hasArg; public string arg; public Object objectArg; }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentCall(Object target, string method, object arg)
        {
            var c = new PersistentCall { target = target, method = method, hasArg = arg != null, objectArg = arg as Object };
            if (arg != null && !(arg is Object)) c.arg = System.Convert.ToString(arg, CultureInfo.InvariantCulture);
            (persistentCalls ??= new List<PersistentCall>()).Add(c);
        }

        // Persistent calls run first (as in Unity); dynType/dynValue: the value the event was invoked with, if any.
        protected void InvokePersistent(Type dynType, object dynValue)
        {
            if (persistentCalls == null) return;
            foreach (var c in persistentCalls.ToArray())
                if (c.target != null && !string.IsNullOrEmpty(c.method)) Call(c, dynType, dynValue);
        }

        static void Call(PersistentCall c, Type dynType, object dynValue)
        {
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // Unity calls a persistent method only on the exact object stored for it. If that
            // object lacks the method, this stub also tries the target's GameObject and then each
            // other component on it. It calls the first one that has a method of that name with at
            // most one parameter.
            foreach (object o in Candidates(c.target))
            {
                var ms = o.GetType().GetMethods(F).Where(m => m.Name == c.method && m.GetParameters().Length <= 1).ToList();
                if (ms.Count == 0) continue;
                var one = ms.Where(m => m.GetParameters().Length == 1).ToList();
                MethodInfo m0 = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
                Type want = !c.hasArg ? dynType : (object)c.objectArg != null ? c.objectArg.GetType() : typeof(IConvertible);
                MethodInfo m1 = one.FirstOrDefault(m => Fits(m, want)) ?? one.FirstOrDefault();
                Type p = m1?.GetParameters()[0].ParameterType;
                if (m1 != null && c.hasArg) Run(m1, o, (object)c.objectArg != null ? c.objectArg : Convert(c.arg, p));
                else if (m1 != null && dynType != null && p.IsAssignableFrom(dynType)) Run(m1, o, dynValue);
                else if (m0 != null) Run(m0, o);
                else Run(m1, o, p.IsValueType ? Activator.CreateInstance(p) : null);
                return;
            }
            Debug.LogWarning("UnityEvent: no method " + c.method + " on " + c.target.name);
        }

        static bool Fits(MethodInfo m, Type t)
        {
            Type p = m.GetParameters()[0].ParameterType;
            return t != null && (t == typeof(IConvertible) ? p.IsPrimitive || p.IsEnum || p == typeof(string) : p.IsAssignableFrom(t));
        }

        static IEnumerable<object> Candidates(Object t)
        {
            yield return t;
            GameObject go = t as GameObject ?? (t as Component)?.gameObject;
            if (go == null) yield break;
            if (!ReferenceEquals(go, t)) yield return go;
            foreach (var comp in go.GetComponents<Component>()) if (!ReferenceEquals(comp, t)) yield return comp;
        }

        static object Convert(string v, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return v;
            if (t.IsEnum) return Enum.Parse(t, v, true);
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        static void Run(MethodInfo m, object o, params object[] args)
        {
            try { m.Invoke(o, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls;
        List<UnityAction> Calls => calls ??= new List<UnityAction>();
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke()
        {
            InvokePersistent(null, null);
            foreach (var c in Calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls;
        List<UnityAction<T0>> Calls => calls ??= new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(typeof(T0), arg0);
            foreach (var c in Calls.ToArray()) c(arg0);
        }
    }
}
