using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Telretor;
using Telretor.Application;
using UnityEngine;
using StoreElement = Telretor.Application.UI.Store.Element;

namespace Example
{
    /// <summary>
    /// The start: builds the scene, as the engine would load it, and runs it at 60 frames a second
    /// while it takes the player's input as typed lines. The first argument, if any, is the folder
    /// where the game keeps its data.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                UnityEngine.Application.persistentDataPath = args[0];
            }

            Player player = new Player(Scene.Build());

            string line;
            while ((line = Console.ReadLine()) != null && player.Run(line))
            {
            }

            UnityEngine.Application.Quit();
        }
    }

    /// <summary>
    /// The player's commands: wait S, tap NAME [N], press X, drag X, release, look, quit.
    /// </summary>
    public class Player
    {
        public const float Frame = 1f / 60f;

        private readonly Controller controller;

        public Player(Controller controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Runs one command; false once the player quits.
        /// </summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;

            switch (words[0])
            {
                case "wait":
                    Host.Frames((int)System.Math.Round(Number(words[1]) / Frame), Frame);
                    break;
                case "tap":
                    Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                    break;
                case "press":
                    Pointer(words[1], true, "OnPointerDown");
                    break;
                case "drag":
                    Pointer(words[1], true, "OnPointerMove");
                    break;
                case "release":
                    Pointer(null, false, "OnPointerUp");
                    break;
                case "look":
                    Console.Write(Look());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Clicks the N-th active object of that name.
        /// </summary>
        public void Tap(string name, int n = 1)
        {
            GameObject target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.name == name).Skip(n - 1).FirstOrDefault();

            if (target == null)
            {
                Console.WriteLine("no active object " + name);
                return;
            }

            Host.Click(target);
        }

        /// <summary>
        /// The pointer on the play field, at screen x (pixels), halfway down the screen.
        /// </summary>
        private void Pointer(string x, bool down, string message)
        {
            if (x != null)
            {
                Input.mousePosition = new Vector3(Number(x), UnityEngine.Screen.height / 2f, 0);
            }

            Input.SetMouseButton(0, down);
            GameObject.Find("panel").SendMessage(message);
        }

        /// <summary>
        /// What the screen shows: the state, the screens shown with their texts, the counter and
        /// the board.
        /// </summary>
        public string Look()
        {
            List<string> lines = new List<string> { "state " + controller.state };

            foreach (FieldInfo field in typeof(Controller.Screens).GetFields())
            {
                Telretor.Screens.Screen screen = (Telretor.Screens.Screen)field.GetValue(controller.screens);
                if (!screen.states.create) continue;

                lines.Add("screen " + screen.name + ", buttons: " + string.Join(" ", screen.GetComponentsInChildren<Telretor.Entities.Button>().Select(button => button.name).Distinct()));
                foreach (UnityEngine.UI.Text text in screen.GetComponentsInChildren<UnityEngine.UI.Text>())
                {
                    if (text.text != "") lines.Add("  " + text.name + ": " + text.text);
                }
            }

            foreach (StoreElement tile in UnityEngine.Object.FindObjectsOfType<StoreElement>())
            {
                lines.Add("  " + tile.name + " " + tile.reference.Index + " " + tile.reference.state + (tile.reference.state == Telretor.Application.UI.Store.Reference.State.LOCKED ? " price " + tile.reference.price : ""));
            }

            Counter.Values values = controller.counter.values;
            lines.Add("counter score " + values.score.current + " best " + values.score.best + " coins " + values.currency + " balls " + values.balls);

            foreach (Pool pool in controller.elements.GetShapes().Append(controller.elements.ball))
            {
                foreach (Node element in pool.GetElements())
                {
                    if (!element.states.create) continue;

                    Vector3 position = element.transform.position;
                    string value = element is Telretor.Application.Entities.Circle || element is Telretor.Application.Entities.Square || element is Telretor.Application.Entities.Triangle
                        ? " " + ((Telretor.Application.Entities.Shape)element).value : "";
                    lines.Add("board " + element.GetType().Name.ToLowerInvariant() + value + " at " + (int)position.x + "," + (int)position.y);
                }
            }

            return string.Join("\n", lines) + "\n";
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
