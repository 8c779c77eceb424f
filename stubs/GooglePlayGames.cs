// Stand-in for the Google Play Games plug-in; no service is reached. It shares the sign-in,
// achievements and scores of the Social stand-in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>
        /// This stub only prints, unlike the plug-in, which makes Play Games the platform behind
        /// Social.
        /// </summary>
        public static void Activate()
        {
            Console.WriteLine("[play games] activated");
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool signedIn = Social.localUser.authenticated;
            if (signedIn)
            {
                Social.achievements.TryGetValue(achievementID, out double done);
                Social.achievements[achievementID] = done + steps;
            }
            Console.WriteLine("[play games] increment " + achievementID + " by " + steps);
            callback(signedIn);
        }

        public void ShowLeaderboardUI(string leaderboardID)
        {
            Social.bestScores.TryGetValue(leaderboardID, out long best);
            Console.WriteLine("[play games] leaderboard " + leaderboardID + ": " + best);
        }

        // Answers with the player's best score reported to the leaderboard, no score when none.
        public void LoadScores(string leaderboardID, BasicApi.LeaderboardStart start, int rowCount, BasicApi.LeaderboardCollection collection,
            BasicApi.LeaderboardTimeSpan timeSpan, Action<BasicApi.LeaderboardScoreData> callback)
        {
            // Start, row count, collection and time span are ignored here, while the plug-in uses
            // them to pick which scores to load.
            bool found = Social.bestScores.TryGetValue(leaderboardID, out long best);
            callback(new BasicApi.LeaderboardScoreData { PlayerScore = found ? new Score { value = best } : null });
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores, PlayerCentered }

    public enum LeaderboardCollection { Public, Social }

    public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }

    public class LeaderboardScoreData
    {
        public Score PlayerScore;
    }
}
