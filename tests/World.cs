using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Example;
using Telretor;
using Telretor.Application;
using Telretor.Application.Entities;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh world for each test: the engine reset, its own data folder, a fixed seed, the
    /// scene of the start, and the player's commands. What the game prints is kept in printed.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected Controller controller;
        protected Player player;
        protected readonly StringWriter printed = new StringWriter();

        private readonly TextWriter console = Console.Out;

        protected World()
        {
            Console.SetOut(printed);
            Social.Reset();
            com.unity3d.player.z.pay = false;
            com.unity3d.player.z.fail = false;
            com.unity3d.player.z.banner = false;

            UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            UnityEngine.Random.InitState(7);

            Start();
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// Builds the scene on a reset engine; the data folder stays, as after quitting the game.
        /// </summary>
        protected void Start()
        {
            PlayerPrefs.Save();
            Host.Reset();
            DOTween.KillAll();
            DOTween.useSafeMode = false;

            controller = Scene.Build();
            player = new Player(controller);
        }

        /// <summary>
        /// Runs the player's commands, one a line.
        /// </summary>
        protected void Play(params string[] commands)
        {
            foreach (string command in commands)
            {
                player.Run(command);
            }
        }

        /// <summary>
        /// The promotion was seen today, so the start goes to the menu.
        /// </summary>
        protected void Seen()
        {
            PlayerPrefs.SetInt("promotion.time", Times.Now());
        }

        /// <summary>
        /// A round left unfinished with the board at 0, tutorials done, and these shapes, each
        /// "kind x y value" (kind: circle, square, triangle, ball, coin).
        /// </summary>
        protected void Saved(int balls, params string[] shapes)
        {
            Seen();
            PlayerPrefs.SetInt("counter.value.tutorial", 2);
            PlayerPrefs.SetInt("save.index", 4);
            PlayerPrefs.SetInt("save.reset", 1);
            PlayerPrefs.SetInt("save.balls", balls);

            foreach (string group in shapes.Select(s => s.Split(' ')[0]).Distinct())
            {
                int slot = 0;
                foreach (string[] shape in shapes.Select(s => s.Split(' ')).Where(s => s[0] == group))
                {
                    string key = "save." + group + "." + ++slot;
                    PlayerPrefs.SetInt(key, 1);
                    PlayerPrefs.SetInt(key + "x", int.Parse(shape[1]));
                    PlayerPrefs.SetInt(key + "y", int.Parse(shape[2]));
                    PlayerPrefs.SetInt(key + "value", int.Parse(shape[3]));
                }
            }
        }

        /// <summary>
        /// The numbered shapes on the board.
        /// </summary>
        protected List<Shape> Shapes()
        {
            return new[] { controller.elements.triangle, controller.elements.square, controller.elements.circle }
                .SelectMany(pool => pool.GetElements()).Where(e => e.states.create).Cast<Shape>().ToList();
        }

        /// <summary>
        /// A round that ends at its first turn: one shape, 50, a row below the line.
        /// </summary>
        protected void GameOver()
        {
            Saved(1, "circle 400 500 50");
            Play("wait 1", "tap button.play", "wait 1", "press 540", "release", "wait 5");
        }

        protected static bool Shown(string name)
        {
            return GameObject.Find(name) != null;
        }

        protected static string Text(Component component)
        {
            return component.GetComponent<UnityEngine.UI.Text>().text;
        }
    }
}
