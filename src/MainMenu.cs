/*
 * Shows the title screen, loads saved progress and handles the menu buttons. Start chooses the
 * title or difficulty panel from a static flag, loads game data, plays menu music after the scene
 * transition and activates Google Play Games on mobile. Play shrinks the title panel and springs
 * in the difficulty panel. Choosing a difficulty stores it on Game and switches to the Gameplay
 * scene, but Hard is refused until unlocked.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;

public class MainMenu : Scene
{
    public Image bgPanel;
    public GameObject mainPanel;
    public GameObject menuPanel;
    public GameObject creditText;

    public PopupDialog creditPanel;
    public PopupDialog settingsPanel;

    /// <summary>
    /// Debug toggle: when set, all PlayerPrefs are deleted before Game.Load, so the session starts
    /// from empty saved data.
    /// </summary>
    [Header("Debug")]
    [SerializeField]
    private bool clearData;

    /// <summary>
    /// Static, so it outlives the scene; when true, the menu opens directly on the difficulty
    /// panel.
    /// </summary>
    public static bool isShowingMenuPanel = false;

    void Start()
    {
        mainPanel.SetActive(!isShowingMenuPanel);
        menuPanel.SetActive(isShowingMenuPanel);

        FennetoTween.AlphaFromTo(creditText.GetComponent<Text>(), 2f, 0f, 1f);

        if (clearData)
        {
            PlayerPrefs.DeleteAll();
        }

        // load persistence
        Game.Load();

        // play bgm after transition is finished
        SceneSwitchR.ExecuteAfterTransition(() =>
        {
            Resound.PlayMusic("BGM_MainMenu_01");

            // Sign-in is offered one second after the music starts, only when the player is
            // neither signed in nor already prompted.
            if (!Game.hasSignedInToPlayServices && !Game.hasPromptedSignIn)
            {
                FennetoTween.DelayedCall(1f, AuthenticateForGooglePlayService);
            }
        });

        InitializeGooglePlayService();
    }

    /// <summary>
    /// After a successful sign-in, the Normal and Hard high scores are fetched and stored on Game
    /// as each callback returns.
    /// </summary>
    private void AuthenticateForGooglePlayService()
    {
        Game.Authenticate(success =>
        {
            if (success)
            {
                Game.GetHighscore(GameDifficulty.Normal, score =>
                {
                    Game.normalHighscore = score;
                });

                Game.GetHighscore(GameDifficulty.Hard, score =>
                {
                    Game.hardHighscore = score;
                });
            }
        });
    }

    /// <summary>
    /// Activation happens only on mobile platforms, and the flag records that it did.
    /// </summary>
    private void InitializeGooglePlayService()
    {
        // Activate the Google Play Games platform
        if(Application.isMobilePlatform)
        {
            PlayGamesPlatform.Activate();
            Game.initializedPlayServices = true;
        }
    }

    private void Update()
    {

    }

    public override void HandleClick(string id, string value)
    {
        switch (id)
        {
            case "Credits":
                {
                    creditPanel.Show();
                    Game.LogEvent("view_credits");
                    break;
                }

            case "StarButton":
                {
                    settingsPanel.ToggleShow();
                    if (settingsPanel.IsShown)
                    {
                        Game.LogEvent("view_settings");
                    }
                    break;
                }

            case "play":
                {
                    ShowDifficultySelect();
                    break;
                }

            case "difficulty":
                {
                    // value is the button's difficulty name parsed into GameDifficulty. A locked
                    // Hard choice returns without changing scenes.
                    GameDifficulty difficulty = value.ToEnum<GameDifficulty>();

                    if (difficulty == GameDifficulty.Hard && Game.unlockedHard == 0)
                    {
                        return;
                    }

                    Game.selectedDifficulty = difficulty;
                    Debug.Log("Selected difficulty: " + Game.selectedDifficulty);
                    SceneSwitchR.To("Gameplay");
                    break;
                }
        }
    }

    public override void OnEvent(string name)
    {
    }

    /// <summary>
    /// The menu panel is set to x scale 0 and springs to 1 only after the main panel has shrunk to
    /// 0, so the two never show at full width together. Players who already unlocked Hard have the
    /// Hardcore achievement reported again each time.
    /// </summary>
    private void ShowDifficultySelect()
    {
        // hide main menu and zoom it to x scale
        // show difficulty menu

        FennetoTween.ScaleTo(mainPanel, 0.3f, "x:0")
            .OnComplete = () =>
            {
                menuPanel.transform.localScale = new Vector3(0, 1, 1);
                FennetoTween.ScaleTo(menuPanel, 0.5f, "x:1", "ease:spring");

                // add a blackout overlay
                FennetoTween.AlphaTo(bgPanel, 0.5f, 0.3f);

                Show(menuPanel);

                if (Game.unlockedHard >= 1)
                {
                    Game.UnlockAchievement(GameAchievements.Hardcore);
                }
            };
    }
}
