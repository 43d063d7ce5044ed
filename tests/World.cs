using System;
using System.IO;
using DG.Tweening;
using Example;
using Telretor.Application;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh world for each test: the engine reset, its own data folder, a fixed seed, the
    /// scene of the start, and the player's commands.
    /// </summary>
    public abstract class World
    {
        protected readonly Controller controller;
        protected readonly Player player;

        protected World()
        {
            Host.Reset();
            DOTween.KillAll();
            DOTween.useSafeMode = false;
            Social.Reset();
            com.unity3d.player.z.pay = false;
            com.unity3d.player.z.fail = false;

            UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            UnityEngine.Random.InitState(7);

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
    }
}
