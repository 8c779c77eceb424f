/*
 * Keeps the game's progress as static state shared by the whole program, stores it in PlayerPrefs,
 * and wraps calls to Google Play Games and Firebase Analytics. The difficulty-dependent properties
 * read and write the Normal or Hard counter chosen by selectedDifficulty. Load restores the saved
 * values once per run, and Save writes them back and flushes. Achievement and score reports are
 * sent only on a mobile platform after a successful sign-in. ShowLeaderboard and ShowAchievements
 * route through RequireSignIn first.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Game {
    /// <summary>
    /// Lets Load read PlayerPrefs once, so later calls keep changes made in memory since then.
    /// </summary>
    private static bool hasBeenLoaded = false;

    public static GameDifficulty selectedDifficulty;

    /// <summary>
    /// A value of 0 means Hard is locked, and UnlockDifficulty raises it to 1; it is stored as an
    /// int so it can go through PlayerPrefs.SetInt.
    /// </summary>
    public static int unlockedHard = 0;

    // Store level
    public static int level = 1;

    public static int ShopOpenTime {
        get {
            // Grows linearly with level; level 1 gives 30, and level 3 gives 30 + 2 * 5 = 40.
            return 30 + (level - 1) * Game.shopOpenTimeIncrementValue;
        }
    }

    public const int shopOpenTimeIncrementValue = 5;

    // How much exp will be added per delivered orders
    public const int expIncrementValue = 2;

    // How many Normal plays unlock Hard
    public const int playCountRequiredToUnlockHard = 1;

    public static int exp = 0;
    public static int normalPlayCount = 0;
    public static int hardPlayCount = 0;

    public static int normalHighscore = 0;
    public static int hardHighscore = 0;

    public static int CurrentHighscore {
        get {
            // A difficulty other than Normal or Hard falls through to 0.
            switch (selectedDifficulty) {
                case GameDifficulty.Normal: return normalHighscore;
                case GameDifficulty.Hard: return hardHighscore;
            }

            return 0;
        }

        set {
            // Writes for any other difficulty are dropped.
            switch (selectedDifficulty) {
                case GameDifficulty.Normal: normalHighscore = value; break;
                case GameDifficulty.Hard: hardHighscore = value; break;
            }
        }
    }

    public static int PlayCount {
        get {
            switch (selectedDifficulty) {
                case GameDifficulty.Normal: return normalPlayCount;
                case GameDifficulty.Hard: return hardPlayCount;
            }

            return 0;
        }

        set {
            switch (selectedDifficulty) {
                case GameDifficulty.Normal: normalPlayCount = value; break;
                case GameDifficulty.Hard: hardPlayCount = value; break;
            }
        }
    }

    public static bool initializedPlayServices = false;
    public static bool hasSignedInToPlayServices = false;
    public static bool hasPromptedSignIn = false;

    public static bool hasSeenTutorial = false;

    //=====================
    // Unlockers
    //=====================

    public static void UnlockDifficulty(string type) {
        switch (type) {
            case "hard":
                // Only raises the value from 0, so repeated calls leave it at 1; type strings
                // other than "hard" do nothing.
                if (unlockedHard == 0) {
                    unlockedHard += 1;
                }
                break;
        }
    }

    //=====================
    // Save and Load
    //=====================
    
    private static void SetBoolean(string key, bool value) {
        // Bools are stored as the strings "True" or "False", which bool.Parse reads back
        // regardless of case.
        PlayerPrefs.SetString(key, value.ToString());
    }

    private static bool GetBoolean(string key) {
        // A missing key defaults to "false", so flags that were never saved load as false.
        return bool.Parse(PlayerPrefs.GetString(key, "false"));
    }

    public static void Save() {
        PlayerPrefs.SetInt("unlockedHard", unlockedHard);

        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetInt("exp", exp);

        PlayerPrefs.SetInt("normalPlayCount", normalPlayCount);
        PlayerPrefs.SetInt("hardPlayCount", hardPlayCount);
        
        PlayerPrefs.SetInt("normalHighscore", normalHighscore);
        PlayerPrefs.SetInt("hardHighscore", hardHighscore);

        SetBoolean("hasSeenTutorial", hasSeenTutorial);
        // This key differs from the field name; Load reads the same key, so the two must stay
        // matched.
        SetBoolean("hasPromptedSignedIn", hasPromptedSignIn);

        // Flushes the pending writes to storage instead of waiting for Unity to write them on a
        // normal quit.
        PlayerPrefs.Save();
    }

    public static void Load() {
        if (!Game.hasBeenLoaded) {
            // The current value is passed as the default, so a missing key keeps the field
            // initializer (for example level 1).
            unlockedHard = PlayerPrefs.GetInt("unlockedHard", unlockedHard);

            level = PlayerPrefs.GetInt("level", level);
            exp = PlayerPrefs.GetInt("exp", exp);

            normalPlayCount = PlayerPrefs.GetInt("normalPlayCount", normalPlayCount);
            hardPlayCount = PlayerPrefs.GetInt("hardPlayCount", hardPlayCount);
            
            normalHighscore = PlayerPrefs.GetInt("normalHighscore", normalHighscore);
            hardHighscore = PlayerPrefs.GetInt("hardHighscore", hardHighscore);

            hasSeenTutorial = GetBoolean("hasSeenTutorial");
            hasPromptedSignIn = GetBoolean("hasPromptedSignedIn");
            
            Game.hasBeenLoaded = true;

            Debug.Log("Normal PlayCount: " + normalPlayCount);
            Debug.Log("Hard PlayCount: " + hardPlayCount);
        }
    }

    /// <summary>
    /// Is the game paused?
    /// </summary>
    public static bool IsPaused {
        get {
            // The game counts as paused exactly while the option menu is visible.
            return OptionMenu.Visible;
        }
    }


    //=====================
    // Google Play Games
    //=====================

    private static string GetAchievementID(GameAchievements achievement) {
        // Maps each achievement to the ID string that is passed to Play Games by the reporting
        // methods below.
        switch (achievement) {
            case GameAchievements.Hardcore: return "ACHIEVEMENT_ID_HARDCORE";
            case GameAchievements.LevelUp: return "ACHIEVEMENT_ID_LEVEL_UP";
            case GameAchievements.Commoner: return "ACHIEVEMENT_ID_COMMONER";
            case GameAchievements.HardBoiled: return "ACHIEVEMENT_ID_HARD_BOILED";
            case GameAchievements.HighFive: return "ACHIEVEMENT_ID_HIGH_FIVE";
            case GameAchievements.PancakeMaster: return "ACHIEVEMENT_ID_PANCAKE_MASTER";
            case GameAchievements.BedtimeNormal: return "ACHIEVEMENT_ID_BEDTIME_NORMAL";
            case GameAchievements.BedtimeHard: return "ACHIEVEMENT_ID_BEDTIME_HARD";
        }

        return string.Empty;
    }

    private static string GetLeaderboardID(GameDifficulty gameDifficulty) {
        switch (gameDifficulty) {
            case GameDifficulty.Normal: return "LEADERBOARD_ID_NORMAL";
            case GameDifficulty.Hard: return "LEADERBOARD_ID_HARD";
        }

        return string.Empty;
    }

    public static void UnlockAchievement(GameAchievements achievement) {
        if (Application.isMobilePlatform && hasSignedInToPlayServices) {
            // Progress of 100 reports the achievement as fully unlocked; the result is only
            // logged.
            Social.ReportProgress(GetAchievementID(achievement), 100.0f, (bool success) => {
                Debug.Log("Unlock achievement + " + achievement + ", is success? " + success);
            });
        }
    }

    public static void IncrementAchievement(GameAchievements achievement, int step = 1) {
        if (Application.isMobilePlatform && hasSignedInToPlayServices) {
    		// Incremental achievements go through the Play Games instance directly and advance by
    		// step, which defaults to 1.
    		PlayGamesPlatform.Instance.IncrementAchievement(GetAchievementID(achievement), step, (bool success) => {
                Debug.Log("Increment achievement + " + achievement + ", is success? " + success);
            });
    	}
    }

    public static void SubmitScore(int score, GameDifficulty difficulty) {
        if (Application.isMobilePlatform && hasSignedInToPlayServices) {
            // The score is sent to the leaderboard of the given difficulty, not to the one for
            // selectedDifficulty.
            Social.ReportScore(score, GetLeaderboardID(difficulty), (bool success) => {
                Debug.Log("Submit score " + score + ", is success? " + success);
            });
        }
    }

    public static void ShowLeaderboards() {
        // Unlike ShowLeaderboard, this calls the UI directly without a sign-in step.
        Social.ShowLeaderboardUI();
    }

    public static void ShowLeaderboard(GameDifficulty gameDifficulty) {
        RequireSignIn(() => {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(GetLeaderboardID(gameDifficulty));
        });
    }

    public static void ShowAchievements() {
        RequireSignIn(() => {
            Social.ShowAchievementsUI();
        });
    }

    // Authenticate to play services, and run callback
    public static void Authenticate(System.Action<bool> callback = null) {
        // The outcome is recorded before the callback runs. hasPromptedSignIn becomes true whether
        // sign-in succeeded or not, so a declined prompt is remembered and saved by the next Save.
        Social.localUser.Authenticate((bool success) => {
            Debug.Log("Success auth? " + success);
            hasSignedInToPlayServices = success;
            hasPromptedSignIn = true;

            if (callback != null) {
                callback(success);
            }
        });
    }

    // Require Authentication to play services, and run callback if success
    private static void RequireSignIn(System.Action callback) {
        // Runs the callback at once when already authenticated; otherwise it prompts, and on
        // failure the callback is never run.
        if (Social.localUser.authenticated) {
            callback();
        } else {
            Authenticate((bool success) => {
                if (success) {
                    callback();
                }
            });
        }
    }

    /// <summary>
    ///  Get current player's highscore from play services
    /// </summary>
    public static void GetHighscore(GameDifficulty gameDifficulty, System.Action<int> callback) {
        Debug.Log("Load Highscore for diff: " + gameDifficulty);

        // PlayerCentered with a row count of 1 asks for the area around the player's own entry,
        // and the result comes back asynchronously through callback.
        PlayGamesPlatform.Instance.LoadScores(GetLeaderboardID(gameDifficulty),
            LeaderboardStart.PlayerCentered, 1, 
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime,
            (LeaderboardScoreData data) => {
            // A player with no entry yet has no score, which counts as 0; the raw value is read, as
            // the formatted text may hold separators.
            long score = data.PlayerScore == null ? 0 : data.PlayerScore.value;
            Debug.Log("Score: " + score);
            callback((int)score);
        });
    }

    //=====================
    // Firebase
    //=====================
    public static void LogEvent(string name) {
        // Analytics runs only on mobile platforms, and every exception is logged and swallowed so
        // that analytics errors do not stop gameplay.
        if (Application.isMobilePlatform) {
            try {
                Firebase.Analytics.FirebaseAnalytics.LogEvent(name);
            } catch (System.Exception ex) {
                Debug.Log("Err. " + ex.Message);
            }
        }
    }

    public static void LogEvent(string name, string parameterName, string parameterValue) {
        if (Application.isMobilePlatform) {
            try {
                Firebase.Analytics.FirebaseAnalytics.LogEvent(name, parameterName, parameterValue);
            } catch (System.Exception ex) {
                Debug.Log("Err. " + ex.Message);
            }
        }
    }

    public static void LogScreen(string name) {
        if (Application.isMobilePlatform) {
            try {
                // Passes null as the screen class, so only the screen name is recorded.
                Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen(name, null);
            } catch (System.Exception ex) {
                Debug.Log("Err. " + ex.Message);
            }
        }
    }
}
