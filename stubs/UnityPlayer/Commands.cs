// Stand-in for the Unity player (the host's part): the plain commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.UI.NGUI;

namespace UnityPlayer
{
    public class Commands
    {
        private readonly TextWriter _out;

        public Commands(TextWriter output)
        {
            _out = output;
        }

        /// <summary>
        /// Runs one command line; false when the player is to end.
        /// </summary>
        public bool Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return Error("wait takes a number of seconds");
                    }
                    Game.Run(seconds);
                    return true;
                case "click":
                    var target = Find(arg);
                    if (target != null)
                    {
                        target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    }
                    else if (Player.GuiButtons().Contains(arg))
                    {
                        Player.PressGuiButton(arg);
                    }
                    else
                    {
                        return Error("no active object or GUI button '" + arg + "'");
                    }
                    Game.Step();
                    return true;
                case "swipe":
                    Vector2 direction;
                    if (!Directions.TryGetValue(arg.ToLowerInvariant(), out direction))
                    {
                        return Error("swipe takes left, right, up or down");
                    }
                    Swipe(direction);
                    return true;
                case "tap":
                    Swipe(Vector2.zero);
                    return true;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                    {
                        return Error("key takes a key's KeyCode name: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))));
                    }
                    Player.SetKey(key, true);
                    Game.Step();
                    Player.SetKey(key, false);
                    Game.Step();
                    return true;
                case "screen":
                    PrintScreen();
                    return true;
                case "quit":
                    return false;
                default:
                    return Error("unknown command '" + parts[0] + "'");
            }
        }

        private static readonly Dictionary<string, Vector2> Directions = new Dictionary<string, Vector2>
        {
            { "left", Vector2.left }, { "right", Vector2.right }, { "up", Vector2.up }, { "down", Vector2.down }
        };

        private bool Error(string message)
        {
            Console.Error.WriteLine("player: " + message);
            return true;
        }

        /// <summary>
        /// A finger put down at the middle of the screen, moved a fifth of the screen's shorter side in the
        /// direction (none for a tap) and lifted, a frame for each step; on this host the mouse is the finger.
        /// </summary>
        private static void Swipe(Vector2 direction)
        {
            var middle = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            var end = middle + (Vector3)(direction * (Mathf.Min(Screen.width, Screen.height) / 5f));
            Player.SetMouse(middle, true);
            Game.Step();
            Player.SetMouse(end, true);
            Game.Step();
            Player.SetMouse(end, false);
            Game.Step();
            Game.Step();
        }

        /// <summary>
        /// The first active object with the name (a "(Clone)" suffix may be left out), or whose path ends with
        /// the given path.
        /// </summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            return Active().FirstOrDefault(go => Matches(go.transform, names, names.Length - 1));
        }

        private static bool Matches(Transform t, string[] names, int index)
        {
            if (index < 0)
            {
                return true;
            }
            if (t == null || !(t.name == names[index] || t.name == names[index] + "(Clone)"))
            {
                return false;
            }
            return Matches(t.parent, names, index - 1);
        }

        private static IEnumerable<GameObject> Active()
        {
            foreach (var root in Player.RootObjects())
            {
                foreach (var go in Below(root))
                {
                    yield return go;
                }
            }
        }

        private static IEnumerable<GameObject> Below(GameObject go)
        {
            if (!go.activeSelf)
            {
                yield break;
            }
            yield return go;
            for (var i = 0; i < go.transform.childCount; i++)
            {
                foreach (var child in Below(go.transform.GetChild(i).gameObject))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Each active view (its type and object name), then the texts of its active labels that show any,
        /// those of views inside it under that view; then the buttons of an open IMGUI dialog (those the last
        /// OnGUI pass drew).
        /// </summary>
        private void PrintScreen()
        {
            _out.WriteLine("--- screen ---");
            foreach (var view in Active().SelectMany(go => go.GetComponents<BaseUIView>()))
            {
                _out.WriteLine("[" + view.GetType().Name + "] " + view.name + " (" + view.CurrState + ")");
                foreach (var label in view.GetComponentsInChildren<UILabel>())
                {
                    if (!string.IsNullOrEmpty(label.text) && label.GetComponentInParent<BaseUIView>() == view)
                    {
                        _out.WriteLine("  " + label.name + ": " + label.text);
                    }
                }
            }
            var buttons = Player.GuiButtons();
            if (buttons.Length > 0)
            {
                _out.WriteLine("[GUI]");
                foreach (var text in buttons)
                {
                    _out.WriteLine("  button: " + text);
                }
            }
            _out.WriteLine("--------------");
            _out.Flush();
        }
    }
}
