// Stand-in for the Java side of the native bridge (class com.unity3d.player.z), which the scripts
// call through AndroidJavaObject for ads and billing. Like the real one it answers by sending a
// message to the object named in show_obj. Billing is unpaid: a purchase is granted only when a
// test's own call has set pay. Ads answer with success unless a test has set fail.

using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace com.unity3d.player
{
    public static class z
    {
        public static bool pay;
        public static bool fail;

        public static string receiver;
        public static bool banner;

        public static void show_obj(string name)
        {
            receiver = name;
        }

        public static void buy(string productId)
        {
            Console.WriteLine("Billing: buy " + productId + (pay ? ", paid" : ", not paid"));
            if (!pay) return;

            switch (productId)
            {
                case "buyCoin1": Answer("buy_success", "1"); break;
                case "buyCoin2": Answer("buy_success", "2"); break;
                case "buyCoin3": Answer("buy_success", "3"); break;
                default: Answer("ProcessPurchase", new PurchaseEventArgs(new Product(new ProductDefinition(productId)))); break;
            }
        }

        public static bool is_video_ready()
        {
            return !fail;
        }

        public static void show_video()
        {
            Console.WriteLine("Ads: rewarded video");
            Answer(fail ? "videoCallBackFail" : "videoCallBack");
        }

        public static void show_interstitial()
        {
            Console.WriteLine("Ads: interstitial");
            Answer(fail ? "interstitialAdBackFail" : "interstitialAdCallBack");
        }

        public static void show_banner()
        {
            banner = true;
        }

        public static void hide_banner()
        {
            banner = false;
        }

        public static void update() { }

        public static void create_next() => Print("create_next");
        public static void show_gift() => Print("show_gift");
        public static void show_game_gif() => Print("show_game_gif");
        public static void show_str(string text) => Print("show_str " + text);

        private static void Print(string call)
        {
            Console.WriteLine("Native: " + call);
        }

        private static void Answer(string message, object value = null)
        {
            GameObject target = GameObject.Find(receiver);
            if (target != null) target.SendMessage(message, value);
        }
    }
}
