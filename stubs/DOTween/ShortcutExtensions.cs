// Small working replacement for DOTween's shortcut extensions (DG.Tweening ShortcutExtensions and the
// UI, Sprite and Audio modules): the DO* tween starters the game calls. A shortcut's target is its
// receiver, so DOKill on that component or DOTween.Kill(receiver) stops it. Start values are read
// when the tween starts (after its delay). Rotations are kept as Euler angles (the game turns about z).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }
        static float Lerp(float a, float b, float k) { return a + (b - a) * k; }

        // ---- Transform ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub, here and in DOMoveY, DOLocalMoveY and
            // DOShakePosition. In DOTween, true rounds the tweened values to whole numbers.
            return DOTween.To(target, duration, () => { var a = target.position; return k => target.position = Lerp(a, endValue, k); });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTo(target, () => target.position, v => target.position = v, 1, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTo(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, duration, () => { var a = target.localScale; return k => target.localScale = Lerp(a, endValue, k); });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return AxisTo(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return AxisTo(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);
        }

        /// One axis (0 x, 1 y) of a vector property; the other axes are left as they are each frame.
        static Tweener AxisTo(Transform target, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                float a = axis == 0 ? get().x : get().y;
                return k =>
                {
                    var v = get();
                    if (axis == 0) v.x = Lerp(a, endValue, k); else v.y = Lerp(a, endValue, k);
                    set(v);
                };
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.To(target, duration, () =>
            {
                Vector3 a = target.eulerAngles, change = mode == RotateMode.WorldAxisAdd ? endValue : endValue - a;
                if (mode == RotateMode.Fast)
                    change = new Vector3(Short(a.x, endValue.x), Short(a.y, endValue.y), Short(a.z, endValue.z));
                return k => target.eulerAngles = a + change * k;
            });
        }

        /// RotateMode.Fast: the end angle within 360 and the short way round.
        static float Short(float from, float end)
        {
            if (end > 360) end %= 360;
            float c = end - from, abs = Math.Abs(c);
            return abs > 180 ? (c > 0 ? -(360 - abs) : 360 - abs) : c;
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            return DOTween.To(target, duration, () =>
            {
                var pts = new List<Vector3> { target.position };
                pts.AddRange(path);
                if (pathType == PathType.CatmullRom && pts.Count > 2) pts = CatmullRom(pts, 10);
                var at = new float[pts.Count]; // distance along the path, for constant speed
                for (int i = 1; i < pts.Count; i++) at[i] = at[i - 1] + (pts[i] - pts[i - 1]).magnitude;
                return k =>
                {
                    if (pts.Count == 1) { target.position = pts[0]; return; }
                    float d = k * at[at.Length - 1];
                    int i = 1;
                    while (i < at.Length - 1 && d > at[i]) i++;
                    float seg = at[i] - at[i - 1];
                    target.position = Lerp(pts[i - 1], pts[i], seg > 0 ? (d - at[i - 1]) / seg : 1);
                };
            });
        }

        static List<Vector3> CatmullRom(List<Vector3> p, int resolution)
        {
            var r = new List<Vector3> { p[0] };
            for (int i = 0; i < p.Count - 1; i++)
            {
                Vector3 p0 = i > 0 ? p[i - 1] : p[0] * 2 - p[1], p1 = p[i], p2 = p[i + 1];
                Vector3 p3 = i + 2 < p.Count ? p[i + 2] : p2 * 2 - p1;
                for (int s = 1; s <= resolution; s++)
                {
                    float t = s / (float)resolution, t2 = t * t, t3 = t2 * t;
                    r.Add((p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * t2 + (p1 * 3 - p0 - p2 * 3 + p3) * t3) * 0.5f);
                }
            }
            return r;
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.eulerAngles, v => target.eulerAngles = v, punch, duration, vibrato, elasticity);
        }

        /// Out to the punch, then back and forth with shrinking strength, ending at the start value.
        static Tweener Punch(object target, Func<Vector3> get, Action<Vector3> set, Vector3 direction, float duration, int vibrato, float elasticity)
        {
            elasticity = Mathf.Clamp01(elasticity);
            float strength = direction.magnitude;
            int n = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / n;
            var tos = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                tos[i] = i == 0 ? direction : i % 2 != 0 ? Clamp(direction, strength * elasticity) * -1 : Clamp(direction, strength);
                strength -= decay;
            }
            return Segments(target, get, set, tos, Durations(n, duration, true), duration);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / n, ang = UnityEngine.Random.Range(0f, 360f);
            var tos = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0) ang = ang - 180 + UnityEngine.Random.Range(-randomness, randomness);
                double rad = ang * Math.PI / 180, tilt = UnityEngine.Random.Range(-randomness, randomness) * Math.PI / 180;
                float x = (float)Math.Cos(rad) * strength;
                tos[i] = new Vector3(x * (float)Math.Cos(tilt), (float)Math.Sin(rad) * strength, -x * (float)Math.Sin(tilt));
                if (fadeOut) strength -= decay;
            }
            return Segments(target, () => target.position, v => target.position = v, tos, Durations(n, duration, fadeOut), duration);
        }

        static Vector3 Clamp(Vector3 v, float max)
        {
            float m = v.magnitude;
            return m > max && m > 0 ? v * (max / m) : v;
        }

        static float[] Durations(int n, float duration, bool growing)
        {
            var d = new float[n];
            float sum = 0;
            for (int i = 0; i < n; i++) sum += d[i] = growing ? duration * (i + 1) / n : duration / n;
            for (int i = 0; i < n; i++) d[i] *= duration / sum;
            return d;
        }

        /// Offsets from the start value, one eased segment after another.
        static Tweener Segments(object target, Func<Vector3> get, Action<Vector3> set, Vector3[] tos, float[] durs, float duration)
        {
            Tweener tw = null;
            tw = DOTween.To(target, duration, () =>
            {
                var s = get();
                return x =>
                {
                    float t = x * duration, acc = 0;
                    int i = 0;
                    while (i < durs.Length - 1 && t > acc + durs[i]) acc += durs[i++];
                    float f = durs[i] > 0 ? Math.Min(1, (t - acc) / durs[i]) : 1;
                    set(Lerp(i == 0 ? s : s + tos[i - 1], s + tos[i], tw.Evaluate(f)));
                };
            }, true);
            return tw;
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static Tweener DOTimeScale(this Tween target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => { float a = target.timeScale; return k => target.timeScale = Lerp(a, endValue, k); });
        }

        // ---- UI, Sprite and Audio modules ----
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// The alpha of a colour property; the other channels are left as they are each frame.
        static Tweener Fade(Component target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                float a = get().a;
                return k => { var c = get(); c.a = Lerp(a, endValue, k); set(c); };
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return DOTween.To(target, duration, () => { float a = target.volume; return k => target.volume = Lerp(a, endValue, k); });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return DOTween.To(target, duration, () => { float a = target.fillAmount; return k => target.fillAmount = Lerp(a, endValue, k); });
        }
    }
}
