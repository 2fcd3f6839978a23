// Stand-in for the Play Games service behind Unity's Social API: sign-in (which succeeds unless a
// test sets refuseSignIn), leaderboard scores and achievement progress kept per id, and the two
// screens, which print what was reported.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public void Authenticate(Action<bool> callback)
            {
                authenticated = !refuseSignIn;
                Console.WriteLine("[sign-in] " + (authenticated ? "signed in" : "refused"));
                callback(authenticated);
            }
        }

        static readonly LocalUser user = new LocalUser();
        /// <summary>Set by a test: the next sign-ins are refused.</summary>
        public static bool refuseSignIn;
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return user; } }
        internal static void SignOut() { user.authenticated = false; }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            // Answers true even when no one is signed in. It keeps the higher score per board and
            // counts an unseen board as 0, so a first negative score is stored as 0.
            scores[board] = Math.Max(score, scores.TryGetValue(board, out long old) ? old : 0);
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progressDone, Action<bool> callback)
        {
            progress[achievementID] = progressDone;
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[leaderboard] " + string.Join(", ", scores.Select(s => s.Key + ": " + s.Value)));
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[achievements] " + string.Join(", ", progress.Where(p => p.Value >= 100).Select(p => p.Key)));
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static void Activate() { }
        public void SignOut() { UnityEngine.Social.SignOut(); }
    }
}
