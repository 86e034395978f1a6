// Stand-in for UnityEngine (MonoBehaviour, coroutines, yield instructions, Invoke), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledState;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindByName(GetType(), methodName, value != null ? 1 : -1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return Coroutines.Start(this, Messages.Invoke(this, m, args) as IEnumerator, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Root == routine); }

        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_MethodName == methodName); }

        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Invocations.Add(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invocations.Add(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Invocations.Cancel(this, null); }

        public void CancelInvoke(string methodName) { Invocations.Cancel(this, methodName); }

        public bool IsInvoking() { return Invocations.Has(this, null); }

        public bool IsInvoking(string methodName) { return Invocations.Has(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Seconds;
        float m_Until = -1f;

        public WaitForSecondsRealtime(float time) { m_Seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + m_Seconds;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    /// <summary>A running coroutine: a stack of iterators (nested IEnumerators run inside their parent).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_SteppedFrame = -1;
        internal bool m_Done;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_Running.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
        }

        /// <summary>Runs the coroutine until its next wait (or its end).</summary>
        static void Step(Coroutine c)
        {
            c.m_SteppedFrame = Time.frameCount;
            c.m_Wait = null;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = y;
                if (y is WaitForSeconds ws) c.m_ResumeAt = Time.s_Time + ws.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.s_Time >= c.m_ResumeAt - 1e-6;
                case WaitForEndOfFrame _: return false;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate also lands here, so it resumes with the ordinary coroutines
                // after Update. Unity resumes it right after the physics step.
                default: return true;
            }
        }

        /// <summary>Resumes the coroutines whose wait is over (not those stepped already this frame).</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                bool ready;
                if (endOfFrame) ready = c.m_Wait is WaitForEndOfFrame;
                else if (c.m_SteppedFrame == Time.frameCount) continue;
                else
                {
                    try { ready = Ready(c); }
                    catch (Exception e) { Debug.LogException(e); Finish(c); continue; }
                }
                if (ready) Step(c);
            }
        }

        internal static void Clear()
        {
            foreach (var c in s_Running) c.m_Done = true;
            s_Running.Clear();
        }
    }

    internal static class Invocations
    {
        sealed class Call
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float rate;
        }

        static readonly List<Call> s_Calls = new List<Call>();

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Calls.Add(new Call { owner = owner, method = method, at = Time.s_Time + time, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            s_Calls.RemoveAll(c => c.owner == (object)owner && (method == null || c.method == method));
        }

        internal static bool Has(MonoBehaviour owner, string method)
        {
            return s_Calls.Exists(c => c.owner == (object)owner && (method == null || c.method == method));
        }

        internal static void Run()
        {
            foreach (var c in s_Calls.ToArray())
            {
                if (!s_Calls.Contains(c)) continue;
                if (!Object.Alive(c.owner)) { s_Calls.Remove(c); continue; }
                if (Time.s_Time < c.at - 1e-6) continue;
                if (c.rate > 0f) c.at += c.rate; else s_Calls.Remove(c);
                MethodInfo m = Messages.FindByName(c.owner.GetType(), c.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + c.owner.GetType().Name + "." + c.method + " couldn't be called.");
                else Messages.Invoke(c.owner, m, null);
            }
        }

        internal static void Clear() { s_Calls.Clear(); }
    }

    /// <summary>Unity messages (Awake, Update, ...) found by reflection on any class of the hierarchy, any visibility.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            if (s_Cache.TryGetValue(key, out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    // Only methods with no parameter or one bool parameter count as messages here.
                    // Unity also sends messages that take other arguments, such as OnTriggerEnter
                    // with a Collider.
                    if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == typeof(bool))) { m = mi; break; }
                }
                if (m != null) break;
            }
            s_Cache[key] = m;
            return m;
        }

        /// <summary>An instance method by name; paramCount -1 means 0 or 1 parameters.</summary>
        internal static MethodInfo FindByName(Type type, string name, int paramCount)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name) continue;
                    int n = mi.GetParameters().Length;
                    if (paramCount < 0 ? n <= 1 : n == paramCount) return mi;
                }
            return null;
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

        /// <summary>Sends a message; a coroutine-shaped Start/message is started as a coroutine.</summary>
        internal static void Send(object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg ?? false } : null;
            object r = Invoke(target, m, args);
            if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
    }
}
