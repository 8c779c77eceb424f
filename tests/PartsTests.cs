/*
 * Exercises components and services outside a full round. Each test builds or loads only what it
 * needs, sets statics or flags directly, and then checks state or printed lines after stepping
 * frames with wait commands.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PartsTests : GameTest
{
    [Fact]
    public void ProgressIsSavedAndLoadedOnceARun()
    {
        // Every saved field gets a distinct value, so the tuple comparison catches any two fields
        // swapped on load.
        Game.unlockedHard = 1;
        Game.level = 2;
        Game.exp = 9;
        Game.normalPlayCount = 3;
        Game.hardPlayCount = 4;
        Game.normalHighscore = 5;
        Game.hardHighscore = 6;
        Game.hasSeenTutorial = Game.hasPromptedSignIn = true;
        Game.Save();

        NewRun();
        Game.Load();
        Assert.Equal((1, 2, 9, 3, 4, 5, 6), (Game.unlockedHard, Game.level, Game.exp, Game.normalPlayCount, Game.hardPlayCount, Game.normalHighscore, Game.hardHighscore));
        Assert.True(Game.hasSeenTutorial && Game.hasPromptedSignIn);
        // Load takes effect once per run: a later Load ignores the changed pref and keeps level 2.
        PlayerPrefs.SetInt("level", 8);
        Game.Load();
        Assert.Equal(2, Game.level);

        // With the prefs deleted and a fresh run, Load leaves a level set beforehand at 3 and the
        // tutorial flag false.
        PlayerPrefs.DeleteAll();
        NewRun();
        Game.level = 3;
        Game.Load();
        Assert.Equal(3, Game.level);
        Assert.False(Game.hasSeenTutorial);
    }

    [Fact]
    public void PlayGamesAndAnalyticsReportOnlyOnAPhoneAndAfterSignIn()
    {
        // Off a phone, nothing is reported even while signed in.
        Application.isMobilePlatform = false;
        Game.hasSignedInToPlayServices = true;
        Game.LogEvent("menu", "p", "v");
        Game.UnlockAchievement(GameAchievements.HighFive);
        Assert.DoesNotContain("menu", Printed);
        Assert.DoesNotContain("HIGH_FIVE", Printed);

        Application.isMobilePlatform = true;
        Game.LogEvent("menu", "p", "v");
        Game.LogScreen("Shop");
        Assert.Contains("[analytics] menu p=v", Printed);
        Assert.Contains("[analytics] screen Shop", Printed);
        // On a phone, analytics report without sign-in, but achievements still need it.
        Game.hasSignedInToPlayServices = false;
        Game.UnlockAchievement(GameAchievements.HighFive);
        Assert.DoesNotContain("HIGH_FIVE", Printed);

        // A refused sign-in reports false to the callback and marks the prompt as shown. The
        // leaderboard and achievement views then show nothing.
        Social.refuseSignIn = true;
        bool? signedIn = null;
        Game.Authenticate(ok => signedIn = ok);
        Game.ShowLeaderboard(GameDifficulty.Hard);
        Game.ShowAchievements();
        Assert.False(signedIn);
        Assert.True(Game.hasPromptedSignIn);
        Assert.DoesNotContain("achievements:", Printed);

        // ShowAchievements signs in first when needed, and after that everything reports. An
        // unlock records progress 100, an increment adds its 2, and GetHighscore reads back the
        // submitted 12.
        Social.refuseSignIn = false;
        Game.ShowAchievements();
        Assert.True(Game.hasSignedInToPlayServices);
        Assert.Contains("[play games] achievements:", Printed);
        Game.UnlockAchievement(GameAchievements.HighFive);
        Game.IncrementAchievement(GameAchievements.LevelUp, 2);
        Game.SubmitScore(12, GameDifficulty.Hard);
        int best = -1;
        Game.GetHighscore(GameDifficulty.Hard, score => best = score);
        Assert.Equal(12, best);
        Assert.Equal(100, Social.achievements["ACHIEVEMENT_ID_HIGH_FIVE"]);
        Assert.Equal(2, Social.achievements["ACHIEVEMENT_ID_LEVEL_UP"]);
        Game.ShowLeaderboard(GameDifficulty.Hard);
        Assert.Contains("[play games] leaderboard LEADERBOARD_ID_HARD: 12", Printed);
    }

    [Fact]
    public void TheExpressionRevertsToNormalAndTheHandsCycle()
    {
        SceneManager.LoadScene("Gameplay");
        Run("wait 2.5");
        Character character = Find<Character>("Character");
        Image face = Find<Image>("Expression");

        // Setting SAD first shows that a new expression restarts its timer: HAPPY is still up a
        // second later and back to normal by 1.7 s.
        character.SetExpression(CharacterExpression.SAD);
        Run("wait 1");
        character.SetExpression(CharacterExpression.HAPPY);
        Run("wait 1");
        Assert.Equal("FaceHappy", face.sprite.name);
        Run("wait 0.7");
        Assert.Equal("FaceNormal", face.sprite.name);

        // The first hand command puts RightHand in and moves RightPlate to x -150. The second
        // takes it out again, leaving both hands out.
        Run("hand RightHand");
        Assert.Equal("HandIn", Find<Image>("RightHand").sprite.name);
        Assert.Equal(-150, Find<Transform>("RightPlate").position.x);
        Run("hand RightHand");
        Assert.Equal("HandOut", Find<Image>("RightHand").sprite.name);
        Assert.Equal("HandOut", Find<Image>("LeftHand").sprite.name);
    }

    [Fact]
    public void TheClickEffectFollowsThePointerAndOnlyTheFirstIsKept()
    {
        GameObject effect = GameObject.Find("ClickEffect");
        // The click effect plays at the pointer's position while pressed and stops on release.
        Run("press 10 20");
        Assert.True(effect.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal((10f, 20f), (effect.transform.position.x, effect.transform.position.y));
        Run("release");
        Assert.False(effect.GetComponent<ParticleSystem>().isPlaying);

        // Loading scenes back and forth keeps the first click effect, and only one click canvas
        // with a single child remains.
        SceneManager.LoadScene("Gameplay");
        SceneManager.LoadScene("MainMenu");
        Run("wait 0.1");
        Assert.Same(effect, GameObject.Find("ClickEffect"));
        Assert.Single(Engine.Roots, o => o.name == "ClickCanvas" && o.transform.childCount == 1);
    }

    [Fact]
    public void TheDropAreaHoldsTheLastObjectToEnterUntilItLeaves()
    {
        // A bare object with a 100×50 rect is used. The Reset message makes DropArea add a
        // kinematic body and a trigger collider sized to the rect's height.
        GameObject area = new GameObject("Area");
        ((RectTransform)area.transform).rect = new Rect(0, 0, 100, 50);
        DropArea drop = area.AddComponent<DropArea>();
        area.SendMessage("Reset");
        Assert.True(area.GetComponent<Rigidbody2D>().isKinematic);
        Assert.True(area.GetComponent<BoxCollider2D>().isTrigger);
        Assert.Equal(50, area.GetComponent<BoxCollider2D>().size.y);

        var events = new List<string>();
        drop.OnEnter = o => events.Add("enter " + o.name);
        drop.OnLeave = o => events.Add("leave " + o.name);
        GameObject a = new GameObject("A"), b = new GameObject("B");
        a.AddComponent<BoxCollider2D>();
        b.AddComponent<BoxCollider2D>();
        a.transform.position = b.transform.position = new Vector3(500, 0, 0);

        // Each 0.02 s wait lets physics run so that enter and leave fire. B enters after A and
        // becomes current, A leaving does not clear it, and B leaving does.
        a.transform.position = Vector3.zero;
        Run("wait 0.02");
        b.transform.position = Vector3.zero;
        Run("wait 0.02");
        Assert.Same(b, drop.CurrentGameObject);
        a.transform.position = new Vector3(500, 0, 0);
        Run("wait 0.02");
        Assert.Same(b, drop.CurrentGameObject);
        b.transform.position = new Vector3(500, 0, 0);
        Run("wait 0.02");
        Assert.Null(drop.CurrentGameObject);
        Assert.Equal(new[] { "enter A", "enter B", "leave A", "leave B" }, events);
    }

    [Fact]
    public void TheTransitionScreenCyclesItsTextAndDropsItsToppings()
    {
        // Instantiating the prefab on its own runs the loading animation without any scene change.
        GameObject screen = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Transition"));
        Text text = Find<Text>("LoadingText");
        LoadingIcon icon = Find<LoadingIcon>("LoadingIcon");
        Assert.Same(icon.transform, icon.topping1.transform.parent);

        // At 0.3 s the first topping is partway down and partly faded, and the second has not
        // appeared yet.
        Run("wait 0.3");
        Assert.True(icon.topping1.gameObject.activeSelf);
        Assert.False(icon.topping2.gameObject.activeSelf);
        Assert.InRange(icon.topping1.transform.localPosition.y, 1, 49);
        Assert.InRange(icon.topping1.GetComponent<Image>().color.a, 0.01f, 0.99f);

        var texts = new List<string> { text.text };
        // 150 frames are stepped and each change of the text is recorded. The dots grow to three
        // and wrap, and by the end the second topping has landed fully opaque.
        for (int i = 0; i < 150; i++)
        {
            Engine.Step(Host.Frame);
            if (texts.Last() != text.text) texts.Add(text.text);
        }
        Assert.Equal(new[] { "Loading", "Loading.", "Loading..", "Loading...", "Loading", "Loading." }, texts.Take(6));
        Assert.Equal(0, icon.topping2.transform.localPosition.y);
        Assert.Equal(1, icon.topping2.GetComponent<Image>().color.a);
    }

    [Fact]
    public void GetTextClampsLanguageAndIndexAndUnescapes()
    {
        // Two languages are appended to the loaded inventory: language 0 with two texts and
        // language 1 with one.
        TextInventory texts = Resources.Load<TextInventory>("Texts");
        texts.languageList.Add(new TextInventory.LanguageText { textList = { "Hello\\nworld", "Bye" } });
        texts.languageList.Add(new TextInventory.LanguageText { textList = { "Halo" } });

        // Indexes are clamped. -1 gives the first text, with its backslash-n turned into a
        // newline, and 9 gives the last. GetText(1, 1) asks for index 1 in a one-text language and
        // gets "Halo". Selected language 5 clamps to language 1, while an explicit language 0
        // still reads "Bye".
        Assert.Equal("Hello\nworld", texts.GetText(-1));
        Assert.Equal("Bye", texts.GetText(9));
        Assert.Equal("Halo", texts.GetText(1, 1));
        TextInventory.selectedLanguage = 5;
        Assert.Equal("Halo", texts.GetText(0));
        Assert.Equal("Bye", texts.GetText(1, 0));
    }

    [Fact]
    public void ASettingIsPushedOnceThenTheManagerWritesBackInEditMode()
    {
        ItemManagerSetting setting = Resources.Load<ItemManagerSetting>("Data/EasySetting");
        Assert.Equal("Easy", setting.type);
        setting.speed = 5;
        setting.stackLevel = 6;
        // With isPlaying false the manager runs as in edit mode. Its first frame pushes the
        // setting's 5 and 6 into it, and later frames write its speed back to the setting.
        Application.isPlaying = false;
        ItemManager manager = new GameObject("Manager").AddComponent<ItemManager>();
        manager.setting = setting;

        Run("wait 0.02");
        Assert.Equal((5f, 6), (manager.speed, manager.stackLevel));
        manager.speed = 7;
        Run("wait 0.02");
        Assert.Equal(7, setting.speed);

        // Switching settings pushes the new one's values, 2 and 1, and leaves the old asset at 7.
        manager.setting = Resources.Load<ItemManagerSetting>("Data/OtherSetting");
        Run("wait 0.02");
        Assert.Equal((2f, 1), (manager.speed, manager.stackLevel));
        Assert.Equal(7, setting.speed);
    }

    [Fact]
    public void AnimationEventsInvokeTheirCallbacks()
    {
        // Sending OnStartAnimation and OnCompleteAnimation by name invokes the matching
        // UnityEvents, in the order sent.
        AnimationEvent events = new GameObject("Animated").AddComponent<AnimationEvent>();
        events.onStart = new UnityEvent();
        events.onComplete = new UnityEvent();
        var calls = new List<string>();
        events.onStart.AddListener(() => calls.Add("start"));
        events.onComplete.AddListener(() => calls.Add("complete"));

        Run("send Animated OnStartAnimation", "send Animated OnCompleteAnimation");
        Assert.Equal(new[] { "start", "complete" }, calls);
    }
}
