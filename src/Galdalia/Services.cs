/*
 * Wraps Unity's Social API for sign-in, leaderboards and achievements, with every public operation
 * running through Connect first. Connect reuses an existing sign-in when the static connections
 * flag is set and the local user is still authenticated; otherwise it calls Authenticate and
 * stores the result in that flag. Each operation runs its body only when Connect reports true. The
 * report methods also forward the platform's success flag to an optional caller callback.
 */
using System;
using System.Collections.Generic;
using Telretor;
using UnityEngine;

namespace Galdalia {
public class Services {
    /// <summary>
    /// Serializable so it can be filled from data: leaderboard identifiers kept as separate lists
    /// for iOS and Android.
    /// </summary>
    [Serializable]
    public struct Settings {
        public Leaderboards leaderboards;
    }

    [Serializable]
    public struct Leaderboards {
        public List<String> ios;
        public List<String> android;
    }

    /// <summary>
    /// Set only by the Authenticate result in Connect. It lets later calls skip a new
    /// authentication while State() still reports the user as authenticated.
    /// </summary>
    private static Boolean connections = false;

    private static Action<Boolean> leaderboardCallback;
    private static Action<Boolean> leaderboardUpdateCallback;

    private static Action<Boolean> achievementCallback;
    private static Action<Boolean> achievementUpdateCallback;

    public static void ShowLeaderboard(Int32 index) {
        Connect(false, delegate(Boolean state) {
            if (state) {
            }
        });
    }

    public static void ShowLeaderboards() {
        Connect(false, delegate(Boolean state) {
            if (state) {
                Social.ShowLeaderboardUI();
            }
        });
    }

    /// <summary>
    /// When Connect fails, ReportScore is never called and action is never invoked, so callers
    /// cannot count on hearing back.
    /// </summary>
    public static void UpdateLeaderboard(Int32 index, Int64 value, Action<Boolean> action = null) {
        // The game has one board, whatever the index.
        Connect(true, delegate(Boolean state) {
            if (state) {
                Social.ReportScore(value, GPGSIds.leaderboard_score_rank, delegate (Boolean res) {
                    if (action != null) {
                        action.Invoke(res);
                    }
                });
            }
        });
    }

    public static void ClearLeaderboards() {
        Connect(false, delegate(Boolean state) {
            if (state) {
            }
        });
    }

    // Achievements

    public static void ShowAchievements() {
        Connect(false, delegate(Boolean state) {
            if (state) {
                Social.ShowAchievementsUI();
            }
        });
    }

    /// <summary>
    /// Reports progress for achievement id through Social.ReportProgress. As with scores, action
    /// fires only after a successful connection and receives the platform's result.
    /// </summary>
    public static void UpdateAchievement(String id, Double value, Action<Boolean> action = null) {
        Connect(true, delegate(Boolean state) {
            if (state) {
                Social.ReportProgress(id, value, delegate (Boolean res) {
                    if (action != null) {
                        action.Invoke(res);
                    }
                });
            }
        });
    }

    public static void ClearAchievements() {
        Connect(false, delegate(Boolean state) {
            if (state) {
            }
        });
    }

    // Connections

    public static void Connect(Boolean automatic, Action<Boolean> action = null) {
        // A user already signed in is not asked again.
        if (connections && State()) {
            if (action != null) {
                action.Invoke(true);
            }
            return;
        }

        // Runs on every call when no earlier success is recorded or the user has been signed out.
        // A failure stores false, so the next call tries again.
        Social.localUser.Authenticate(delegate(Boolean state) {
            connections = state;
            if (action != null) {
                action.Invoke(state);
            }
        });
    }

    public static void Disconnect() {
    
    }

    public static Boolean State() {
        return Social.localUser.authenticated;
    }
}
}
