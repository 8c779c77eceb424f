// Stand-in for Unity's Social API as Google Play Games backs it; no service is reached.
// Sign-in succeeds unless a test sets refuseSignIn; reports are kept for the run and printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static bool refuseSignIn;
        public static LocalUser localUser = new LocalUser();
        public static Dictionary<string, double> achievements = new Dictionary<string, double>();
        public static Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (localUser.authenticated) achievements[achievementID] = progress;
            Console.WriteLine("[play games] progress " + achievementID + " " + progress);
            callback(localUser.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated && (!bestScores.TryGetValue(board, out long best) || score > best)) bestScores[board] = score;
            Console.WriteLine("[play games] score " + score + " to " + board);
            callback(localUser.authenticated);
        }

        /// <summary>
        /// This stub prints each kept best score, where Unity opens the platform's leaderboard
        /// screen.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            foreach (var s in bestScores) Console.WriteLine("[play games] leaderboard " + s.Key + ": " + s.Value);
        }

        /// <summary>
        /// This stub prints the kept progress, where Unity opens the platform's achievements
        /// screen.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[play games] achievements:");
            foreach (var a in achievements) Console.WriteLine("[play games] achievement " + a.Key + ": " + a.Value);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !Social.refuseSignIn;
            Console.WriteLine("[play games] sign-in " + (authenticated ? "succeeded" : "refused"));
            callback(authenticated);
        }
    }

    public class Score
    {
        public long value;
    }
}
