/*
 * Runs one gameplay round. The startup dialog resets the difficulty settings, score and clock. The
 * Start click opens the shop and turns on spawning in ItemManager, and FixedUpdate counts the
 * clock down once per second. ItemSequence sends string events such as "CollideWithPlate:<plate>"
 * or "CompleteSequence:<plate>:<True|False>" to OnEvent, and these drive score, exp, voices, mark
 * icons and the character's face. The round ends only when a sequence completes with two or fewer
 * seconds left. Pausing, whether from the option menu, app suspension, the tutorial or a PauseGame
 * event, goes through GamePaused, which disables the item manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameplayScene : Scene
{
    public Character character;
    public ItemManager itemManager;

    public MarkIcon rightMark;
    public MarkIcon leftMark;

    public Text counterText;
    public Text timerText;
    
    public ResultDialog resultDialog;
    public StartupDialog startupDialog;
    public UnlockDialog unlockDialog;

    public GameObject pauseOverlay;
    public GameObject rightExclamation;
    public GameObject leftExclamation;

    public ItemManagerSetting normalSetting;
    public ItemManagerSetting hardSetting;

    [Tooltip("Increase item fall speed every n score")]
    public int speedBorder = 5;
    public int stackLimit = 30;

    public TutorialPanel tutorialPanel;
    
    /// <summary>
    /// True from OpenShop until the clock reaches zero or a restart. It guards OpenShop and
    /// RestartGame against running twice and gates the countdown in FixedUpdate.
    /// </summary>
    private bool isOpen;
    private bool _paused;
    private int _score;
    private int _time;
    /// <summary>
    /// Fraction of a second gathered in FixedUpdate, set back to zero each time a whole second is
    /// taken off GameTime.
    /// </summary>
    private float timeElapsed;
    /// <summary>
    /// The difficulty setting's speed, restored by OpenShop so that the speed-ups earned by score
    /// start over each round.
    /// </summary>
    private float baseSpeed = 1f;
    /// <summary>
    /// Score at which the next speed and stack step happens. It moves up by speedBorder after each
    /// step.
    /// </summary>
    private int nextBorder;

    private int exp;

    /// <summary>
    /// Seconds left before PlayVoice may play another voice line, counted down in Update.
    /// </summary>
    private float voiceTimeout;

    /// <summary>
    /// Exclamation marks requested while paused. They are shown on the next assignment to
    /// GamePaused.
    /// </summary>
    private List<GameObject> targetExclamation = new List<GameObject>();

    /// <summary>
    /// Writing this disables the item manager while paused, so its Update, which moves items and
    /// runs the spawn timers, stops. Queued exclamations are flushed on every assignment, not only
    /// on unpause.
    /// </summary>
    private bool GamePaused
    {
        get
        {
            return _paused;
        }
        set
        {
            _paused = value;
            itemManager.enabled = !_paused;

            if (targetExclamation.Count > 0)
            {
                ShowExclamation(targetExclamation.ToArray());
                targetExclamation.Clear();
            }
        }
    }

    private int GameTime
    {
        get
        {
            return _time;
        }
        set
        {
            _time = value;
            timerText.text = _time.ToString();
        }
    }

    /// <summary>
    /// Every assignment, including the reset to zero, refreshes the counter text and checks for a
    /// difficulty step.
    /// </summary>
    private int Score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
            counterText.text = _score.ToString();

            UpdateGameParameters();
        }
    }

    /// <summary>
    /// Steps at most once per call, which is enough because score rises one point at a time. With
    /// speedBorder 5: at score 5, speed and stackLevel each go up by one and nextBorder becomes 10.
    /// stackLevel is capped at stackLimit, so with 30 it never passes 30.
    /// </summary>
    private void UpdateGameParameters()
    {
        if (Score >= nextBorder)
        {
            itemManager.speed += 1;
            itemManager.stackLevel += 1;

            if(itemManager.stackLevel > stackLimit)
            {
                itemManager.stackLevel = stackLimit;
            }

            nextBorder += speedBorder;
        }
    }

    /// <summary>
    /// Applies the selected difficulty's setting to the item manager; any other difficulty value
    /// leaves the current setting. The first speed-up is then due at speedBorder points, and
    /// baseSpeed keeps the setting's speed for OpenShop.
    /// </summary>
    private void ResetGameParameter()
    {
        switch (Game.selectedDifficulty)
        {
            case GameDifficulty.Normal:
                itemManager.ApplySetting(normalSetting);
                break;
            case GameDifficulty.Hard:
                itemManager.ApplySetting(hardSetting);
                break;
        }

        nextBorder = speedBorder;
        baseSpeed = itemManager.setting.speed;
    }

    /// <summary>
    /// All three dialogs are activated and the overlays hidden before the startup dialog appears
    /// after the scene transition. The option-menu subscription is removed again in OnDestroy.
    /// </summary>
    private void Start()
    {
        Show(startupDialog.gameObject, resultDialog.gameObject, unlockDialog.gameObject);

        Hide(pauseOverlay, leftExclamation, rightExclamation, tutorialPanel.gameObject);
        Game.LogEvent("play", "difficulty", Game.selectedDifficulty.ToString());
        SceneSwitchR.ExecuteAfterTransition(ShowStartupDialog);
        OptionMenu.OnStateChanged += OptionMenu_OnStateChanged;
    }

    private void ShowStartupDialog()
    {
        Resound.PlaySFX("uc sorosoro");
        FennetoTween.DelayedCall(0.7f, ShowHappyFace);

        // This must run before Score = 0. That assignment calls UpdateGameParameters, and if
        // nextBorder were still 0, the test 0 >= 0 would raise speed and stack level at once.
        ResetGameParameter();

        Score = 0;
        // The clock starts at the shop's open time and is passed to the startup dialog.
        GameTime = Game.ShopOpenTime;
        startupDialog.Show(Game.selectedDifficulty, GameTime);

        Resound.StopMusic(0f);
        Resound.PlaySFX("start_jingle");
    }

    /// <summary>
    /// Each branch acts only on a real change of pause state, so repeated notifications do not
    /// replay the overlay fade.
    /// </summary>
    private void OptionMenu_OnStateChanged(bool showMenu)
    {
        if(showMenu)
        {
            // show overlay
            if (!GamePaused)
            {
                GamePaused = true;
                Show(pauseOverlay);
                FennetoTween.AlphaFromTo(pauseOverlay.GetComponent<Image>(), 0.5f, 0f, 0.3f);
            }
        }
        else
        {
            // hide overlay
            if(GamePaused)
            {
                GamePaused = false;
                HidePauseOverlay();
            }
        }
    }

    /// <summary>
    /// The overlay is deactivated only after the fade completes, so it stays visible while fading.
    /// </summary>
    private void HidePauseOverlay()
    {
        FennetoTween.AlphaTo(pauseOverlay.GetComponent<Image>(), 0.5f, 0f)
            .OnComplete = () =>
            {
                Hide(pauseOverlay);
            };
    }

    /// <summary>
    /// Guarded by isOpen, so a second Start click during a round does nothing. Resets score and
    /// exp, restores baseSpeed and turns spawning on; ItemManager starts the first pair of
    /// sequences on its next Update.
    /// </summary>
    private void OpenShop()
    {
        if (!isOpen)
        {
            Score = 0;
            itemManager.speed = baseSpeed;
            itemManager.isSpawning = true;

            exp = 0;

            isOpen = true;
            Resound.PlaySFX("uc ikkuyo");

            ShowHappyFace();

            // First-time players get the tutorial after 2.5 seconds. Returning players have the
            // panel destroyed and the field nulled, and the null check keeps later rounds from
            // destroying it again.
            if (!Game.hasSeenTutorial)
            {
                FennetoTween.DelayedCall(2.5f, ShowTutorial);
            }
            else
            {
                if(tutorialPanel != null)
                {
                    // remove tutor panel because player has played the game before
                    Destroy(tutorialPanel.gameObject);
                    tutorialPanel = null;
                }
            }

            Resound.StopMusic(0f);

            // play gameplay song after gameplay_start SFX finished playing
            // PlaySFX returns duration of track
            FennetoTween.DelayedCall(Resound.PlaySFX("gameplay_start"), () =>
            {
                Resound.PlayMusic("gameplay_loop");
            });
        }
    }

    /// <summary>
    /// The happy face lasts 1.3 seconds, then returns to normal even if another expression was set
    /// in between.
    /// </summary>
    private void ShowHappyFace()
    {
        character.SetExpression(CharacterExpression.HAPPY);

        FennetoTween.DelayedCall(1.3f, () =>
        {
            character.SetExpression(CharacterExpression.NORMAL);
        });
    }

    /// <summary>
    /// Pauses first so items stop moving while the tutorial is up; the CompleteTutorial event
    /// unpauses.
    /// </summary>
    private void ShowTutorial()
    {
        GamePaused = true;
        Show(tutorialPanel.gameObject);
        tutorialPanel.Show();
    }

    /// <summary>
    /// When the app is suspended mid-round, the pause overlay opens as if the option menu had been
    /// shown. Nothing happens on resume.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if(isOpen)
            {
                OptionMenu_OnStateChanged(true);
            }
        }
    }

    private void Update()
    {
        // While the overlay is showing and the option menu is closed, as after an app pause,
        // releasing the primary mouse button resumes the game.
        if (pauseOverlay.activeInHierarchy && !OptionMenu.IsShowing)
        {
            if (Input.GetMouseButtonUp(0))
            {
                OptionMenu_OnStateChanged(false);
            }
        }

        if(voiceTimeout > 0)
        {
            voiceTimeout -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Counts down in fixed steps. With a 0.02 s fixed step, 50 steps reach one second and take one
    /// off GameTime, and timeElapsed then restarts from 0. Reaching 0 closes the shop, but spawning
    /// stops only in OnEvent.
    /// </summary>
    private void FixedUpdate()
    {
        if (isOpen)
        {
            if (!GamePaused)
            {
                // decrease time by one sec
                timeElapsed += Time.fixedDeltaTime;
                if (timeElapsed >= 1)
                {
                    if (GameTime > 0)
                    {
                        GameTime--;
                        if (GameTime <= 0)
                        {
                            isOpen = false;
                            Debug.Log("Time is up");
                        }
                    }

                    timeElapsed = 0;
                }
            }
        }
    }

    /// <summary>
    /// Ids that match no case are ignored.
    /// </summary>
    public override void HandleClick(string id, string value)
    {
        switch (id)
        {
            case "LeaderboardButton":
                {
                    Game.ShowLeaderboard(Game.selectedDifficulty);
                    break;
                }

            case "CloseUnlockDialog":
                {
                    unlockDialog.Hide();
                    break;
                }

            // Replay: hides the result and, after half a second, runs the same startup as on first
            // entering the scene.
            case "Play":
                {
                    resultDialog.Hide();

                    FennetoTween.DelayedCall(0.5f, ShowStartupDialog);
                    Game.LogEvent("replay", "difficulty", Game.selectedDifficulty.ToString());
                    break;
                }

            case "Start":
                {
                    OpenShop();
                    break;
                }

            case "Home":
                {
                    Game.LogEvent("back_to_home");
                    BackToHome();
                    break;
                }
        }
    }

    private void BackToHome()
    {
        SceneSwitchR.To("MainMenu");
    }

    /// <summary>
    /// Each event name starts with its kind and may carry the plate name after a colon, as sent by
    /// ItemSequence.
    /// </summary>
    public override void OnEvent(string name)
    {
        if (name.StartsWith("Exclamation"))
        {
            // Sides are mirrored: a name containing "left" blinks rightExclamation and any other
            // name blinks leftExclamation. This matches ItemManager pairing leftSequence with
            // character.rightPlate.
            GameObject exclamationTarget = name.ToLower().Contains("left") ? rightExclamation : leftExclamation;

            // While paused, the blink is queued and played when GamePaused is next assigned.
            if (GamePaused)
            {
                targetExclamation.Add(exclamationTarget);
            }
            else
            {
                ShowExclamation(exclamationTarget);
            }
        }
        else if (name.StartsWith("CollideWithPlate"))
        {
            // Every catch except a sequence's final item lands here. Each adds one point and exp,
            // with a voice at most once per second.
            PlayVoice("uc yo", "uc ta", "uc gya", "uc ya", "uc oopsie");
            // GetMarkIcon mirrors the side the same way as the exclamations.
            GetMarkIcon(name).ShowGoodSign();
            character.SetExpression(CharacterExpression.HAPPY);

            MarkGoodCatch();

            Score++;
        }
        else if (name.StartsWith("CompleteSequence"))
        {
            // The suffix is the bool from ItemSequence, printed as True or False. A sequence is
            // complete only when none of its items went off the plate.
            bool isComplete = name.Contains("True");
            if (isComplete)
            {
                Score++;
            }

            // Passing isComplete as playSFX means a failed stack plays the wrong sound instead of
            // the pickup sound.
            MarkGoodCatch(isComplete);

            if (!isComplete)
            {
                Resound.PlaySFX("wrong");
                PlayVoice("uc uwa", "uc humm");
            }
            else
            {
                PlayVoice("uc iine", "uc yatta", "uc itadaki");
            }

            GetMarkIcon(name).Show(isComplete);
            character.SetExpression(isComplete ? CharacterExpression.BIG_SMILE : CharacterExpression.SAD);

            // This is how the round ends. Once the clock shows 2 or less, the first completed
            // sequence stops spawning and opens the result two seconds later. The isSpawning check
            // keeps the other side's completion from scheduling a second dialog. For example, a
            // stack finished with 5 seconds left is followed by a new pair, and the round ends on
            // a completion after the clock reaches 2.
            if (GameTime <= 2)
            {
                if(itemManager.isSpawning)
                {
                    itemManager.isSpawning = false;
                    FennetoTween.DelayedCall(2, ShowResultDialog);
                }
            }
        }
        else
        {
            switch (name)
            {
                case "Restart":
                    {
                        RestartGame();
                        break;
                    }

                // Nulling the field stops OpenShop from destroying the panel in later rounds, and
                // unpausing releases the pause set by ShowTutorial.
                case "CompleteTutorial":
                    {
                        Game.hasSeenTutorial = true;
                        tutorialPanel = null;
                        GamePaused = false;
                        break;
                    }

                case "PauseGame":
                    {
                        GamePaused = !GamePaused;
                        break;
                    }

                case "OutOfPlate":
                    {
                        Resound.PlaySFX(GameUtil.GetRandomFrom("uc ukh", "uc uhu"));
                        character.SetExpression(CharacterExpression.SURPRISED);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Static and params, so the paused queue can be flushed in one call. Each target blinks, then
    /// is hidden half a second after the blink ends. The per-iteration local gives each closure its
    /// own target.
    /// </summary>
    private static void ShowExclamation(params GameObject[] targetList)
    {
        for(int i = 0; i < targetList.Length; i++)
        {
            GameObject target = targetList[i];

            FennetoTween.Blink(target, 1f, 7).OnComplete = () =>
            {
                FennetoTween.DelayedCall(0.5f, () =>
                {
                    target.SetActive(false);
                });
            };
        }
    }

    /// <summary>
    /// Ignored unless a round is running. Clearing isOpen lets the next Start click run OpenShop
    /// again. itemManager.Restart stops spawning and clears both sequences before the startup
    /// dialog resets score and settings.
    /// </summary>
    private void RestartGame()
    {
        if (!isOpen) return;

        Debug.Log("Request restart");
        isOpen = false;
        OptionMenu.Instance.HideOptions();

        itemManager.Restart();

        ShowStartupDialog();
    }

    /// <summary>
    /// Plays one random clip from the list, then blocks voices for one second. Calls inside that
    /// second are dropped, not queued.
    /// </summary>
    private void PlayVoice(params string[] voiceList)
    {
        if (voiceTimeout <= 0)
        {
            voiceTimeout = 1f;
            Resound.PlaySFX(GameUtil.GetRandomFrom(voiceList));
        }
    }

    private void MarkGoodCatch(bool playSFX = true)
    {
        // Every call gives the exp increment, whether or not it plays the sound, so a failed stack
        // also earns exp.
        exp += Game.expIncrementValue;

        if (playSFX)
        {
            Resound.PlaySFX("pickup");
        }
    }

    /// <summary>
    /// Scheduled from OnEvent at the end of a round. It counts the play, shows score and exp, may
    /// unlock Hard, reports the bedtime achievement for the difficulty played and saves.
    /// </summary>
    private void ShowResultDialog()
    {
        Debug.Log("Show result dialog");

        Game.PlayCount++;

        Resound.FadeInSFX("gameplay_end");
        Resound.FadeOutMusic();

        resultDialog.Show(Score, exp);

        string unlockedDiff = string.Empty;
        if (Game.selectedDifficulty == GameDifficulty.Normal)
        {
            // Hard mode unlocks once, at the end of a Normal round when normalPlayCount has
            // reached the required count; unlockedHard guards against repeating it.
            if (Game.normalPlayCount >= Game.playCountRequiredToUnlockHard)
            {
                if (Game.unlockedHard == 0)
                {
                    unlockedDiff = GameDifficulty.Hard.ToString();
                    Game.unlockedHard = 1;
                    Game.UnlockAchievement(GameAchievements.Hardcore);
                }
            }
        }

        // The unlock dialog waits 4 seconds, so it follows the result dialog rather than appearing
        // together with it.
        if (unlockedDiff != string.Empty)
        {
            FennetoTween.DelayedCall(4f, () =>
            {
                unlockDialog.Show(unlockedDiff);
            });
        }

        Game.IncrementAchievement
        (
            Game.selectedDifficulty == GameDifficulty.Normal ?
            GameAchievements.BedtimeNormal : GameAchievements.BedtimeHard,
            1
        );

        Resound.PlaySFX(GameUtil.GetRandomFrom
        (
            "uc yoshzenkai", "uc yoshkorede", "uc mottoasobu"
        ));

        // Saves after PlayCount and any unlock change, so both persist.
        Game.Save();
    }

    /// <summary>
    /// A name containing "right" maps to leftMark and anything else to rightMark, the same
    /// mirroring as the exclamations.
    /// </summary>
    private MarkIcon GetMarkIcon(string name)
    {
        return name.ToLower().Contains("right") ? leftMark : rightMark;
    }

    /// <summary>
    /// Unsubscribes from the static option-menu event so it stops calling into a destroyed scene.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        OptionMenu.OnStateChanged -= OptionMenu_OnStateChanged;
    }
}
