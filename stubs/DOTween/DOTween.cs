// Small working replacement for DOTween (DG.Tweening): tweens, sequences, eases, loops, callbacks and
// kill/query by target or id, advanced on the engine's frame clock (scaled Time.deltaTime) by a
// hidden "[DOTween]" object kept across scenes. Only what the game uses. Like DOTween's safe mode,
// a tween whose target has been destroyed stops silently, and an exception thrown by a callback is
// logged, kept in StandIn.Exceptions (as the engine keeps a game exception) and swallowed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InOutQuad, InOutQuart, InBack, OutBack, OutElastic, OutExpo }
    public enum LoopType { Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Sequence Sequence() { var s = new Sequence(); Add(s); return s; }

        /// Kills every running tween (not the ones nested in a sequence) whose target or id is targetOrId.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in Live().ToArray())
                if (t.active && t.Matches(targetOrId)) { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>
        /// The alsoCheckIfIsPlaying argument is ignored in this stub, so every active tween that
        /// matches counts. In DOTween, passing true makes only a tween that is currently playing
        /// count.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in Live()) if (t.active && t.Matches(targetOrId)) return true;
            return false;
        }

        internal static Tweener To(object target, float duration, Func<Action<float>> setup, bool raw = false)
        {
            var t = new Tweener { target = target, duration = duration, setup = setup, raw = raw };
            Add(t);
            return t;
        }

        /// The running tweens; with the runner gone, the world they belonged to has been torn down and they go with it.
        static List<Tween> Live()
        {
            if (runner == null) tweens.Clear();
            return tweens;
        }

        static void Add(Tween t)
        {
            Live().Add(t);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray()) if (!t.active || t.Update(dt)) tweens.Remove(t);
        }
    }

    /// The hidden runner: advances every tween once a frame.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime); }
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        internal TweenCallback onStart;
        public TweenCallback onComplete;
        internal object target;
        internal string stringId;
        internal float delay, elapsedDelay, duration, elapsed;
        internal int loops = 1;
        /// <summary>
        /// Left unset, this is Yoyo, because Yoyo is the only loop type here. So SetLoops(n)
        /// without a loop type makes every odd loop run backwards in this stub. DOTween instead
        /// defaults to LoopType.Restart, which replays each loop from the start.
        /// </summary>
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool active = true, started;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool Matches(object o)
        {
            if (o == null) return false;
            if (o is string s) return s == stringId;
            return ReferenceEquals(o, target);
        }

        /// A root tween's frame step; true when it is finished and leaves the list.
        internal bool Update(float dt)
        {
            dt *= timeScale;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return false;
                dt = elapsedDelay - delay;
            }
            elapsed += dt;
            bool done = elapsed >= FullDuration;
            if (done) elapsed = FullDuration;
            if (!Goto(elapsed)) { active = false; return true; }
            if (!active) return true;
            if (done) { active = false; Fire(onComplete); return true; }
            return false;
        }

        /// Puts the tween at time t (0..FullDuration, loops included). False if its target is gone.
        internal bool Goto(float t)
        {
            if (!started)
            {
                started = true;
                if (!Startup()) return false;
                Fire(onStart);
                if (!active) return true;
            }
            int loop = 0;
            float pos = duration;
            if (duration > 0)
            {
                loop = (int)(t / duration);
                pos = t - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; pos = duration; }
            }
            return Render(loop, pos);
        }

        internal abstract bool Startup();
        internal abstract bool Render(int loop, float pos);

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && loops >= 0)
            {
                Goto(FullDuration);
                active = false;
                Fire(onComplete);
            }
            active = false;
            DOTween.Remove(this);
        }

        internal float Evaluate(float x)
        {
            if (curve != null) return curve.Evaluate(x);
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InOutQuad: x *= 2; return x < 1 ? 0.5f * x * x : -0.5f * ((x - 1) * (x - 3) - 1);
                case Ease.InOutQuart: x *= 2; if (x < 1) return 0.5f * x * x * x * x; x -= 2; return -0.5f * (x * x * x * x - 2);
                case Ease.InBack: return x * x * ((s + 1) * x - s);
                case Ease.OutBack: x -= 1; return x * x * ((s + 1) * x + s) + 1;
                case Ease.OutExpo: return x >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * x);
                case Ease.OutElastic:
                    if (x <= 0 || x >= 1) return x <= 0 ? 0 : 1;
                    const float p = 0.3f;
                    float s0 = p / (2 * (float)Math.PI) * (float)Math.Asin(1 / s);
                    return s * (float)Math.Pow(2, -10 * x) * (float)Math.Sin((x - s0) * 2 * Math.PI / p) + 1;
                default: return -x * (x - 2); // OutQuad, DOTween's default ease
            }
        }

        internal static bool Dead(object o) { return o is UnityEngine.Object u && u == null; }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { StandIn.Exceptions.Add(e); Debug.LogWarning("DOTween: an error inside a tween callback was taken care of > " + e); }
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        internal Action<float> apply;
        internal bool raw; // apply gets the un-eased fraction (punch/shake ease each of their segments)

        internal override bool Startup()
        {
            if (Dead(target)) return false;
            try { apply = setup(); } catch (Exception e) { return Failed(e); }
            return true;
        }

        internal override bool Render(int loop, float pos)
        {
            if (Dead(target)) return false;
            float x = duration > 0 ? pos / duration : 1;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) x = 1 - x;
            try { apply(raw ? x : Evaluate(x)); } catch (Exception e) { return Failed(e); }
            return true;
        }

        /// The tween stops (silently if its target is gone).
        bool Failed(Exception e)
        {
            if (!Dead(target)) Debug.LogWarning("DOTween: a tween on " + target + " stopped > " + e.Message);
            return false;
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();
        int curLoop = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal void Insert(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                DOTween.Remove(t);
                at += t.delay;
                t.delay = 0;
                if (t.loops < 0) t.loops = 1; // no infinite loops inside a sequence
                duration = Math.Max(duration, at + t.FullDuration);
            }
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, new Item { at = at, tween = t, callback = cb });
        }

        internal override bool Startup() { return true; }

        internal override bool Render(int loop, float pos)
        {
            if (loop != curLoop)
            {
                if (curLoop >= 0)
                {
                    Advance(duration);
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        items[i].done = false;
                        if (items[i].tween != null && items[i].tween.started) items[i].tween.Goto(0);
                    }
                }
                curLoop = loop;
            }
            Advance(pos);
            return true;
        }

        void Advance(float pos)
        {
            foreach (var it in items.ToArray())
            {
                if (!active) return;
                if (it.done || it.at > pos) continue;
                if (it.tween == null) { it.done = true; Fire(it.callback); continue; }
                float full = it.tween.FullDuration, lt = Math.Min(pos - it.at, full);
                // A nested tween whose target is gone leaves the sequence, which carries on.
                if (!it.tween.Goto(lt)) { items.Remove(it); continue; }
                if (lt >= full) { it.done = true; Fire(it.tween.onComplete); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.curve = animCurve; // an unset (null) curve leaves the tween linear
            if (animCurve == null) t.ease = Ease.Linear;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : Math.Max(loops, -1); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetId<T>(this T t, string stringId) where T : Tween { t.stringId = stringId; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Insert(atPosition, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Insert(s.duration, null, callback); return s; }
    }

    public static class TweenExtensions
    {
        /// Tweens play on their own (autoplay); Play changes nothing.
        public static T Play<T>(this T t) where T : Tween { return t; }
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
    }
}
