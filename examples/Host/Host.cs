/*
 * Drives the game from a script of commands, one per line on standard input. Main reads the data
 * folder, development flag and device name from its arguments, sends every log message to standard
 * output, calls Start, then echoes each command with "> " and hands it to Run. Run splits off the
 * verb and maps it to one of three things: a Play call, an object found through Need, or a
 * printout built by Show and Describe. A failing command prints "! " with the exception's type and
 * message, and the loop goes on. The end of input or the application quitting stops it, and Main
 * always returns 0.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// The start: does the Unity player's part and no more. It registers the placeholder scenes,
    /// loads the menu scene, runs frames and feeds the player's input from standard input, one
    /// command a line, printing the log and what a command asks to see. It ends with its input.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Run prints this for any first word it doesn't know, so a line such as "help" lists the
        /// commands. Verbs are matched case-sensitively.
        /// </summary>
        const string Help = @"Commands (one a line; # starts a comment):
  press <action> | hold <action> | release <action> | key <Key>   input actions and keys
  click <path>          click a UI element or object through the event system
  mouse <dx> <dy>       move the mouse by that many pixels (turns a locked view, moves a free cursor)
  look <path>           look at an object (mouse moves turn the view, or move a free cursor onto it)
  interact <path>       look at an object and press interact
  slide <value> <path>  drag a slider to a value
  choose <index> <path> open a dropdown and pick its entry (0 = the first)
  type <text> | submit <text>   type into the focused input field (submit also presses Enter)
  gamepad               connect a gamepad
  stick <x> <y> <seconds>   deflect the gamepad stick bound to look (-1 to 1) for a time
  pad <control>         press a gamepad control for a frame (buttonSouth, start, ...)
  enter <path> | leave <path>   look at a trigger zone and walk into it, or back out of it
  wait <seconds> | frames <n>   let time pass
  show <path>           print an object's state and its children's
  scene                 print the loaded scenes
  quit                  ask the application to quit
Paths are absolute (/A/B/C); a segment name#n takes the n-th child of that name (1 = the first).";

        public static int Main(string[] args)
        {
            // Without arguments the data folder is "data" under the working directory. Any first
            // argument becomes the folder, even --development, because the flags are only read
            // from the second argument on.
            Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "data");
            // --development runs as a development build; the other argument names the graphics device.
            Debug.isDebugBuild = args.Skip(1).Contains("--development");
            // Of the later arguments, the first one that isn't --development becomes the device
            // name. For "out --development gpu0" the build is a development one and the device is
            // gpu0. Any further arguments are ignored.
            if (args.Skip(1).FirstOrDefault(a => a != "--development") is string device) SystemInfo.graphicsDeviceName = device;
            // Plain log messages print as they are. Every other type is tagged, as in "[Error] msg
            // (at ...)", with the first game frame that Where finds in the stack.
            Application.logMessageReceived += (message, stack, type) =>
                Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}{Where(stack)}");
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                // An exception from parsing or from Play ends only this command. It is printed and
                // the next line is read.
                try { Run(line); }
                catch (Exception e) { Console.WriteLine($"! {e.GetType().Name}: {e.Message}"); }
                // Checked after every command, so quitting from any command ends the loop and
                // leaves the rest of the input unread.
                if (Application.HasQuit)
                {
                    Console.WriteLine("quit");
                    break;
                }
            }
            return 0;
        }

        /// <summary>
        /// What the player does at launch: the scenes are registered, the menu scene loads and its
        /// first frames run.
        /// </summary>
        public static void Start()
        {
            Stage.Register();
            SceneManager.LoadScene(QHelpers.SceneName(Scenes.Menu));
            Play.Frames(2);
        }

        static void Run(string line)
        {
            // There are at most two parts: the verb and everything after the first space. "slide
            // 0.5 /UI/Volume" gives "slide" and "0.5 /UI/Volume", and a line with no space gets an
            // empty argument.
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "press": Play.Press(arg); break;
                case "hold": Play.Hold(arg); break;
                case "release": Play.Release(arg); break;
                // Key names are parsed ignoring case, so "key space" works. An unknown name
                // throws, and Main prints the error.
                case "key": Play.Key((Key)Enum.Parse(typeof(Key), arg, true)); break;
                case "click": Play.Click(Need(arg)); break;
                case "mouse": Play.MoveMouse(new Vector2(Number(arg, 0), Number(arg, 1))); break;
                case "look": Play.Look(Need(arg)); break;
                case "interact": Play.Interact(Need(arg)); break;
                // The value is the first number and the path is everything after it, so "slide
                // 0.25 /A/B" slides /A/B to 0.25.
                case "slide": Play.Slide(Need(Rest(arg)), Number(arg, 0)); break;
                // The index is cast from a float, so "choose 2.9 /A" picks index 2.
                case "choose": Play.Choose(Need(Rest(arg)), (int)Number(arg, 0)); break;
                case "gamepad": Play.PlugGamepad(); break;
                case "stick": Play.Stick(new Vector2(Number(arg, 0), Number(arg, 1)), Number(arg, 2)); break;
                case "pad": Play.Pad(arg); break;
                case "type": Play.Type(arg); break;
                case "submit": Play.Type(arg, true); break;
                case "enter": Play.Walk(Need(arg), true); break;
                case "leave": Play.Walk(Need(arg), false); break;
                case "wait": Play.Wait(Number(arg, 0)); break;
                case "frames": Play.Frames(int.Parse(arg)); break;
                case "show": Show(Need(arg), 0); break;
                case "scene":
                    for (int i = 0; i < SceneManager.sceneCount; i++)
                        Console.WriteLine(SceneManager.GetSceneAt(i).name + (SceneManager.GetSceneAt(i) == SceneManager.GetActiveScene() ? " (active)" : ""));
                    break;
                case "quit": Application.Quit(); Play.Frames(); break;
                default: Console.WriteLine(Help); break;
            }
        }

        // The first frame of the game's own code in a stack trace.
        static string Where(string stack) =>
            stack.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("at ") && !l.Contains(" UnityEngine.") && !l.Contains(" System.")) is string at ? " (" + at + ")" : "";

        // The path after a command's first argument.
        static string Rest(string arg) => arg.Split(new[] { ' ' }, 2).Last();

        /// <summary>
        /// Empty entries are dropped, so doubled spaces don't shift the index. The invariant
        /// culture always reads "0.5" as a half. A missing i-th number throws
        /// IndexOutOfRangeException.
        /// </summary>
        static float Number(string arg, int i) => float.Parse(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)[i], CultureInfo.InvariantCulture);

        /// <summary>
        /// Every command that takes a path goes through here, so a missing object ends the command
        /// with a message naming the path.
        /// </summary>
        static GameObject Need(string path) => Play.Find(path) ?? throw new ArgumentException("no object at " + path);

        /// <summary>
        /// Each level is indented two more spaces. The depth &lt; 1 test stops after the direct
        /// children, so show never prints grandchildren.
        /// </summary>
        static void Show(GameObject go, int depth)
        {
            string pad = new string(' ', depth * 2);
            string state = go.activeInHierarchy ? "" : go.activeSelf ? " (hidden by a parent)" : " (inactive)";
            Console.WriteLine($"{pad}{go.name}{state}{Describe(go)}");
            if (depth < 1)
                foreach (Transform child in go.transform) Show(child.gameObject, depth + 1);
        }

        static string Describe(GameObject go)
        {
            string s = "";
            var button = go.GetComponent<UnityEngine.UI.Button>();
            // When the button object has no Text of its own, its label comes from the first Text
            // below it, inactive ones included. A TextMeshPro text is added separately, so one
            // object can show two text= entries.
            var text = go.GetComponent<UnityEngine.UI.Text>() ?? (button != null ? go.GetComponentInChildren<UnityEngine.UI.Text>(true) : null);
            if (text != null) s += $" text=\"{text.text}\"";
            var tmp = go.GetComponent<TMPro.TMP_Text>();
            if (tmp != null) s += $" text=\"{tmp.text}\"";
            if (button != null) s += button.interactable ? " [button]" : " [button, not interactable]";
            var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
            if (toggle != null) s += $" on={toggle.isOn}";
            var slider = go.GetComponent<UnityEngine.UI.Slider>();
            if (slider != null) s += $" value={slider.value}";
            var dropdown = go.GetComponent<UnityEngine.UI.Dropdown>();
            if (dropdown != null) s += $" value={dropdown.value}";
            return s;
        }
    }
}
