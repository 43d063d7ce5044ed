// Stand-in for the Unity engine: the store's sign-in, leaderboard and achievement service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    // A local user that always manages to sign in.
    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static LocalUser user = new LocalUser();

        // Kept while the user is signed in: board -> last reported score, achievement -> progress.
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public static ILocalUser localUser => user;

        // Kept and called back true when signed in; otherwise nothing is kept and it calls back false.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && board != null;
            if (ok) scores[board] = score;
            callback?.Invoke(ok);
        }

        public static void ReportProgress(string id, double value, Action<bool> callback)
        {
            bool ok = user.authenticated && id != null;
            if (ok) progress[id] = value;
            callback?.Invoke(ok);
        }

        public static void ShowLeaderboardUI()
        {
            if (scores.Count == 0) { Console.WriteLine("Leaderboard: no scores"); return; }
            foreach (var pair in scores.OrderBy(p => p.Key, StringComparer.Ordinal))
                Console.WriteLine("Leaderboard " + pair.Key + ": " + pair.Value.ToString(CultureInfo.InvariantCulture));
        }

        public static void ShowAchievementsUI()
        {
            if (progress.Count == 0) { Console.WriteLine("Achievements: no progress"); return; }
            foreach (var pair in progress.OrderBy(p => p.Key, StringComparer.Ordinal))
                Console.WriteLine("Achievement " + pair.Key + ": " + pair.Value.ToString(CultureInfo.InvariantCulture));
        }

        // Host only: signed out, nothing kept.
        public static void Reset()
        {
            user = new LocalUser();
            scores.Clear();
            progress.Clear();
        }
    }
}
