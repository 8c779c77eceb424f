/*
 * Plays rounds of the gameplay scene by feeding the host text commands and stepping frames, then
 * checks what the scene shows and what the run printed. ToRound carries each test from the main
 * menu into a round whose start dialog is open. Shown reads a label's text or an image's sprite
 * name, and returns null once the object is gone, so tests can check that dialogs closed. Gameplay
 * and Items are looked up again on every access, so they follow scene reloads. Counting printed
 * lines is how tests observe sounds, service calls and sequence steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : GameTest
{
    private static GameplayScene Gameplay
    {
        get { return Find<GameplayScene>("GameplayScene"); }
    }

    private static ItemManager Items
    {
        get { return Find<ItemManager>("ItemManager"); }
    }

    /// <summary>
    /// Text is checked first, so an object carrying both a Text and an Image reports its text
    /// rather than its sprite.
    /// </summary>
    private static string Shown(string name)
    {
        GameObject o = GameObject.Find(name);
        return o == null ? null : o.GetComponent<Text>() != null ? o.GetComponent<Text>().text : o.GetComponent<Image>().sprite.name;
    }

    /// <summary>
    /// The tutorial flag must be set before the menu is reached. The waits cover the menu animation
    /// and the scene transition, so afterwards the start dialog is showing and nothing spawns yet.
    /// </summary>
    private static void ToRound(bool seenTutorial = true, string difficulty = "Normal")
    {
        Game.hasSeenTutorial = seenTutorial;
        Run("wait 0.1", "click play", "wait 0.5", "click " + difficulty, "wait 3");
    }

    [Fact]
    public void TheRoundStartsWithItsDialogAndOpensOnStart()
    {
        ToRound();
        Assert.Equal("Normal", Shown("Difficulty"));
        Assert.Equal("30", Shown("Time"));
        Assert.Equal("0", Shown("Counter"));
        Assert.Same(Gameplay.normalSetting, Items.setting);
        Assert.False(Items.isSpawning);

        // Spawning begins only on Start. The loop music follows the start jingle about a second
        // later, so it is checked before and after the extra wait.
        Run("click Start", "wait 0.1");
        Assert.True(Items.isSpawning);
        Assert.Equal("FaceHappy", Shown("Expression"));
        Assert.Contains("[sound] start_jingle", Printed);
        Assert.DoesNotContain("gameplay_loop", Printed);
        Run("wait 1");
        Assert.Contains("[sound] gameplay_loop (loop)", Printed);
        // The difficulty label belongs to the start dialog, which is gone once the round runs.
        Assert.Null(GameObject.Find("Difficulty"));
    }

    [Fact]
    public void EachPlateGetsAStackThatFallsFromItsSide()
    {
        ToRound();
        Run("click Start", "wait 0.9");
        // Substring(25) drops the 25-character prefix "Generate new item queue: ", which leaves a
        // comma-separated list of item names.
        string[][] queues = Printed.Split('\n').Where(l => l.StartsWith("Generate new item queue: "))
            .Select(l => l.Trim().Substring(25).Split(',')).ToArray();
        // There is one queue per plate, and each has the same shape: Pancake and Cream, then three
        // fillings from the five listed, and one of two toppings last.
        Assert.Equal(2, queues.Length);
        foreach (string[] queue in queues)
        {
            Assert.Equal(new[] { "Pancake", "Cream" }, queue.Take(2));
            Assert.Equal(3, queue.Skip(2).Count(i => new[] { "Candies", "Kiwi", "Mochi", "Pretzel", "Stroberi" }.Contains(i)));
            Assert.Contains(queue.Last(), new[] { "Whipping Cream", "Cherry" });
        }
        // At 0.9 s nothing has spawned yet. By 1.1 s the first Pancake is in the air.
        Assert.Equal(0, Items.transform.childCount);

        Run("wait 0.2");
        Transform item = Items.transform.GetChild(0);
        bool left = item.position.x < 0;
        // Spawn points sit at ±150 or ±300 on x, and the side's exclamation shows while its item
        // falls.
        Assert.Contains(item.position.x, left ? new[] { -300f, -150f } : new[] { 300f, 150f });
        Assert.NotNull(GameObject.Find(left ? "LeftExclamation" : "RightExclamation"));
        Assert.Equal("Pancake", item.GetComponent<Item>().ItemName);

        float y = item.position.y;
        Run("wait 0.5");
        // At speed 2 the item drops about 60 units in 0.5 s. The speed test expects about 90 at
        // speed 3, so the fall runs at roughly 60 units a second for each unit of speed.
        Assert.InRange(y - item.position.y, 58, 62);
        Run("wait 0.6");
        // By 1.8 s the side that spawned first has a second item out.
        Assert.Equal(2, Enumerable.Range(0, Items.transform.childCount).Count(i => Items.transform.GetChild(i).position.x < 0 == left));
    }

    [Fact]
    public void ACleanStackScoresAndAMissedItemMakesItWrong()
    {
        ToRound();
        // Every item of the left side falls onto the right plate; every one of the right side
        // misses the left plate.
        Find<Transform>("LeftSpawn1").localPosition = new Vector3(-300, 600, 0);
        // The spawn points are moved after the dialog opens but before Start, so the very first
        // stacks use them.
        Find<Transform>("RightSpawn0").localPosition = new Vector3(150, 600, 0);
        Run("click Start");

        // WaitFor blocks until the right plate's stack has finished, so the checks see its end
        // state and not a frame in mid-fall.
        WaitFor("Executing onComplete sequence for RightPlate");
        Run("wait 0.2");
        // Six caught items give six points, and the left mark shows correct with its sign and a
        // visible bonus text.
        Assert.Equal("6", Shown("Counter"));
        Assert.Equal(6, Find<Transform>("RightPlate").childCount);
        Assert.Equal("MarkCorrect", Shown("LeftMark"));
        Assert.Equal("SignCool", Shown("LeftMarkSign"));
        Assert.True(Find<Text>("LeftMarkBonus").color.a > 0);

        WaitFor("Executing onComplete sequence for LeftPlate");
        Run("wait 0.2");
        Assert.Equal("6", Shown("Counter"));
        // The missed stack adds nothing. All six items print the out-of-plate line, yet only one
        // wrong sound plays for the whole stack.
        Assert.Equal(6, Count(Printed, "Item is out of plate"));
        Assert.Equal("MarkWrong", Shown("RightMark"));
        Assert.Equal(1, Count(Printed, "[sound] wrong"));
        Assert.Equal("FaceSad", Shown("Expression"));

        // After another 1.5 s the scored plate has been emptied and a second "Start sequence" has
        // been printed.
        Run("wait 1.5");
        Assert.Equal(0, Find<Transform>("RightPlate").childCount);
        Assert.Equal(2, Count(Printed, "Start sequence"));
    }

    [Fact]
    public void ItemsCaughtOneAtATimeScoreAndAReusedItemMissesAgain()
    {
        ToRound();
        // The first stacks all miss, so the left side's items wait in its pool.
        Find<Transform>("LeftSpawn0").localPosition = new Vector3(-150, 600, 0);
        Find<Transform>("RightSpawn0").localPosition = new Vector3(150, 600, 0);
        Run("click Start");
        // Waiting for two "Start sequence" lines lets the first stacks fall out entirely.
        WaitFor("Start sequence", 2);

        // Then each lands on the right plate before the next one spawns, but for the last, which
        // is the one that missed last before.
        Find<Transform>("LeftSpawn0").localPosition = Find<Transform>("LeftSpawn1").localPosition = new Vector3(-150, 60, 0);
        // The hand command moves RightPlate to x -150 (as the parts test shows), under the lowered
        // left spawns. Toggling it back after five pickups lets the sixth item, the one reused
        // from the pool, miss again.
        Run("hand RightHand");
        WaitFor("[sound] pickup", 5);
        Run("hand RightHand");
        WaitFor("Executing onComplete sequence for RightPlate", 2);
        Run("wait 0.2");
        // Five caught items give five points, but the missed sixth still marks the stack wrong.
        Assert.Equal(5, Find<Transform>("RightPlate").childCount);
        Assert.Equal("5", Shown("Counter"));
        Assert.Equal("MarkWrong", Shown("LeftMark"));
    }

    [Fact]
    public void EverySpeedBorderPointsTheFallAndTheStackGrowUpToTheCap()
    {
        ToRound();
        Run("click Start", "wait 0.1");
        // Lowering the cap to 4 stops the stack level from growing with every collision sent.
        Gameplay.stackLimit = 4;
        // Events sent straight to the scene skip the falling. Four plate hits leave the speed at
        // 2, and the fifth crosses a border to 3 and raises the stack level to the cap of 4.
        for (int i = 0; i < 4; i++) Scene.SendEvent("CollideWithPlate:RightPlate");
        Assert.Equal(2f, Items.speed);

        Scene.SendEvent("CollideWithPlate:RightPlate");
        Assert.Equal(3f, Items.speed);
        Assert.Equal(4, Items.stackLevel);
        // After 1.2 s a new item is falling at speed 3, so its 0.5 s drop is about 90 units.
        Run("wait 1.2");
        Transform item = Items.transform.GetChild(0);
        float y = item.position.y;
        Run("wait 0.5");
        Assert.InRange(y - item.position.y, 88, 92);
        // Five correct completions bring the counter to 10 and the speed to 4, while the stack
        // level stays at the cap.
        for (int i = 0; i < 5; i++) Scene.SendEvent("CompleteSequence:RightPlate:True");
        Assert.Equal("10", Shown("Counter"));
        Assert.Equal(4f, Items.speed);
        Assert.Equal(4, Items.stackLevel);

        // Restarting returns to the setting's own values: speed 2 and stack level 3.
        Run("click Options", "click Restart", "click Start");
        Assert.Equal(2f, Items.speed);
        Assert.Equal(3, Items.stackLevel);
    }

    [Fact]
    public void TheTimeRunsOutAndTheResultsAreRecordedAndSaved()
    {
        ToRound();
        Run("click Start", "wait 5.5");
        // After 5.5 s of a 30 s round, the timer reads 25.
        Assert.Equal("25", Shown("Timer"));

        // The result dialog comes when the timer reaches 0, and spawning has stopped by then.
        WaitFor("Show result dialog");
        Assert.Equal("0", Shown("Timer"));
        Assert.False(Items.isSpawning);
        Run("wait 1");
        // This run has no earlier best, so the final counter becomes both the score and the
        // highscore.
        string score = Shown("Counter");
        Assert.Equal(score, Shown("Score"));
        Assert.Equal(score, Shown("Highscore"));
        Assert.Equal(Game.exp.ToString(), Shown("Exp"));
        Assert.True(Game.exp > 0);
        // Finishing a Normal round submits the score, adds one step to the Normal bedtime
        // achievement, stops the loop music and completes the hardcore achievement.
        Assert.Contains("[play games] score " + score + " to LEADERBOARD_ID_NORMAL", Printed);
        Assert.Contains("[play games] increment ACHIEVEMENT_ID_BEDTIME_NORMAL by 1", Printed);
        Assert.Contains("[sound] stop gameplay_loop", Printed);
        Assert.Contains("[play games] progress ACHIEVEMENT_ID_HARDCORE 100", Printed);
        Assert.Null(GameObject.Find("Unlocked"));
        // The unlock dialog naming Hard appears only some seconds after the results.
        Run("wait 4");
        Assert.Equal("Hard", Shown("Unlocked"));
        Run("click CloseUnlockDialog", "wait 1");
        Assert.Null(GameObject.Find("Unlocked"));

        // NewRun resets every static, and Host.Start loads from the prefs file. These values
        // therefore prove that the round's results were saved.
        NewRun();
        Host.Start();
        Assert.Equal(1, Game.normalPlayCount);
        Assert.Equal(int.Parse(score), Game.normalHighscore);
        Assert.Equal(1, Game.unlockedHard);
        Assert.True(Game.hasSeenTutorial);
    }

    [Fact]
    public void TheOptionsMenuPausesItemsAndTime()
    {
        ToRound();
        // Options are opened at 2.5 s, with an item already falling, so there is both time and
        // motion to freeze.
        Run("click Start", "wait 2.5", "click Options", "wait 0.5");
        Assert.True(Game.IsPaused);
        Assert.NotNull(GameObject.Find("PauseOverlay"));
        string time = Shown("Timer");
        float y = Items.transform.GetChild(0).position.y;

        // Two paused seconds change neither the timer nor the item's height.
        Run("wait 2");
        Assert.Equal(time, Shown("Timer"));
        Assert.Equal(y, Items.transform.GetChild(0).position.y);

        // Closing takes about a second before time and items move again.
        Run("click CloseOptions", "wait 1.1");
        Assert.False(Game.IsPaused);
        Assert.Null(GameObject.Find("PauseOverlay"));
        Assert.NotEqual(time, Shown("Timer"));
        Assert.True(Items.transform.GetChild(0).position.y < y);
    }

    [Fact]
    public void TheBackgroundPausesATapResumesAndExclamationsWaitForIt()
    {
        ToRound();
        // After "background on" the item manager is disabled.
        Run("click Start", "wait 0.1", "background on", "wait 0.5");
        Assert.False(Items.enabled);
        // An exclamation requested while paused is held back: the LeftPlate event shows the right
        // exclamation, and it does not appear yet.
        Scene.SendEvent("Exclamation:LeftPlate");
        Run("wait 0.1");
        Assert.Null(GameObject.Find("RightExclamation"));

        // A tap resumes the items and releases the held exclamation.
        Run("press 0 0", "release", "wait 0.1");
        Assert.True(Items.enabled);
        Assert.NotNull(GameObject.Find("RightExclamation"));

        // PauseGame toggles: sent twice, it disables and then re-enables the items.
        Scene.SendEvent("PauseGame");
        Assert.False(Items.enabled);
        Scene.SendEvent("PauseGame");
        Assert.True(Items.enabled);
    }

    [Fact]
    public void OnlyTheFirstRoundShowsTheTutorial()
    {
        ToRound(false);
        // The tutorial appears between 2.4 and 2.6 s after Start. Items stop while it shows, and
        // the spawn is forced to LeftSpawn1.
        Run("click Start", "wait 2.4");
        Assert.Null(GameObject.Find("TutorialPanel"));
        Run("wait 0.2");
        Assert.NotNull(GameObject.Find("TutorialPanel"));
        Assert.False(Items.enabled);
        Assert.Contains("Override position for tutorial. Using LeftSpawn1", Printed);

        // A single tap dismisses the panel, records that it was seen and resumes the items.
        Run("press 0 0", "release");
        Assert.True(Game.hasSeenTutorial);
        Assert.True(Items.enabled);
        Assert.Null(GameObject.Find("TutorialPanel"));

        // Reloading with the flag set shows the other path: the panel held before Start is gone
        // after it, so later rounds never show it.
        SceneSwitchR.To("Gameplay");
        Run("wait 3");
        TutorialPanel panel = Gameplay.tutorialPanel;
        Run("click Start", "wait 0.1");
        Assert.True(panel == null);
    }

    [Fact]
    public void RestartReplayLeaderboardAndHome()
    {
        ToRound();
        // Restart before Start does nothing, and no restart request is printed.
        Run("click Options", "click Restart", "click CloseOptions", "wait 0.5");
        Assert.DoesNotContain("Request restart", Printed);

        // Mid-round, Restart hides the options, stops spawning, clears the items and resets the
        // time label to 30.
        Run("click Start", "wait 3", "click Options", "click Restart", "wait 1");
        Assert.Contains("Request restart", Printed);
        Assert.False(OptionMenu.Visible);
        Assert.False(Items.isSpawning);
        Assert.Equal(0, Items.transform.childCount);
        Assert.Equal("30", Shown("Time"));

        Run("click Start");
        WaitFor("Show result dialog");
        Run("wait 1");
        // Marking the user signed out makes the leaderboard button sign in again, the run's second
        // sign-in, before it shows the score.
        Social.localUser.authenticated = false;
        Run("click LeaderboardButton");
        Assert.Equal(2, Count(Printed, "[play games] sign-in succeeded"));
        Assert.Contains("[play games] leaderboard LEADERBOARD_ID_NORMAL: " + Shown("Score"), Printed);

        // Play replays the same difficulty and logs the replay. Home after the second result
        // returns to the main menu and unloads gameplay.
        Run("click Play", "wait 1.5");
        Assert.Contains("[analytics] replay difficulty=Normal", Printed);
        Run("click Start");
        WaitFor("Show result dialog", 2);
        Run("wait 1", "click Home", "wait 2");
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Null(GameObject.Find("GameplayScene"));
    }
}
