using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Does Unity's part and no more: registers the views and scenes, loads the loader scene and runs
    /// the frame loop, fed by typed commands (Run) or by tests calling the same methods.
    /// </summary>
    public class Host
    {
        const float FrameSeconds = 1f / 60f;

        /// <summary>Where Host output goes (Run points it at its writer). Game exceptions are logged as the engine logs them.</summary>
        TextWriter Out = Console.Out;

        static bool started;

        public Host(string dataDir, int seed)
        {
            StandIn.Reset(dataDir, seed);
            if (started)
            {
                // Every run of the game starts with fresh statics (Unity starts a new domain); a second
                // host in this process gets the same from the game's and the plug-ins' types.
                ResetStatics(typeof(GameData).Assembly, ns => true);
                ResetStatics(typeof(DG.Tweening.DOTween).Assembly, ns => ns == null || !ns.StartsWith("UnityEngine") || ns == "UnityEngine.Purchasing");
            }
            started = true;
            Views.RegisterAll();
            Scenes.RegisterAll();
            Guard(() => StandIn.LoadSceneNow(Scenes.Loader));
        }

        static void ResetStatics(Assembly assembly, Func<string, bool> inNamespace)
        {
            var types = assembly.GetTypes().Where(t => !t.ContainsGenericParameters && inNamespace(t.Namespace)).ToList();
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in types)
                foreach (var f in t.GetFields(flags))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            foreach (var t in types)
                if (t.TypeInitializer != null)
                    RunTypeInitializer(t.TypeInitializer);
        }

        /// <summary>
        /// Runs a type initializer's body again: reflection's Invoke on it only makes sure that it
        /// has run once, and leaves the statics zeroed above.
        /// </summary>
        static void RunTypeInitializer(ConstructorInfo initializer)
        {
            var method = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, initializer.DeclaringType.Module, true);
            var il = method.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Call, initializer);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            method.Invoke(null, null);
        }

        public string SceneName => SceneManager.GetActiveScene().name;

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Guard(StandIn.Frame);
        }

        /// <summary>Runs frames until Time.time (which follows timeScale) has advanced by <paramref name="seconds"/>.</summary>
        public void Wait(float seconds)
        {
            // With timeScale 0 game time stands still; the cap keeps the command finite.
            int cap = Mathf.CeilToInt(seconds / FrameSeconds) * 10 + 60;
            float end = Time.time + seconds - 1e-4f;
            for (int i = 0; i < cap && Time.time < end; i++)
                Guard(StandIn.Frame);
        }

        public void Tap(float x, float y)
        {
            Press(x, y);
            Release();
        }

        public void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            Press(x1, y1);
            for (int i = 1; i <= steps; i++)
            {
                float t = i / (float)steps;
                StandIn.SetTouch(0, new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t), TouchPhase.Moved);
                Guard(StandIn.Frame);
            }
            Release(x2, y2);
        }

        /// <summary>The held finger (press): where it went down, and the UI event trigger it went down on.</summary>
        Vector2? pressed;
        GameObject pressedOn;

        /// <summary>
        /// A finger goes down at pixel X,Y for one frame and stays down until Release; a UI event trigger under it
        /// gets its pointer-down, as the event system sends it.
        /// </summary>
        public void Press(float x, float y)
        {
            if (pressed != null)
                throw new HostError("a finger is down already: release first");
            pressed = new Vector2(x, y);
            pressedOn = TriggerAt(pressed.Value);
            if (pressedOn != null)
                Guard(() => StandIn.Pointer(pressedOn, true));
            StandIn.SetTouch(0, pressed.Value, TouchPhase.Began);
            Guard(StandIn.Frame);
        }

        /// <summary>The held finger comes up (where it went down unless given) for one frame; the trigger it went down on gets its pointer-up.</summary>
        public void Release(float? x = null, float? y = null)
        {
            if (pressed == null)
                throw new HostError("no finger is down");
            var pos = x.HasValue ? new Vector2(x.Value, y.Value) : pressed.Value;
            pressed = null;
            if (pressedOn != null)
                Guard(() => StandIn.Pointer(pressedOn, false));
            StandIn.SetTouch(0, pos, TouchPhase.Ended);
            Guard(StandIn.Frame);
            StandIn.ClearTouches();
        }

        /// <summary>Taps the active UI object with that name or path ("A/B/C"), then runs one frame.</summary>
        public void Click(string nameOrPath)
        {
            var go = Find(nameOrPath, clickable: true);
            if (go == null)
                throw new HostError("no active object " + nameOrPath);
            bool clicked = false;
            Guard(() => clicked = StandIn.Click(go));
            if (!clicked)
                Out.WriteLine("error: " + nameOrPath + " did not take the click");
            Guard(StandIn.Frame);
        }

        public void Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key))
                throw new HostError("unknown key " + name);
            StandIn.PressKey(key);
            Guard(StandIn.Frame);
        }

        public void Pause() => Guard(() => StandIn.SetAppPaused(true));

        public void Resume() => Guard(() => StandIn.SetAppPaused(false));

        /// <summary>Presses the button labelled <paramref name="text"/> of the open native dialog, then runs one frame.</summary>
        public void Answer(string text)
        {
            bool pressed = false;
            Guard(() => pressed = TheNextFlow.UnityPlugins.MobileNativePopups.PressButton(text));
            if (!pressed)
                throw new HostError("no open dialog with a button " + text);
            Guard(StandIn.Frame);
        }

        public void Quit() => Guard(StandIn.QuitApp);

        /// <summary>The active objects (or the subtree of one): name, components, screen position, texts, boards.</summary>
        public string Dump(string name = null)
        {
            var sb = new StringBuilder();
            if (name == null)
            {
                foreach (var root in StandIn.RootObjects())
                    if (root.activeSelf)
                        DumpObject(sb, root, 0);
            }
            else
            {
                var go = Find(name, clickable: false);
                if (go == null)
                    throw new HostError("no active object " + name);
                DumpObject(sb, go, 0);
            }
            return sb.ToString();
        }

        /// <summary>The command loop of the start; ends at "quit" or at the end of input.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            Out = output;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                int hash = line.StartsWith("#") ? 0 : line.IndexOf(" #");
                if (hash >= 0)
                    line = line.Substring(0, hash);
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                try
                {
                    if (!Command(line))
                        return;
                }
                catch (HostError e)
                {
                    output.WriteLine("error: " + e.Message);
                }
                catch (Exception e)
                {
                    Report(e);
                }
                if (StandIn.QuitRequested)
                    break; // Application.Quit from the game
            }
            Quit();
        }

        bool Command(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0].ToLowerInvariant())
            {
                case "frames": Args(words, 1); Frames(Int(words[1])); break;
                case "wait": Args(words, 1); Wait(Num(words[1])); break;
                case "tap": Args(words, 2); Tap(Num(words[1]), Num(words[2])); break;
                case "drag": Args(words, 4); Drag(Num(words[1]), Num(words[2]), Num(words[3]), Num(words[4])); break;
                case "press": Args(words, 2); Press(Num(words[1]), Num(words[2])); break;
                case "release": Args(words, 0); Release(); break;
                case "click": Need(rest); Click(rest); break;
                case "key": Args(words, 1); Key(words[1]); break;
                case "pause": Pause(); break;
                case "resume": Resume(); break;
                case "answer": Need(rest); Answer(rest); break;
                case "dump": Out.Write(Dump(rest.Length == 0 ? null : rest)); break;
                case "scene": Out.WriteLine(SceneName); break;
                case "quit": Quit(); return false;
                default: throw new HostError("unknown command " + words[0]);
            }
            return true;
        }

        static void Args(string[] words, int n)
        {
            if (words.Length != n + 1)
                throw new HostError(words[0] + " takes " + n + " argument" + (n == 1 ? "" : "s"));
        }

        static void Need(string rest)
        {
            if (rest.Length == 0)
                throw new HostError("missing argument");
        }

        static int Int(string s)
        {
            if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) || v < 0)
                throw new HostError("not a count: " + s);
            return v;
        }

        static float Num(string s)
        {
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                throw new HostError("not a number: " + s);
            return v;
        }

        /// <summary>
        /// Runs game code. The engine already catches, logs and keeps (StandIn.Exceptions) what a message, coroutine or
        /// UI event throws; what still escapes is logged the same way, kept in the same list, and the host carries on.
        /// </summary>
        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            StandIn.Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- the object tree ----

        static IEnumerable<GameObject> Children(GameObject go)
        {
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++)
                yield return t.GetChild(i).gameObject;
        }

        /// <summary>Active objects in tree order: roots in creation order, children in sibling order.</summary>
        static IEnumerable<GameObject> Active()
        {
            var stack = new Stack<GameObject>(StandIn.RootObjects().Where(r => r != null && r.activeSelf).Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                yield return go;
                foreach (var child in Children(go).Where(c => c != null && c.activeSelf).Reverse())
                    stack.Push(child);
            }
        }

        /// <summary>
        /// The active object named <paramref name="nameOrPath"/>, or whose path ends with it ("A/B/C"). Of several, the
        /// last in tree order wins: a popup opened later lies above the menu. For a click, objects that take pointer
        /// events (Selectable, EventTrigger) are preferred. A part ending in "#N" picks the Nth (1 = the first) in tree
        /// order of the objects that the path up to it matches; the parts after it lie under that one.
        /// </summary>
        static GameObject Find(string nameOrPath, bool clickable)
        {
            GameObject under = null;
            var parts = new List<string>();
            foreach (var part in nameOrPath.Split('/'))
            {
                int hash = part.LastIndexOf('#');
                if (hash < 0 || !int.TryParse(part.Substring(hash + 1), out int n))
                {
                    parts.Add(part);
                    continue;
                }
                parts.Add(part.Substring(0, hash));
                under = Active().Where(go => PathEndsWith(go, parts, under)).ElementAtOrDefault(n - 1);
                if (under == null)
                    return null;
                parts.Clear();
            }
            if (parts.Count == 0)
                return under;
            var matches = Active().Where(go => PathEndsWith(go, parts, under)).ToList();
            if (clickable)
            {
                var takers = matches.Where(go => go.GetComponent<Selectable>() != null || go.GetComponent<EventTrigger>() != null).ToList();
                if (takers.Count > 0)
                    matches = takers;
            }
            return matches.LastOrDefault();
        }

        /// <summary>Whether the object's path ends with the parts, and (if given) the first part's parent is <paramref name="under"/>.</summary>
        static bool PathEndsWith(GameObject go, List<string> parts, GameObject under)
        {
            Transform t = go.transform;
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != parts[i])
                    return false;
                t = t.parent;
            }
            return under == null || (t != null && t.gameObject == under);
        }

        static void DumpObject(StringBuilder sb, GameObject go, int depth)
        {
            string indent = new string(' ', depth * 2);
            sb.Append(indent).Append(go.name);
            var components = go.GetComponents<Component>()
                .Where(c => c != null && !(c is Transform))
                .Select(c => c.GetType().Name).ToList();
            if (components.Count > 0)
                sb.Append(" [").Append(string.Join(", ", components)).Append(']');
            if (ScreenPosition(go) is Vector3 p)
                sb.Append(" @").Append(Mathf.RoundToInt(p.x)).Append(',').Append(Mathf.RoundToInt(p.y));
            var text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
                sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            var button = go.GetComponent<Button>();
            if (button != null && button.image != null && button.image.sprite != null && button.image.sprite.name != go.name)
                sb.Append(" <").Append(button.image.sprite.name).Append('>');
            sb.Append('\n');
            foreach (var row in DescribeBoard(go))
                sb.Append(indent).Append("  | ").Append(row).Append('\n');
            foreach (var child in Children(go))
                if (child != null && child.activeSelf)
                    DumpObject(sb, child, depth + 1);
        }

        /// <summary>
        /// Where the object shows on the screen, in pixels. An overlay canvas covers the screen whatever its root's place
        /// in the world, so an object under one sits at the screen's centre plus its offset in the outermost canvas's
        /// local space (anchoredPosition is the local position in the stand-in). A camera
        /// canvas lies in front of its camera, so it and anything else go through Camera.main.
        /// </summary>
        static Vector3? ScreenPosition(GameObject go) => ScreenPoint(go, go.transform.position);

        /// <summary>A world point of the object's, in screen pixels, as ScreenPosition places the object.</summary>
        static Vector3? ScreenPoint(GameObject go, Vector3 world)
        {
            Canvas root = null;
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas c && c != null)
                    root = c;
            if (root != null && root.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                Vector3 local = root.transform.InverseTransformPoint(world);
                return new Vector3(Screen.width / 2f + local.x, Screen.height / 2f + local.y);
            }
            var cam = Camera.main;
            return cam != null ? cam.WorldToScreenPoint(world) : (Vector3?)null;
        }

        /// <summary>The active UI object with an event trigger whose rect holds the screen point; of several, the topmost (last in tree order).</summary>
        static GameObject TriggerAt(Vector2 p)
        {
            return Active().LastOrDefault(go => go.GetComponent<EventTrigger>() != null && go.transform is RectTransform rt
                && ScreenPoint(go, rt.TransformPoint(new Vector3(rt.rect.x, rt.rect.y))) is Vector3 a
                && ScreenPoint(go, rt.TransformPoint(new Vector3(rt.rect.x + rt.rect.width, rt.rect.y + rt.rect.height))) is Vector3 b
                && p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y));
        }

        /// <summary>
        /// Rows of a board's cells, top row first: '#' a filled tile, '.' an empty cell. The hex board's array holds
        /// cells outside the hexagon as null; each row is indented by their count, which draws the hexagon's outline.
        /// </summary>
        static IEnumerable<string> DescribeBoard(GameObject go)
        {
            var board = go.GetComponent<Board>();
            if (board != null && board.matrix != null && board.matrixFill != null)
            {
                // matrix[i, j]: column i from the left, row j from the top.
                for (int j = 0; j < board.matrix.GetLength(1); j++)
                {
                    var row = new StringBuilder();
                    for (int i = 0; i < board.matrix.GetLength(0); i++)
                        row.Append(board.matrixFill[i, j] != null ? '#' : '.');
                    yield return row.ToString();
                }
            }
            var hex = go.GetComponent<BoardHex>();
            if (hex != null && hex.hexMatrix != null && hex.hexMatrixFill != null)
            {
                // hexMatrix[q, r]: r grows upwards on the screen, so the last r is the top row.
                for (int j = hex.hexMatrix.GetLength(1) - 1; j >= 0; j--)
                {
                    var row = new StringBuilder();
                    int outside = 0;
                    for (int i = 0; i < hex.hexMatrix.GetLength(0); i++)
                    {
                        if (hex.hexMatrix[i, j] == null)
                            outside++;
                        else
                            row.Append(hex.hexMatrixFill[i, j] != null ? "# " : ". ");
                    }
                    yield return new string(' ', outside) + row.ToString().TrimEnd();
                }
            }
        }

        /// <summary>A mistake in a command (not in the game): printed as "error: ...".</summary>
        class HostError : Exception
        {
            public HostError(string message) : base(message) { }
        }
    }
}
