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
        public void Round()
        {
            Saved(2, "ball 0 300 0", "circle 0 0 1", "coin 0 -400 5", "circle 300 -400 7");
            Play("wait 1", "tap button.play", "wait 1");
            L("start");
            Play("press 700");
            o.WriteLine("rot " + controller.control.control.transform.localEulerAngles.z);
            Play("drag 540");
            o.WriteLine("rot " + controller.control.control.transform.localEulerAngles.z);
            Play("release");
            for (int i = 0; i < 12; i++) { Play("wait 0.5"); L("t" + i); }
            o.WriteLine("env " + controller.environment.transform.position.y + " idx " + controller.generator.Index + " save.index " + PlayerPrefs.GetInt("save.index"));
        }
    }
}
