using System;
using System.IO;
using System.Linq;
using Telretor;
using Telretor.Application;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class Scratch : World
    {
        readonly ITestOutputHelper o;
        public Scratch(ITestOutputHelper o) { this.o = o; }

        void L(string s = null) { o.WriteLine((s ?? "") + "\n" + player.Look()); }

        [Fact]
        public void Pin()
        {
            PlayerPrefs.SetInt("promotion.time", Times.Now());
            var sw = new StringWriter(); var old = Console.Out; Console.SetOut(sw);
            Play("wait 1");
            controller.screens.pinball.Index = 1;
            controller.ChangeState(Controller.State.PINBALL);
            Play("wait 2");
            foreach (var x in new[] { 100, 200, 300, 400, 480, 540, 600, 700, 800, 900, 1000 })
            {
                controller.screens.pinball.Index = 1;
                controller.screens.pinball.OnShow();
                Play("wait 0.5");
                int c = controller.counter.values.currency; int b = controller.counter.values.balls;
                Play("press " + x, "release");
                float t = 0; 
                while (t < 6 && controller.elements.ball.Count() > 0 && controller.screens.pinball.Index > 0) { Play("wait 0.1"); t += 0.1f; }
                var ball = controller.elements.ball.Element();
                o.WriteLine(x + ": coins +" + (controller.counter.values.currency - c) + " balls +" + (controller.counter.values.balls - b) + " t " + t + " idx " + controller.screens.pinball.Index + " ball " + (ball == null ? "none" : ball.transform.position.ToString()));
                Play("wait 1");
            }
            L();
            Console.SetOut(old);
        }
    }
}
