/*
 * Runs the game as a console program. Start registers the scenes and loads the first one. Main
 * then reads one command per line, and Execute turns each into simulated key, mouse or UI input
 * followed by one or more Host frames so the scripts see it. Input controls keep their state
 * between frames, so a press takes two frames: one down, one up. The show and inspect commands
 * walk the hierarchy of every loaded scene. show prints the visible tree with its UI state, and
 * inspect prints one object's components with their fields read by reflection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Quarara.JejuSport;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The start: plays the engine's part. It registers the scenes and prefabs, loads the first
    /// scene, runs frames and reads typed commands, one a line.
    /// </summary>
    public static class Game
    {
        public static void Main(string[] args)
        {
            Start(args);
            string line;
            // The loop stops when a script asks Host to quit or when input runs out, because
            // ReadLine gives null at the end of a piped file.
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Blank lines and lines starting with # are skipped, so command files can hold
                // their own comments.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                // With piped input each command is echoed, so the output reads as a transcript;
                // typed commands are already on screen.
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                Execute(line);
            }
        }

        /// <summary>No arguments: the JejuSport title; "LanlenixDay"; or "Loading NEXT_SCENE".</summary>
        public static void Start(params string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Scenes.Register();
            string first = args.Length > 0 ? args[0] : Scenes.Title;
            if (first == "Loading")
            {
                // The loading scene comes over the title, as a game loads it additively.
                LoadingScene.NextSceneName = args.Length > 1 ? args[1] : "CharacterScene";
                // Loading the title alone replaces whatever was loaded, and the loading scene then
                // joins it. With the args "Loading Stadium", both scenes end up loaded and
                // NextSceneName is Stadium.
                SceneManager.LoadScene(Scenes.Title);
                SceneManager.LoadScene(first, LoadSceneMode.Additive);
            }
            else
            {
                SceneManager.LoadScene(first);
            }
            // One frame runs so the first scene's scripts have started before the first command is
            // read.
            Host.Frame();
        }

        public static void Execute(string line)
        {
            // Only the first space splits the line, so "type hello world" gives the command type
            // and the whole argument "hello world" for names and text.
            var parts = line.Trim().Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            var numbers = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Numbers are parsed with the invariant culture, so "wait 0.5" means half a second
            // whatever the machine's locale.
            float Number(int i) => float.Parse(numbers[i], CultureInfo.InvariantCulture);
            switch (parts[0])
            {
                case "wait":
                    Host.Run(Number(0));
                    break;
                case "press":
                    // Keyboard.Key creates a control on first use, so an unknown key name is
                    // accepted but is simply never read by the game.
                    Press(Keyboard.current.Key(arg));
                    break;
                case "down":
                case "up":
                    // Unlike press, a key set down stays down through every later frame until an
                    // up command, so it can be held across several waits.
                    Keyboard.current.Key(arg).SetPressed(parts[0] == "down");
                    Host.Frame();
                    break;
                case "click":
                    // Only objects active in the hierarchy that carry a Selectable count. With
                    // duplicate names, the first in hierarchy order is used.
                    var button = FindAll().FirstOrDefault(o => o.name == arg && o.activeInHierarchy && o.GetComponent<Selectable>() != null);
                    // A false result from Host.Click is reported the same way as a missing button.
                    if (button == null || !Host.Click(button))
                        Console.WriteLine($"click: no active, interactable button '{arg}'");
                    Host.Frame();
                    break;
                case "type":
                    var field = EventSystem.current?.currentSelectedGameObject?.GetComponent<TMP_InputField>();
                    if (field == null)
                        Console.WriteLine("type: no input field is selected");
                    else
                        foreach (var ch in arg)
                            field.text += ch;
                    Host.Frame();
                    break;
                case "mouse":
                    // The position persists until the next mouse command, because Mouse.EndFrame
                    // clears only delta and the buttons' previous state.
                    Mouse.current.position.Set(new Vector2(Number(0), Number(1)));
                    Host.Frame();
                    break;
                case "lmb":
                    // A click that hits no UI object clears the UI selection, then reaches the game.
                    EventSystem.current?.SetSelectedGameObject(null);
                    Press(Mouse.current.leftButton);
                    break;
                case "rmb":
                    Press(Mouse.current.rightButton);
                    break;
                case "look":
                    // Unlike position, delta is cleared by Mouse.EndFrame, so "look 10 0" moves
                    // the view by one frame's worth rather than every frame.
                    Mouse.current.delta.Set(new Vector2(Number(0), Number(1)));
                    Host.Frame();
                    break;
                case "focus":
                    Host.SetFocus(arg == "on");
                    Host.Frame();
                    break;
                case "show":
                    Console.Write(Show());
                    Host.Frame();
                    break;
                case "inspect":
                    Console.Write(Inspect(arg));
                    Host.Frame();
                    break;
                default:
                    Console.WriteLine($"unknown command '{parts[0]}': wait S, press KEY, down KEY, up KEY, click NAME, type TEXT, mouse X Y, lmb, rmb, look DX DY, focus on|off, show, inspect NAME");
                    break;
            }
        }

        /// <summary>
        /// With the host ending each frame through EndFrame, wasPressedThisFrame is true only in
        /// the first frame and wasReleasedThisFrame only in the second.
        /// </summary>
        static void Press(UnityEngine.InputSystem.Controls.ButtonControl control)
        {
            control.SetPressed(true);
            Host.Frame();
            control.SetPressed(false);
            Host.Frame();
        }

        /// <summary>
        /// Roots come from every loaded scene in Host.LoadedScenes order, inactive ones included.
        /// </summary>
        static GameObject[] Roots() => Host.LoadedScenes.SelectMany(s => s.GetRootGameObjects()).ToArray();

        /// <summary>
        /// The walk is depth-first, parent before children. A root with children A (holding A1) and
        /// B gives root, A, A1, B.
        /// </summary>
        static System.Collections.Generic.IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Tree(go.transform.GetChild(i).gameObject)));

        /// <summary>Every object of the loaded scenes, in hierarchy order.</summary>
        public static GameObject[] FindAll() => Roots().SelectMany(Tree).ToArray();

        /// <summary>The active object with that name, else an inactive one.</summary>
        public static GameObject Find(string name) =>
            FindAll().Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();

        /// <summary>
        /// The first line gives the cursor lock state and the selected UI object. Each loaded scene
        /// then follows under its name in brackets, with children indented two spaces per level.
        /// </summary>
        public static string Show()
        {
            var selected = EventSystem.current?.currentSelectedGameObject;
            var text = new StringBuilder($"cursor {Cursor.lockState}, selected {(selected != null ? selected.name : "none")}\n");
            foreach (var scene in Host.LoadedScenes)
            {
                text.AppendLine($"[{scene.name}]");
                foreach (var root in scene.GetRootGameObjects())
                    ShowTree(root, 1, text);
            }
            return text.ToString();
        }

        static void ShowTree(GameObject go, int depth, StringBuilder text)
        {
            // Stopping at an object whose own flag is off also hides its children, so only objects
            // active in the hierarchy are printed.
            if (!go.activeSelf)
                return;
            var line = new StringBuilder(new string(' ', depth * 2) + go.name);
            // Input fields are tested first, so an object that also has a Selectable prints as an
            // input rather than a button.
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input)
                line.Append($" [input \"{input.text}\"{(EventSystem.current?.currentSelectedGameObject == go ? ", selected" : "")}]");
            else if (go.GetComponent<Selectable>() is Selectable button)
                line.Append(button.interactable ? " [button]" : " [button, disabled]");
            if (go.GetComponent<TMP_Text>() is TMP_Text label)
                line.Append($" \"{label.text?.Replace("\n", "\\n")}\"");
            if (go.GetComponent<CanvasGroup>() is CanvasGroup group)
                line.Append($" alpha={group.alpha:F2}");
            text.AppendLine(line.ToString());
            for (int i = 0; i < go.transform.childCount; i++)
                ShowTree(go.transform.GetChild(i).gameObject, depth + 1, text);
        }

        /// <summary>
        /// Find is used, so an active object wins over an inactive one of the same name. The output
        /// is a header with state, tag, layer, scene and world pose, then every component except
        /// Transform, each with its fields.
        /// </summary>
        public static string Inspect(string name)
        {
            var go = Find(name);
            if (go == null)
                return $"inspect: no object '{name}'\n";
            var text = new StringBuilder($"{go.name} ({(go.activeInHierarchy ? "active" : "inactive")}, tag {go.tag}, layer {go.layer}, scene {go.scene.name}) at {go.transform.position}, rotation {go.transform.eulerAngles}\n");
            foreach (var component in go.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                text.AppendLine($"  {component.GetType().Name}{(component is Behaviour b && !b.enabled ? " (disabled)" : "")}");
                // Fields are collected from the component's own class up through its base classes,
                // stopping at Component. DeclaredOnly makes each field appear once, under the
                // class that declares it.
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        text.AppendLine($"    {field.Name.Replace("k__BackingField", "").Trim('<', '>')} = {Format(field.GetValue(component))}");
            }
            return text.ToString();
        }

        /// <summary>
        /// UnityEngine.Object is tested with its bool conversion, so a destroyed object prints as
        /// null. Strings come before IEnumerable because a string is enumerable too. Lists format
        /// their items recursively, and delegates list the names of the methods they call.
        /// </summary>
        static string Format(object value) => value switch
        {
            null => "null",
            UnityEngine.Object o => o ? $"{o.name} ({o.GetType().Name})" : "null",
            string s => $"\"{s.Replace("\n", "\\n")}\"",
            float f => f.ToString("0.###", CultureInfo.InvariantCulture),
            Delegate d => string.Join(", ", d.GetInvocationList().Select(x => x.Method.Name)),
            IEnumerable list => "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]",
            _ => value.ToString(),
        };
    }
}
