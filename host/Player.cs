// Plays the part of the Unity player: boots the first scene, runs the frame loop and takes the commands of DESIGN.md.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        public static bool Ended { get; private set; }

        // Starts a fresh player: the scene named (Title by default) gets the objects Title keeps across scenes first.
        public static void Boot(string scene = "Title", string os = "Windows", string dataPath = null)
        {
            // Engine state and the asset cache are reset first, so a second Boot does not inherit
            // objects or data from the previous run.
            Engine.Reset();
            Assets.Clear();
            Ended = false;
            SystemInfo.operatingSystem = os switch
            {
                "Windows" => "Windows 11  (10.0.22631) 64bit",
                "Mac" => "Mac OS X 14.0.0",
                _ => os,
            };
            // By default, saves go to a ".save" folder beside the data folder.
            Application.persistentDataPath = dataPath ?? Path.Combine(Path.GetDirectoryName(Application.dataPath), ".save");
            Scenes.Register();
            // Title builds these objects itself. Any other start scene gets them built here first.
            if (scene != "Title")
            {
                Engine.BeginBuild(); // Awake after the fields are set, as in the Title scene that makes these
                Scenes.BuildPersistent();
                Engine.EndBuild();
            }
            SceneManager.LoadNow(scene);
            Console.WriteLine($"[scene] {scene}");
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Ended; i++)
            {
                // Scene changes are found by comparing names before and after each step, so
                // reloading the same scene prints nothing.
                string before = SceneManager.GetActiveScene().name;
                Engine.Step(FrameTime);
                string after = SceneManager.GetActiveScene().name;
                if (after != before) Console.WriteLine($"[scene] {after}");
                // A quit request ends the loop after the frame that made it.
                if (Application.quitRequested) Quit();
            }
        }

        /// <summary>
        /// Rounds up, so any leftover fraction costs a whole frame. Example: 0.5 s gives 30 frames,
        /// 0.51 s gives 31.
        /// </summary>
        public static void Wait(float seconds) => Frames(Mathf.CeilToInt(seconds / FrameTime));

        // One command line; prints what the command itself shows.
        public static void Do(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string arg(int i) => parts.Length > i ? parts[i] : throw new ArgumentException($"{parts[0]}: missing argument");
            // InvariantCulture makes "0.5" parse the same whatever the machine's locale.
            float num(int i) => float.Parse(arg(i), CultureInfo.InvariantCulture);
            switch (parts[0])
            {
                // Input commands run one frame afterwards, so scripts read the input in their next
                // Update.
                case "scene": SceneManager.LoadScene(arg(1)); Frames(1); break;
                case "frames": Frames((int)num(1)); break;
                case "wait": Wait(num(1)); break;
                case "key": Input.PressKey(ParseKey(arg(1))); Frames(1); break;
                case "type":
                    // Text is taken from the raw line rather than the split parts, so spaces
                    // inside it are typed too. Each character gets its own frame.
                    foreach (char c in line.Trim().Substring(4).TrimStart()) { Input.PressKey(KeyOf(c)); Frames(1); }
                    break;
                case "hold": Input.Hold(ParseKey(arg(1))); Frames(1); break;
                case "release": Input.Release(ParseKey(arg(1))); Frames(1); break;
                case "axis": Input.SetAxis(arg(1), num(2)); Frames(1); break;
                case "click": Events.Click(Find(arg(1))); Frames(1); break;
                case "hover": Events.Enter(Find(arg(1))); Frames(1); break;
                case "leave": Events.Exit(Find(arg(1))); Frames(1); break;
                case "drag": Events.Drag(Find(arg(1)), new Vector2(num(2), num(3))); Frames(1); break;
                case "mouse": Input.mousePosition = new Vector3(num(1), num(2), 0f); Frames(1); break;
                case "down": Input.MouseDown(parts.Length > 1 ? (int)num(1) : 0); Frames(1); break;
                case "up": Input.MouseUp(parts.Length > 1 ? (int)num(1) : 0); Frames(1); break;
                case "scroll": Input.Scroll(num(1)); Frames(1); break;
                case "show": Console.Write(Show()); break;
                case "quit": Quit(); break;
                default: throw new ArgumentException($"unknown command '{parts[0]}'");
            }
        }

        private static EventSystem Events => EventSystem.current ?? throw new InvalidOperationException("no EventSystem in this scene");

        public static void Quit()
        {
            // Includes inactive objects. Prefs are saved after every handler has run.
            foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true)) Engine.SendMessage(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            Ended = true;
            Console.WriteLine("[quit]");
        }

        // The active scene: each active text with its path, and the active panels.
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"scene: {SceneManager.GetActiveScene().name}");
            // Only enabled, non-empty, on-screen texts are listed. Newlines are escaped to keep
            // one text per line.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                if (t.enabled && !string.IsNullOrEmpty(t.text) && OnScreen(t.gameObject)) sb.AppendLine($"  {Engine.PathOf(t.gameObject)}: {t.text.Replace("\n", "\\n")}");
            // Panels are the direct children of active root canvases.
            var panels = Engine.RootObjects().Where(r => r.activeInHierarchy && r.GetComponent<Canvas>() != null)
                .SelectMany(r => r.transform.Cast<Transform>()).Where(t => t.gameObject.activeInHierarchy && OnScreen(t.gameObject)).Select(t => Engine.PathOf(t.gameObject));
            sb.AppendLine("panels: " + string.Join(", ", panels));
            return sb.ToString();
        }

        // False for a UI object slid wholly outside its root canvas (a hidden slide-in panel).
        private static bool OnScreen(GameObject go)
        {
            // Objects outside a root canvas are always treated as on screen.
            if (!(go.transform is RectTransform rt) || !(go.transform.root is RectTransform root) || root.GetComponent<Canvas>() == null) return true;
            var a = new Vector3[4];
            var b = new Vector3[4];
            rt.GetWorldCorners(a);
            root.GetWorldCorners(b);
            // Corner 0 is bottom-left and corner 2 is top-right. The inequalities are strict, so a
            // panel touching the canvas edge counts as off screen.
            return a[2].x > b[0].x && a[0].x < b[2].x && a[2].y > b[0].y && a[0].y < b[2].y;
        }

        // A path from the root ("Canvas/Panel/Button") or the unique name of an active object; "path#n" picks the n-th of several.
        public static GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#');
            // hash > 0 means a leading "#" is treated as part of a name, not as a number.
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int nth))
            {
                // "path#n": the n-th (from 1) of several active objects at that path, in sibling order.
                var same = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => Engine.PathOf(t.gameObject).EndsWith(path.Substring(0, hash)))
                    .OrderBy(t => t.GetSiblingIndex()).ToList();
                return nth >= 1 && nth <= same.Count ? same[nth - 1].gameObject : throw new ArgumentException($"no active object '{path}'");
            }
            var all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
            var byPath = all.Where(g => Engine.PathOf(g) == path || Engine.PathOf(g).EndsWith("/" + path)).ToList();
            if (byPath.Count == 1) return byPath[0];
            // When several objects match, an exact full path wins; otherwise the name is
            // ambiguous.
            if (byPath.Count > 1) return byPath.FirstOrDefault(g => Engine.PathOf(g) == path) ?? throw new ArgumentException($"'{path}' names {byPath.Count} objects");
            throw new ArgumentException($"no active object '{path}'");
        }

        public static KeyCode ParseKey(string name)
            => Enum.TryParse<KeyCode>(name, true, out var k) ? k : name.Length == 1 ? KeyOf(name[0]) : throw new ArgumentException($"unknown key '{name}'");

        // The key that types a character on a Japanese keyboard, as KeyDetector reads them.
        public static KeyCode KeyOf(char c)
        {
            // Lower-casing means 'A' and 'a' press the same key.
            c = char.ToLowerInvariant(c);
            // Relies on A..Z and Alpha0..Alpha9 being consecutive KeyCode values.
            if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
            if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
            return c switch
            {
                '-' => KeyCode.Minus, '^' => KeyCode.Caret, '\\' => KeyCode.Backslash, '@' => KeyCode.At,
                '[' => KeyCode.LeftBracket, ';' => KeyCode.Semicolon, ':' => KeyCode.Colon, ']' => KeyCode.RightBracket,
                ',' => KeyCode.Comma, '.' => KeyCode.Period, '/' => KeyCode.Slash, '_' => KeyCode.Underscore,
                ' ' => KeyCode.Space,
                _ => throw new ArgumentException($"no key types '{c}'"),
            };
        }
    }
}
