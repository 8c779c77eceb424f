/*
 * Checks the main menu from launch: the intro state, the Play Games sign-in offer, the credits and
 * settings popups, the difficulty menu and the Hard lock. Since GameTest's constructor already
 * starts the host, each test sets statics or service data first and then waits for the menu to
 * play out. Results are read from objects, printed lines and Game's statics.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void LaunchShowsTheMainPanelPlaysAndOffersSignIn()
    {
        // A best score seeded on the Normal leaderboard shows that sign-in at launch pulls it into
        // the local highscore as 7.
        Social.bestScores["LEADERBOARD_ID_NORMAL"] = 7;
        Run("wait 3");

        Assert.NotNull(GameObject.Find("MainPanel"));
        Assert.Null(GameObject.Find("MenuPanel"));
        Assert.Equal(0, Find<Image>("Background").color.a);
        Assert.Equal(1, Find<Text>("CreditText").color.a, 2);
        Assert.True(Find<Transform>("Title").localScale.y > 1);
        // The play counts are logged once per launch.
        Assert.Equal(1, Count(Printed, "Normal PlayCount"));
        Assert.Contains("[sound] fall", Printed);
        Assert.Contains("[sound] BGM_MainMenu_01 (loop)", Printed);
        Assert.Contains("[play games] activated", Printed);
        Assert.Contains("[play games] sign-in succeeded", Printed);
        Assert.Equal(7, Game.normalHighscore);
        Assert.True(Game.hasPromptedSignIn);
    }

    [Fact]
    public void NoSignInIsOfferedOnceAsked()
    {
        // Saving the flag and then calling NewRun and Host.Start makes launch read it back from
        // prefs, as a later run of the game would.
        Game.hasPromptedSignIn = true;
        Game.Save();
        NewRun();
        Host.Start();
        Run("wait 3");

        Assert.DoesNotContain("sign-in", Printed);
    }

    [Fact]
    public void CreditsAndSettingsDialogsOpenAndClose()
    {
        PopupDialog credits = Find<PopupDialog>("CreditsDialog");
        bool closed = false;
        // onClose is set before the dialog opens, so the test can see when the close animation
        // ends.
        credits.onClose = () => closed = true;

        Run("wait 0.1", "click Credits", "wait 0.2");
        Assert.True(credits.box.activeSelf);
        // The close button appears later than the box. After a second, both have scaled to 1.
        Assert.False(credits.closeButton.activeSelf);
        Run("wait 1");
        Assert.Equal(1, credits.box.transform.localScale.x, 3);
        Assert.Equal(1, credits.closeButton.transform.localScale.x, 3);

        // Closing takes between 0.4 and 1 s. The box stays active until then, and onClose waits
        // for the end.
        Run("click CloseCredits", "wait 0.4");
        Assert.True(credits.box.activeSelf);
        Assert.False(closed);
        Run("wait 0.6");
        Assert.False(credits.box.activeSelf);
        Assert.True(closed);

        // The star button opens the settings dialog and closes it again.
        Run("click StarButton", "wait 1");
        Assert.True(Find<PopupDialog>("SettingsDialog").IsShown);
        Run("click StarButton", "wait 1");
        Assert.False(Find<PopupDialog>("SettingsDialog").IsShown);
        Assert.Contains("[analytics] view_credits", Printed);
        Assert.Contains("[analytics] view_settings", Printed);
    }

    [Fact]
    public void PlayShowsTheDifficultiesAndHardIsRefusedWhileLocked()
    {
        Run("wait 0.1", "click play", "wait 0.1");
        // At 0.1 s the main panel is shrinking. By 1.6 s it is gone, the menu panel is full size,
        // the background is at alpha 0.3, and Hard sits 200 units below Normal.
        Assert.InRange(Find<Transform>("MainPanel").localScale.x, 0.1f, 0.9f);
        Run("wait 1.5");
        Assert.Equal(0, Find<Transform>("MainPanel").localScale.x);
        Assert.Equal(1, Find<Transform>("MenuPanel").localScale.x, 3);
        Assert.Equal(0.3f, Find<Image>("Background").color.a, 3);
        Assert.Equal(0, Find<Transform>("Hard").localPosition.y - Find<Transform>("Normal").localPosition.y + 200, 3);

        // While Hard is locked, clicking it leaves the menu in place and shows the lock icon.
        Run("click Hard", "wait 2");
        Assert.Null(GameObject.Find("GameplayScene"));
        Assert.NotNull(GameObject.Find("LockIcon"));

        // Normal shows the transition screen until the gameplay scene has loaded.
        Run("click Normal", "wait 0.3");
        Assert.Equal(1, Count(Printed, "Selected difficulty: Normal"));
        Assert.NotNull(GameObject.Find("Transition"));
        Run("wait 2");
        Assert.NotNull(GameObject.Find("GameplayScene"));
        Assert.Null(GameObject.Find("Transition"));
    }

    [Fact]
    public void TheLockIconAnimatesAwayOnceAfterTheUnlock()
    {
        // With unlockedHard at 1, opening the menu plays the lock fade, raises the value to 2 and
        // shows Hard in white.
        Game.unlockedHard = 1;
        Run("wait 0.1", "click play", "wait 3");
        Assert.Equal(2, Game.unlockedHard);
        Assert.Equal(0, Find<Image>("LockIcon").color.a);
        Assert.Equal(Color.white.g, Find<Image>("Hard").color.g);

        // At 2 the next menu has no lock icon at all, and Hard starts a round.
        SceneSwitchR.To("MainMenu");
        Run("wait 2", "click play", "wait 0.5");
        Assert.NotNull(GameObject.Find("Hard"));
        Assert.Null(GameObject.Find("LockIcon"));
        Run("click Hard", "wait 2");
        Assert.NotNull(GameObject.Find("GameplayScene"));
        Assert.Equal(GameDifficulty.Hard, Game.selectedDifficulty);
    }
}
