// Stand-in for the Unity engine (UnityEngine): Camera, renderers, sprites, textures, particles, audio, Animator, physics.
// Nothing is drawn or played: the state is kept and can be printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{

    /// <summary>An orthographic camera looking along +z. Camera.main: the active camera tagged MainCamera, else any active
    /// camera, else a built-in default camera (orthographicSize 5 at (0, 0, -10)) that is in no scene.</summary>
    public class Camera : Behaviour
    {
        static Camera fallback;
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        internal static void ResetDefault() { fallback = null; }

        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (var go in Engine.LiveObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled) continue;
                    if (go.tag == "MainCamera") return cam;
                    if (any == null) any = cam;
                }
                // Unity's Camera.main gives null unless an enabled camera is tagged MainCamera.
                // Here an untagged active camera is taken next, and failing that a fallback camera
                // built as an asset and reused until destroyed.
                if (any != null) return any;
                if (IsNull(fallback))
                {
                    fallback = StandIn.Asset(() => new GameObject("Main Camera").AddComponent<Camera>());
                    fallback.transform.position = new Vector3(0, 0, -10);
                    fallback.gameObject.tag = "MainCamera";
                }
                return fallback;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Only the camera's position counts here; its rotation and the orthographic flag are
            // ignored. So this matches Unity only for an unrotated orthographic camera.
            Vector3 c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(((p.x - c.x) / w + 1) / 2 * Screen.width, ((p.y - c.y) / h + 1) / 2 * Screen.height, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
        /// <summary>
        /// Draws nothing, where Unity renders the camera's view.
        /// </summary>
        public void Render() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material m_Material;
        bool ownMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        /// <summary>This renderer's own copy of its material (made on first use, as in Unity).</summary>
        public Material material
        {
            get { if (!ownMaterial) { m_Material = m_Material == null ? new Material() : new Material(m_Material); ownMaterial = true; } return m_Material; }
            set { m_Material = value; ownMaterial = true; }
        }
        /// <summary>
        /// Any renderer without an override gets a zero-size box at the transform's position, where
        /// Unity gives the world bounds of what is drawn.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }


    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        /// <summary>The sprite's size times the lossy scale, centred on the object.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                // Rotation is ignored here: the scaled sprite size is used as the box, while
                // Unity's bounds enclose the rotated sprite.
                Vector3 s = Vector3.Scale(m_Sprite.bounds.size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(m_Sprite.bounds.center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class SpriteMask : Renderer
    {
    }
    public class TrailRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>A placeholder: width and height only. EncodeToPNG gives a small valid blank PNG of that size.</summary>
    public class Texture : Object
    {
        internal int w = 100, h = 100;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// Both do nothing in this stub. Unity's ReadPixels copies pixels from the active render
        /// target, and Apply uploads the changed pixels.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>Takes the size from a PNG header; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is recognised here. JPEG data, which Unity's LoadImage also accepts,
            // gives false and leaves the size unchanged.
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80) return false;
            w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
        public byte[] EncodeToPNG() => Png.Blank(w, h);
    }
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
    }

    internal static class Png
    {
        internal static byte[] Blank(int w, int h)
        {
            w = Math.Max(1, w); h = Math.Max(1, h);
            var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            Be(ihdr, w); Be(ihdr, h); ihdr.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[w * 3 + 1];
                for (int y = 0; y < h; y++) z.Write(row);
            }
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        static void Be(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            Be(s, data.Length);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td);
            uint c = 0xFFFFFFFF;
            foreach (byte b in td) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            Be(s, (int)~c);
        }
    }

    /// <summary>A placeholder sprite: a name and a size of 1x1 world units, 100 pixels per unit.</summary>
    public class Sprite : Object
    {
        Texture2D tex;
        public static Sprite Create(string name) => new Sprite { name = name };
        public Texture2D texture
        {
            get
            {
                if (tex == null) tex = new Texture2D(100, 100) { name = name };
                return tex;
            }
        }
        public Rect rect => new Rect(0, 0, 100, 100);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    public class AudioClip : Object
    {
        public float length { get; } = 1f;
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    /// <summary>State only: Play sets isPlaying until the clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        double playedAt = double.NaN;
        public bool isPlaying => !double.IsNaN(playedAt) && clip != null && (loop || Time.unscaledTimeD - playedAt < clip.length);
        public void Play() { playedAt = Time.unscaledTimeD; }
        public void Stop() { playedAt = double.NaN; }
        public void PlayOneShot(AudioClip c) { }
        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() => Stop();
    }

    /// <summary>State only. Plays when enabled if playOnAwake (Unity's default; placeholder duration and startLifetime 1 s, not looping).
    /// IsAlive: while playing (within duration + startLifetime), and for startLifetime after Stop.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] internal float duration = 1f, startLifetime = 1f, simulationSpeed = 1f;
        [SerializeField] internal Color startColor = Color.white;
        [SerializeField] internal bool playOnAwake = true;
        double playedAt = double.NaN, stoppedAt = double.NaN;

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
        }
        public MainModule main => new MainModule(this);

        double Elapsed(double since) => (Time.timeD - since) * simulationSpeed;
        public void Play() { playedAt = Time.timeD; stoppedAt = double.NaN; }
        public void Stop() { if (!double.IsNaN(playedAt) && double.IsNaN(stoppedAt)) stoppedAt = Time.timeD; }
        public void Clear() { if (!double.IsNaN(stoppedAt) || double.IsNaN(playedAt)) playedAt = stoppedAt = double.NaN; }
        public bool IsAlive()
        {
            if (double.IsNaN(playedAt)) return false;
            if (!double.IsNaN(stoppedAt)) return Elapsed(stoppedAt) < startLifetime;
            return Elapsed(playedAt) < duration + startLifetime;
        }
        internal override void EngineEnable() { if (playOnAwake) Play(); }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A named clip of a given length whose events are sent by SendMessage when it plays.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        internal readonly List<AnimationEvent> evts = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent e) { evts.Add(e); evts.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    /// <summary>Plays clips by name on the frame clock (scaled time) and sends their events by SendMessage.
    /// defaultClip is played whenever the Animator is enabled; Play (and SetBool true) plays the clip with that name.</summary>
    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public string defaultClip;
        AnimationClip playing;
        double pos, fired;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        /// <summary>
        /// The layer argument is ignored, and stateName is matched against clip names, not against
        /// Animator Controller states as in Unity.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = clips.Find(c => c != null && c.name == stateName);
            if (clip == null) { Debug.LogWarning("Animator.Play: no clip named " + stateName + " on " + name); return; }
            playing = clip;
            pos = normalizedTime * clip.length;
            fired = pos - 1e-9;
            if (!Engine.animators.Contains(this)) Engine.animators.Add(this);
        }
        public void SetBool(string n, bool v) { if (v && clips.Exists(c => c != null && c.name == n)) Play(n); }
        public void StopPlayback() => playing = null;

        internal override void EngineEnable() { if (!string.IsNullOrEmpty(defaultClip)) Play(defaultClip); }
        internal override void EngineDisable() => playing = null;

        internal void Tick()
        {
            if (playing == null || destroyed || !isActiveAndEnabled) return;
            var clip = playing;
            double to = pos + Time.deltaTime;
            foreach (var e in clip.evts.ToArray())
            {
                if (e.time > fired && e.time <= to + Engine.Eps)
                {
                    fired = e.time;
                    if (!Messages.SendToObject(gameObject, e.functionName, null))
                        Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver!");
                    if (playing != clip || destroyed) return;
                }
            }
            pos = to;
            if (pos >= clip.length)
            {
                if (clip.loop && clip.length > 0) { pos -= clip.length; fired = -1e-9; }
                else playing = null;
            }
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>Piecewise linear between the keys.</summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return b.time == a.time ? b.value : a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // ---- physics ----

    public class Collider : Component
    {
    }
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }
    public static class Physics
    {
        /// <summary>The nearest active BoxCollider on the ray (tested in the box's own space, so rotation and scale count).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            double best = double.PositiveInfinity;
            bool hit = false;
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.GetComponents<BoxCollider>())
                {
                    Vector3 ls = c.transform.lossyScale;
                    if (ls.x == 0 || ls.y == 0 || ls.z == 0) continue;
                    Vector3 o = c.transform.InverseTransformPoint(ray.origin);
                    Vector3 d = c.transform.InverseTransformPoint(ray.origin + ray.direction) - o;
                    if (Slab(o, d, c.size * -0.5f, c.size * 0.5f, out double t) && t <= best)
                    {
                        best = t; hit = true;
                        hitInfo = new RaycastHit { collider = c };
                    }
                }
            }
            return hit;
        }
        static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out double t)
        {
            // Because tmin starts at 0, a ray whose origin lies inside a box hits it at t 0.
            // Unity's Physics.Raycast does not report colliders that contain the origin.
            double tmin = 0, tmax = double.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                double a = Math.Min(lo[i], hi[i]) - 1e-5, b = Math.Max(lo[i], hi[i]) + 1e-5;
                if (Math.Abs(d[i]) < 1e-12) { if (o[i] < a || o[i] > b) return false; continue; }
                double t1 = (a - o[i]) / d[i], t2 = (b - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size = Vector2.one;
        /// <summary>World box from the transform's position and lossy scale (z extent 0).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(new Vector3(size.x, size.y, 0), transform.lossyScale);
                // The collider's rotation is not applied here, while Unity's bounds enclose the
                // rotated collider.
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
            }
        }
    }

    /// <summary>State only: simulated is kept; forces move nothing.</summary>
    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public void AddForce(Vector2 force) { }
        public void AddTorque(float torque) { }
    }

    public static class GUI
    {
        /// <summary>
        /// Always false here, while Unity's GUI.Button draws a button and is true on the frame it
        /// is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }
}
