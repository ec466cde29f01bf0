// The host: starts the scene and runs frames, one command a line from standard input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            // GAME_SCENE picks the scene: "test" gives the test scene, "effects" the UIEffect
            // demo, and any other value, unset included, gives the game's own scene.
            Func<GameObject> build = Environment.GetEnvironmentVariable("GAME_SCENE") switch { "test" => TestScene.Build, "effects" => TestScene.BuildEffectDemo, _ => Scene.Build };
            // PlayerLoop keeps the same builder that is used for the first build just below.
            PlayerLoop.SceneBuilder = () => build();
            build();
            // One frame runs before the first command is read.
            PlayerLoop.Step();
            string line;
            // Reading stops at the end of standard input or when Command returns null for "quit".
            while ((line = Console.ReadLine()) != null)
            {
                string reply = Command(line.Trim());
                if (reply == null)
                    break;
                // An empty reply prints nothing, so commands that succeed stay silent and only
                // "show" and error messages produce output.
                if (reply.Length > 0)
                    Console.WriteLine(reply);
            }
        }

        // Runs one command; returns what it prints, or null on quit.
        public static string Command(string line)
        {
            // For "tap" the line splits into at most 2 parts, so the object name may hold spaces
            // ("tap Menu/Play Now" gives "tap", "Menu/Play Now"). Other commands split into at
            // most 3 parts, so the text of "type" keeps its spaces ("type Name hello world" gives
            // "Name", "hello world").
            var parts = line.Split(' ', line.StartsWith("tap ") ? 2 : 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            switch (parts[0])
            {
                case "quit":
                    return null;
                case "wait":
                    // A bare "wait" runs one FrameTime. The number uses invariant culture, so
                    // "0.5" is read the same on any locale, and text that is not a number makes
                    // float.Parse throw.
                    PlayerLoop.Run(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : PlayerLoop.FrameTime);
                    return "";
                case "key":
                    // Key names ignore case: "key escape" gives KeyCode.Escape.
                    PlayerLoop.PressKey(Enum.Parse<KeyCode>(parts[1], true));
                    PlayerLoop.Step();
                    return "";
                case "show":
                    return Show();
            }
            // Every command below this point needs an object name.
            if (parts.Length < 2)
                return "? " + line;
            var target = Find(parts[1]);
            if (target == null)
                return "no active object " + parts[1];
            switch (parts[0])
            {
                case "tap":
                    // When the click finds nothing to hit, the message is returned before any
                    // frame is stepped.
                    if (!PointerInput.Click(target))
                        return "nothing to tap on " + parts[1];
                    break;
                case "drag":
                    // A drag moves only horizontally, by the number in the third part, and the
                    // vertical offset stays 0.
                    PointerInput.Drag(target, float.Parse(parts[2], CultureInfo.InvariantCulture), 0f);
                    break;
                case "type":
                    var field = target.GetComponent<InputField>();
                    if (field == null)
                        return "no input field " + parts[1];
                    // "type Name" with no text empties the field.
                    field.text = parts.Length > 2 ? parts[2] : "";
                    break;
                default:
                    return "? " + line;
            }
            // Each command that succeeds on a target steps one frame, so its effects are visible
            // to the next "show".
            PlayerLoop.Step();
            return "";
        }

        // The active object whose name or path ends with the given name (ties: the first found, depth-first in sibling order).
        public static GameObject Find(string name)
        {
            // Roots are searched in the scene's order, and the first one holding a match wins.
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                var found = Find(root.transform, "", name);
                if (found != null)
                    return found;
            }
            return null;
        }

        static GameObject Find(Transform t, string path, string name)
        {
            // An inactive object hides its whole subtree, even children whose own flag is on.
            if (!t.gameObject.activeInHierarchy)
                return null;
            path = path.Length == 0 ? t.name : path + "/" + t.name;
            // A name matches the full path or a suffix that starts at a "/". "Play" and
            // "Menu/Play" both match "Canvas/Menu/Play", while "Play" does not match
            // "Canvas/Replay".
            if (path == name || path.EndsWith("/" + name))
                return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
            {
                var found = Find(t.GetChild(i), path, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        // The screen: active objects with their texts, toggles, buttons, inputs and images.
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
                Show(root.transform, 0, sb);
            // TrimEnd drops the newline left after the last object.
            return sb.ToString().TrimEnd();
        }

        static void Show(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            // Each depth level indents by two spaces under its parent.
            var line = new StringBuilder(new string(' ', depth * 2) + t.name);
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null)
                line.Append(toggle.isOn ? " [x]" : " [ ]");
            var button = t.GetComponent<Button>();
            if (button != null)
                line.Append(button.interactable ? " (button)" : " (button, off)");
            var input = t.GetComponent<InputField>();
            if (input != null)
                line.Append(" <" + input.text + ">");
            var image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
                line.Append(" {" + image.sprite.name + (image.fillAmount < 1f ? " " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "") + "}");
            sb.AppendLine(line.ToString());
            for (int i = 0; i < t.childCount; i++)
                Show(t.GetChild(i), depth + 1, sb);
        }
    }
}
