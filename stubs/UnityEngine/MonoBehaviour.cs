// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, messages by reflection, coroutines, Invoke and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !m_GameObject.activeInHierarchy || m_GameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step(false);
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.Stop(); }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.InvokeEntry(this, methodName, Time.timeD + time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Only zero and negative rates throw in this stub, while Unity also rejects positive
            // rates up to 0.00001.
            if (repeatRate <= 0) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Engine.invokes.Add(new Engine.InvokeEntry(this, methodName, Time.timeD + time, repeatRate));
        }
        public void CancelInvoke() => Engine.invokes.RemoveAll(e => e.target == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(e => e.target == this && e.method == methodName);
        public bool IsInvoking() => Engine.invokes.Exists(e => e.target == this);
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(e => e.target == this && e.method == methodName);
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Step has no case for this type, so yielding it resumes the coroutine on the next frame as
    /// yielding null does, not after a fixed update as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTimeD + time; }
        public override bool keepWaiting => Time.unscaledTimeD < until - Engine.Eps;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    /// <summary>
    /// The body is empty here, while Unity's AsyncOperation has isDone, progress and a completed
    /// event. Step treats a yielded instance like null and resumes the coroutine on the next frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators owned by the MonoBehaviour it was started on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // what it waits for
        int frameYielded, endFrame;
        double until = double.NaN;
        bool endOfFrame;
        IEnumerator custom;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal void Stop() { done = true; stack.Clear(); }

        internal bool Ready(bool atEndOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return atEndOfFrame && Time.frameCount >= endFrame;
            if (atEndOfFrame || Time.frameCount <= frameYielded) return false;
            if (!double.IsNaN(until)) return Time.timeD >= until - Engine.Eps;
            if (waitFor != null) return waitFor.done;
            if (custom != null) return !custom.MoveNext();
            return true;
        }

        internal void Step(bool atEndOfFrame)
        {
            until = double.NaN; endOfFrame = false; custom = null; waitFor = null;
            while (!done && stack.Count > 0)
            {
                if (Object.IsNull(owner)) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                frameYielded = Time.frameCount;
                switch (top.Current)
                {
                    case null: return;
                    case WaitForSeconds w: until = Time.timeD + w.seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; endFrame = Engine.inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; return;
                    case Coroutine c: waitFor = c; return;
                    case CustomYieldInstruction y: custom = y; if (!y.MoveNext()) custom = null; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: return;
                }
            }
            done = true;
        }
    }

    /// <summary>The frame clock. Time advances by 1/60 s of real time a frame (scaled by timeScale for game time).</summary>
    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        /// <summary>
        /// Each frame is a fixed 1/60 s in this stub, unlike Unity, where the delta is the measured
        /// duration of the previous frame.
        /// </summary>
        internal static float delta = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => delta * timeScale;
        public static float unscaledDeltaTime => delta;
        /// <summary>
        /// Returns deltaTime unchanged, with none of the smoothing Unity applies.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)timeD;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Finding and calling messages by name: the most-derived declaration, private ones included.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition) { m = mi; break; }
                    if (m != null) break;
                }
                return cache[key] = m;
            }
        }

        /// <summary>Calls a message; false if the component has no such method.</summary>
        internal static bool Call(Component target, string name, object arg, bool hasArg)
        {
            MethodInfo m = hasArg ? Find(target.GetType(), name, 1) ?? Find(target.GetType(), name, 0) : Find(target.GetType(), name, 0);
            if (m == null)
            {
                if (!hasArg && Find(target.GetType(), name, 1) != null)
                {
                    Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + "\nCalling function " + name + " with no parameters but the function requires 1.");
                    return true;
                }
                return false;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); return true; }
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
            return true;
        }

        internal static object Convert(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (v is IConvertible && (t.IsPrimitive || t.IsEnum || t == typeof(string)))
                return t.IsEnum ? Enum.ToObject(t, v) : System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            return v;
        }

        /// <summary>SendMessage: every MonoBehaviour of the object that has the method.</summary>
        internal static bool SendToObject(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Call(c, name, arg, arg != null);
            return any;
        }
    }
}
