// Small working replacement for iTween (global class iTween): MoveTo, ScaleTo, ScaleFrom, RotateTo,
// RotateBy, ShakePosition, FadeTo, FadeFrom, Stop and Hash, as the game calls them. As in iTween, each
// call adds an iTween component to the target GameObject that advances itself in Update on the scaled
// frame clock: Hash keys are read case-insensitively, int/double values become float, start values
// are read after the delay, a new tween replaces a running one of the same kind, and the
// onstart/oncomplete callbacks go by SendMessage(name, params, DontRequireReceiver) to
// onstarttarget/oncompletetarget (a GameObject) or to the tweened object. FadeTo/FadeFrom tween the
// alpha of the Renderer's material colour on the object and its children.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Static entry points normalise the Hashtable and call Launch, which only configures a new
/// component. Update then waits out the delay, and TweenStart fires onstart, settles conflicts and
/// reads the targets. Apply eases each frame, and TweenComplete disposes the component or rearms it
/// for loop and pingPong.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeOutExpo, easeOutBack, easeInOutBack, easeOutElastic, easeInOutBounce, linear }
    public enum LoopType { none, loop, pingPong }

    Hashtable args;
    string type, method;
    float time, delay, delayLeft, runningTime, percentage;
    EaseType easeType;
    LoopType loopType;
    bool isLocal, isRunning, reverse, loop, disposed;
    Vector3 v0, v1, v3; // from, to, last applied (RotateBy)
    Color c0, c1;
    Renderer rend;

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) { Debug.LogError("iTween Error: Hash requires an even number of arguments!"); return null; }
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length - 1; i += 2) h.Add(args[i], args[i + 1]);
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    /// <summary>
    /// Only the "position" key is read. iTween also accepts separate x, y and z keys and a path,
    /// but this stub does not read them.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move", "to"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "scale", "to"); }
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }

    /// Jumps to the given scale now and tweens back to the current one.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        Vector3 original = target.transform.localScale;
        if (args.Contains("scale")) target.transform.localScale = (Vector3)args["scale"];
        args["scale"] = original;
        Launch(target, args, "scale", "to");
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "rotate", "to"); }
    /// "amount" (or x/y/z) is in whole turns.
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "rotate", "by"); }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "shake", "position"); }

    public static void Stop(GameObject target)
    {
        foreach (var item in target.GetComponents<iTween>()) item.Dispose();
    }

    /// <summary>
    /// Children are always faded here because "includechildren" is never read. In iTween, a false
    /// value for that key leaves the children unchanged.
    /// </summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        ForChildren(target, args, FadeTo);
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        Launch(target, args, "color", "to");
    }

    /// Sets the alpha ("amount", else "alpha") now and tweens back to the current colour (to "alpha"
    /// when both are given).
    public static void FadeFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        ForChildren(target, args, FadeFrom);
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        var r = target.GetComponent<Renderer>();
        Color original = r != null ? r.material.color : new Color();
        if (r != null) r.material.color = WithAlpha(args, original);
        args.Remove(args.Contains("amount") ? "amount" : "alpha");
        args["color"] = original;
        Launch(target, args, "color", "to");
    }

    /// The colour with its alpha from "amount", else "alpha", when given.
    static Color WithAlpha(Hashtable args, Color c)
    {
        if (args.Contains("amount")) c.a = (float)args["amount"];
        else if (args.Contains("alpha")) c.a = (float)args["alpha"];
        return c;
    }

    /// Children get a copy marked "ischild": they tween too but send no callbacks.
    static void ForChildren(GameObject target, Hashtable args, Action<GameObject, Hashtable> launch)
    {
        foreach (Transform child in target.transform)
        {
            var copy = (Hashtable)args.Clone();
            copy["ischild"] = true;
            launch(child.gameObject, copy);
        }
    }

    static Hashtable CleanArgs(Hashtable args)
    {
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args)
        {
            object v = e.Value;
            if (v is int i) v = (float)i;
            else if (v is double d) v = (float)d;
            clean.Add(e.Key.ToString().ToLowerInvariant(), v);
        }
        return clean;
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        var it = target.AddComponent<iTween>();
        it.args = args;
        it.type = type;
        it.method = method;
        // The "speed" key is not read, so the duration always comes from "time". iTween derives
        // the duration from speed when it is given.
        it.time = args.Contains("time") ? (float)args["time"] : 1f;
        it.delayLeft = it.delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        it.easeType = args.Contains("easetype") ? Parse<EaseType>(args["easetype"]) : EaseType.easeOutExpo;
        it.loopType = args.Contains("looptype") ? Parse<LoopType>(args["looptype"]) : LoopType.none;
        it.isLocal = args.Contains("islocal") && (bool)args["islocal"];
    }

    static T Parse<T>(object v) where T : struct { return v is string s ? (T)Enum.Parse(typeof(T), s, true) : (T)v; }

    /// <summary>
    /// The scaled Time.deltaTime is always used and no "onupdate" message is ever sent. iTween
    /// honours "ignoretimescale" and sends onupdate each frame.
    /// </summary>
    void Update()
    {
        if (disposed) return;
        if (!isRunning)
        {
            if (delayLeft > 0) { delayLeft -= Time.deltaTime; if (delayLeft > 0) return; }
            TweenStart();
            if (!isRunning) return;
        }
        if (reverse ? percentage > 0 : percentage < 1)
        {
            Apply();
            runningTime += Time.deltaTime;
            float p = time > 0 ? runningTime / time : 1;
            percentage = reverse ? 1 - p : p;
        }
        else TweenComplete();
    }

    void TweenStart()
    {
        CallBack("onstart");
        if (disposed) return;
        if (!loop)
        {
            ConflictCheck();
            if (disposed) return;
            GenerateTargets();
        }
        isRunning = true;
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1 : 0;
        Apply();
        if (loopType == LoopType.none) Dispose();
        else
        {
            if (loopType == LoopType.loop) { percentage = 0; Apply(); }
            else reverse = !reverse;
            runningTime = 0;
            loop = true;
            delayLeft = delay;
        }
        CallBack("oncomplete");
    }

    /// A running tween of the same kind on this object is replaced; an identical one is kept instead of this.
    void ConflictCheck()
    {
        foreach (var item in GetComponents<iTween>())
        {
            if (item == this || item.disposed || !item.isRunning || item.type != type) continue;
            if (item.method != method) return;
            if (item.args.Count != args.Count) { item.Dispose(); return; }
            foreach (DictionaryEntry e in args)
                if (!item.args.Contains(e.Key) || !Equals(item.args[e.Key], e.Value)) { item.Dispose(); return; }
            Dispose();
            return;
        }
    }

    void GenerateTargets()
    {
        var t = transform;
        switch (type)
        {
            case "move":
                v0 = isLocal ? t.localPosition : t.position;
                v1 = (Vector3)args["position"];
                break;
            case "scale":
                v0 = t.localScale;
                v1 = (Vector3)args["scale"];
                break;
            case "rotate":
                if (method == "to")
                {
                    v0 = isLocal ? t.localEulerAngles : t.eulerAngles;
                    Vector3 r = args.Contains("rotation") ? (Vector3)args["rotation"] : v0;
                    v1 = new Vector3(Clerp(v0.x, r.x), Clerp(v0.y, r.y), Clerp(v0.z, r.z));
                }
                else
                {
                    v0 = v1 = v3 = t.eulerAngles;
                    if (args.Contains("amount")) v1 += (Vector3)args["amount"] * 360;
                    else v1 += new Vector3(Turns("x"), Turns("y"), Turns("z"));
                }
                break;
            case "shake":
                v0 = isLocal ? t.localPosition : t.position;
                v1 = (Vector3)args["amount"];
                break;
            case "color":
                rend = GetComponent<Renderer>();
                if (rend == null) break;
                c0 = rend.material.color;
                c1 = WithAlpha(args, args.Contains("color") ? (Color)args["color"] : c0);
                break;
        }
    }

    float Turns(string key) { return args.Contains(key) ? (float)args[key] * 360 : 0; }

    /// Shortest way from start to end in degrees.
    static float Clerp(float start, float end)
    {
        if (end - start < -180) return start + (360 - start) + end;
        if (end - start > 180) return start - ((360 - end) + start);
        return end;
    }

    void Apply()
    {
        var t = transform;
        float f = Ease(easeType, percentage);
        Vector3 v = v0 + (v1 - v0) * f;
        switch (type)
        {
            case "move": if (isLocal) t.localPosition = v; else t.position = v; break;
            case "scale": t.localScale = v; break;
            case "rotate":
                if (method == "to") { if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v; }
                else { t.eulerAngles += v - v3; v3 = v; }
                break;
            case "shake":
                float m = 1 - percentage;
                var offset = new Vector3(UnityEngine.Random.Range(-v1.x * m, v1.x * m), UnityEngine.Random.Range(-v1.y * m, v1.y * m),
                    UnityEngine.Random.Range(-v1.z * m, v1.z * m));
                if (isLocal) t.localPosition = v0 + offset; else t.position = v0 + offset;
                break;
            case "color":
                if (rend != null)
                    rend.material.color = new Color(c0.r + (c1.r - c0.r) * f, c0.g + (c1.g - c0.g) * f, c0.b + (c1.b - c0.b) * f, c0.a + (c1.a - c0.a) * f);
                break;
        }
    }

    void CallBack(string cb)
    {
        if (!args.Contains(cb) || args.Contains("ischild")) return;
        object to = args.Contains(cb + "target") ? args[cb + "target"] : gameObject;
        if (!(to is GameObject go))
        {
            // iTween casts the target to GameObject; anything else throws and the callback never runs.
            Debug.LogError("iTween: " + cb + "target is not a GameObject (InvalidCastException); " + args[cb] + " is not sent");
            return;
        }
        if (go == null) return; // destroyed
        var name = args[cb] as string;
        if (name == null) { Debug.LogError("iTween Error: Callback method references must be passed as a String!"); Dispose(); return; }
        go.SendMessage(name, args[cb + "params"], SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        isRunning = false;
        disposed = true;
        Destroy(this);
    }

    /// iTween's easing curves, as a 0..1 fraction of the way from start to end.
    static float Ease(EaseType e, float x)
    {
        const float s = 1.70158f;
        switch (e)
        {
            case EaseType.linear: return x;
            case EaseType.easeInQuad: return x * x;
            case EaseType.easeOutQuad: return -x * (x - 2);
            case EaseType.easeOutBack: x -= 1; return x * x * ((s + 1) * x + s) + 1;
            case EaseType.easeInOutBack:
                const float s2 = s * 1.525f;
                x *= 2;
                if (x < 1) return 0.5f * (x * x * ((s2 + 1) * x - s2));
                x -= 2;
                return 0.5f * (x * x * ((s2 + 1) * x + s2) + 2);
            case EaseType.easeOutElastic:
                if (x <= 0 || x >= 1) return x <= 0 ? 0 : 1;
                return (float)(Math.Pow(2, -10 * x) * Math.Sin((x - 0.075) * 2 * Math.PI / 0.3)) + 1;
            case EaseType.easeInOutBounce: return x < 0.5f ? (1 - OutBounce(1 - x * 2)) * 0.5f : OutBounce(x * 2 - 1) * 0.5f + 0.5f;
            default: return 1 - (float)Math.Pow(2, -10 * x); // easeOutExpo, iTween's default
        }
    }

    static float OutBounce(float x)
    {
        if (x < 1 / 2.75f) return 7.5625f * x * x;
        if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
        if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
        x -= 2.625f / 2.75f;
        return 7.5625f * x * x + 0.984375f;
    }
}
