// The example host: plays the part of the Unity player. It registers the game's two scenes, loads one, and runs
// the engine loop between the commands it reads from standard input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments are read in order: "--seed N" sets the seed and consumes N, and any other word
        /// becomes the scene name, so the last one wins; "--seed 7 Menu" gives seed 7 and scene
        /// "Menu", while a trailing "--seed" alone is taken as the scene name.
        /// </summary>
        public static int Main(string[] args)
        {
            string scene = Scenes.MenuName;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seed" && i + 1 < args.Length) Scenes.Seed = int.Parse(args[++i]);
                else scene = args[i];
            }
            Scenes.Start(scene);
            string line;
            // Input runs until end of stream or until the engine quits. An unknown command is
            // echoed untrimmed and does not stop the loop.
            while (!Engine.quit && (line = Console.ReadLine()) != null)
                if (!Run(line.Trim())) Console.WriteLine("Unknown command: " + line);
            return 0;
        }

        /// <summary>Runs one typed command; false when it is not one.</summary>
        public static bool Run(string line)
        {
            // Empty entries are dropped, so repeated spaces between words are harmless.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with "#" count as handled, so scripts can hold notes.
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            switch (w[0])
            {
                case "frames": Frames(int.Parse(w[1])); return true;
                // The key is held for exactly one frame: down, one frame, then up.
                case "press": Input.QueueKey(Key(w[1]), true); Frames(1); Input.QueueKey(Key(w[1]), false); return true;
                case "down": Input.QueueKey(Key(w[1]), true); return true;
                case "up": Input.QueueKey(Key(w[1]), false); return true;
                // All words between the command and the last are joined as the axis name; "axis
                // Mouse X 0.5" sets axis "Mouse X" to 0.5.
                case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), Number(w[w.Length - 1])); return true;
                // The mouse moves to x and y first, so the left button press lands there and is
                // held for one frame.
                case "click":
                    Input.MoveMouse(new Vector3(Number(w[1]), Number(w[2]), 0));
                    Input.QueueKey(KeyCode.Mouse0, true); Frames(1); Input.QueueKey(KeyCode.Mouse0, false);
                    return true;
                case "dump": Dump(w.Length > 1 ? string.Join(" ", w.Skip(1)) : null); return true;
                case "gui": foreach (var widget in GUI.drawn) Console.WriteLine(widget); return true;
                default: return false;
            }
        }

        /// <summary>
        /// Quitting is checked before each frame, so a run of frames stops as soon as the engine
        /// quits.
        /// </summary>
        static void Frames(int n) { for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame(); }
        /// <summary>
        /// Key names are matched ignoring case; an unknown name throws.
        /// </summary>
        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
        /// <summary>
        /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Dump(string name)
        {
            // Without a name, every active root is dumped; with one, only the first match is,
            // preferring an object active in the hierarchy, since false sorts before true.
            var tops = name == null ? Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeSelf)
                : Engine.SceneObjects().Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).Take(1);
            if (name != null && !tops.Any()) Console.WriteLine("No object named " + name);
            foreach (GameObject top in tops.ToList()) Dump(top.transform, 0);
        }

        static void Dump(Transform t, int depth)
        {
            // Every component but the Transform is listed, marked "(off)" when it is a disabled
            // Behaviour or Renderer.
            var parts = t.GetComponents<Component>().Where(c => !(c is Transform))
                .Select(c => c.GetType().Name + Detail(c) + ((c as Behaviour)?.enabled == false || (c as Renderer)?.enabled == false ? " (off)" : ""));
            // Children are indented two spaces per level, and "(inactive)" follows the object's
            // own active flag.
            Console.WriteLine(new string(' ', depth * 2) + t.name + " " + t.position + " [" + string.Join(", ", parts) + "]"
                + (t.gameObject.activeSelf ? "" : " (inactive)"));
            foreach (Transform child in t) Dump(child, depth + 1);
        }

        // What a player sees or hears of a component: a text's words, a sound's volume and whether it plays.
        static string Detail(Component c)
        {
            if (c is UnityEngine.UI.Text text) return " \"" + text.text + "\"";
            // A source at volume 0.5 that is playing prints " (volume 0.5, playing)".
            if (c is AudioSource audio) return " (volume " + audio.volume.ToString(CultureInfo.InvariantCulture) + (audio.isPlaying ? ", playing)" : ", not playing)");
            return "";
        }
    }
}
