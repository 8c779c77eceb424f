// The host's part of Unity for this game: it builds the two scenes and the prefabs as their files
// would, with the game's fields and buttons wired, runs the frames and takes the player's input,
// one command a line (see ../shared/JOBS.md and the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Each simulated frame advances the engine by 0.02 seconds, and press, release, wait and Start
    /// all step in this unit.
    /// </summary>
    public const float Frame = 0.02f;

    // The x of each plate's two lanes; each side's spawn points stand high above them.
    private static readonly Dictionary<string, float[]> lanes = new Dictionary<string, float[]>
    {
        { "RightPlate", new[] { -300f, -150f } },
        { "LeftPlate", new[] { 300f, 150f } },
    };

    /// <summary>
    /// Builds the game once, then passes each input line to Run until standard input ends and
    /// ReadLine returns null.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Registers a builder for each of the two scenes and the two prefabs under their resource
    /// paths, then loads MainMenu and steps one frame. isMobilePlatform is set first, so code that
    /// checks it sees a mobile device from the start.
    /// </summary>
    public static void Start()
    {
        Application.isMobilePlatform = true;
        Engine.scenes["MainMenu"] = BuildMainMenu;
        Engine.scenes["Gameplay"] = BuildGameplay;
        Engine.AddPrefab("Prefabs/Item", BuildItem());
        Engine.AddPrefab("Prefabs/Transition", BuildTransition());
        SceneManager.LoadScene("MainMenu");
        Engine.Step(Frame);
    }

    /// <summary>
    /// The first word picks the action, and the second, when present, is looked up as a GameObject
    /// name. Only click and send use that lookup; they print a message instead of acting when it
    /// finds nothing. An unknown first word is echoed back.
    /// </summary>
    public static void Run(string line)
    {
        // Empty entries are dropped, so runs of spaces act as one separator and a blank line gives
        // no words and is ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;

        // GameObject.Find matches active objects only, so an inactive button counts as not on
        // screen.
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        if ((words[0] == "click" || words[0] == "send") && target == null)
        {
            Console.WriteLine("nothing named " + words[1] + " is on screen");
            return;
        }

        switch (words[0])
        {
            case "click":
                // Invokes the button's listeners directly, with no pointer event or input
                // involved.
                target.GetComponent<Button>().onClick.Invoke();
                break;
            case "send":
                // The third word is the method name, and any further words are rejoined with
                // single spaces as one string argument. For example, "send Character SwitchHand
                // RightHand" passes "RightHand"; with no fourth word the argument is null.
                target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            // Any second word other than RightHand moves the left plate and switches with that
            // word.
            case "hand":
                // The hand animation moves the plate to its other lane, then its event switches the hand.
                string plateName = words[1] == "RightHand" ? "RightPlate" : "LeftPlate";
                float[] lane = lanes[plateName];
                Transform plate = GameObject.Find(plateName).transform;
                // The plate goes to lane[1] only when it sits exactly at lane[0], and to lane[0]
                // from anywhere else. For example, RightPlate at -300 goes to -150, and at -150
                // goes back to -300. z is reset to 0.
                plate.localPosition = new Vector3(plate.localPosition.x == lane[0] ? lane[1] : lane[0], plate.localPosition.y, 0);
                GameObject.Find("Character").SendMessage("SwitchHand", words[1]);
                break;
            case "press":
                // Both numbers are screen coordinates. The frame step lets the game see the press
                // before the next command.
                Input.Press(Number(words[1]), Number(words[2]));
                Engine.Step(Frame);
                break;
            case "release":
                Input.Release();
                Engine.Step(Frame);
                break;
            case "background":
                // Passes true only when the second word is "on"; any other word, or none, resumes.
                Engine.Broadcast("OnApplicationPause", words[1] == "on");
                break;
            case "wait":
                // Starting at half a frame rounds to the nearest whole frame count. For example,
                // "wait 0.1" steps at t = 0.01, 0.03, 0.05, 0.07 and 0.09, which is five frames.
                for (float t = Frame / 2; t < Number(words[1]); t += Frame) Engine.Step(Frame);
                break;
            case "look":
                // Prints each root's shown tree, indenting two spaces more per level.
                foreach (GameObject root in Engine.Roots) Look(root, string.Empty);
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// The invariant culture keeps "." as the decimal point on any machine's locale. Text that is
    /// not a number throws FormatException.
    /// </summary>
    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Prints one line per shown object: its name, then what it shows, then where it is. A hidden
    /// object skips its whole subtree, children included.
    /// </summary>
    private static void Look(GameObject o, string indent)
    {
        // Inactive and zero-scaled objects don't show.
        if (!o.activeSelf || o.transform.localScale.x == 0 || o.transform.localScale.y == 0) return;

        Text text = o.GetComponent<Text>();
        Image image = o.GetComponent<Image>();
        string shown = string.Empty;
        // A Text that is not fully transparent wins over an Image. Otherwise an enabled Image with
        // a sprite reports the sprite name and its alpha, written as "0.##", so 1 prints "1" and
        // 0.333 prints "0.33".
        if (text != null && text.color.a > 0) shown = " \"" + text.text + "\"";
        else if (image != null && image.enabled && image.sprite != null) shown = " " + image.sprite.name + " alpha " + image.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        // Objects with a box collider, such as items and plates, also report their world position.
        if (o.GetComponent<BoxCollider2D>() != null) shown += " at " + o.transform.position;
        // An object with nothing to show is still printed when it has children, so its shown
        // descendants keep their place in the tree.
        if (shown.Length == 0 && o.transform.childCount == 0) return;

        Console.WriteLine(indent + o.name + shown);
        for (int i = 0; i < o.transform.childCount; i++)
        {
            Look(o.transform.GetChild(i).gameObject, indent + "  ");
        }
    }

    //=====================
    // Scenes
    //=====================

    private static void BuildMainMenu()
    {
        // The MainMenu component holds a reference to every panel. Each button's listener calls
        // HandleClick with its name and, for the difficulty buttons, the difficulty as text.
        MainMenu menu = Add<MainMenu>("MainMenu", null);
        Transform canvas = Add<Canvas>("Canvas", null).transform;
        menu.bgPanel = Picture("Background", canvas);
        menu.bgPanel.color = new Color(0, 0, 0, 0);

        MainPanel main = Add<MainPanel>("MainPanel", canvas);
        main.title = Picture("Title", main.transform, 0, 400).gameObject;
        main.buttonPlay = Button("play", main.transform, () => menu.HandleClick("play", null), 0, -200);
        menu.mainPanel = main.gameObject;

        MenuPanel panel = Add<MenuPanel>("MenuPanel", canvas);
        // Both difficulty buttons store their Image in the panel. Hard is tinted half grey and
        // carries a LockIcon picture as its child.
        panel.normalButton = Button("Normal", panel.transform, () => menu.HandleClick("difficulty", "Normal"), 0, 100).GetComponent<Image>();
        panel.hardButton = Button("Hard", panel.transform, () => menu.HandleClick("difficulty", "Hard"), 0, -100).GetComponent<Image>();
        panel.hardButton.color = new Color(0.5f, 0.5f, 0.5f);
        Picture("LockIcon", panel.hardButton.transform);
        menu.menuPanel = panel.gameObject;

        menu.creditText = Label("CreditText", canvas, "Made by the pancake team", 0, -800).gameObject;
        Button("Credits", canvas, () => menu.HandleClick("Credits", null), -400, -700);
        Button("StarButton", canvas, () => menu.HandleClick("StarButton", null), 400, -700);

        // The close lambda reads menu.creditPanel only when clicked, which is after this same line
        // has assigned it.
        menu.creditPanel = Dialog<PopupDialog>("CreditsDialog", canvas, "CloseCredits", () => menu.creditPanel.Hide());
        Label("CreditsText", menu.creditPanel.box.transform, "Code, art and sound: the pancake team");
        menu.settingsPanel = Dialog<PopupDialog>("SettingsDialog", canvas, "CloseSettings", () => menu.settingsPanel.Hide());
        Label("SettingsText", menu.settingsPanel.box.transform, "Settings");

        Transform clickCanvas = Add<Canvas>("ClickCanvas", null).transform;
        // ClickEffect is added beside a ParticleSystem on its own canvas, created after the main
        // one.
        Add<ParticleSystem>("ClickEffect", clickCanvas).gameObject.AddComponent<ClickEffect>();
    }

    /// <summary>
    /// Wires GameplayScene to the counter and timer labels, the character with its hand, face and
    /// plate parts, the item manager, the marks, the options menu and three dialogs. Plates, spawn
    /// points and exclamations all take their x from the lanes table.
    /// </summary>
    private static void BuildGameplay()
    {
        GameplayScene scene = Add<GameplayScene>("GameplayScene", null);
        Transform canvas = Add<Canvas>("Canvas", null).transform;
        Picture("Kitchen", canvas);
        scene.counterText = Label("Counter", canvas, "0", -400, 850);
        scene.timerText = Label("Timer", canvas, "0", 0, 850);

        Character character = Picture("Character", canvas).gameObject.AddComponent<Character>();
        // The hands switch between two sprites and the face between five, in the order of
        // CharacterExpression.
        character.rightHandSwitcher = Switcher("RightHand", character.transform, "HandOut", "HandIn");
        character.leftHandSwitcher = Switcher("LeftHand", character.transform, "HandOut", "HandIn");
        character.expressionSwitcher = Switcher("Expression", character.transform, "FaceNormal", "FaceHappy", "FaceBigSmile", "FaceSad", "FaceSurprised");
        character.rightPlate = MakePlate("RightPlate", character.transform);
        character.leftPlate = MakePlate("LeftPlate", character.transform);
        scene.character = character;

        ItemManager items = Add<ItemManager>("ItemManager", canvas);
        items.character = character;
        // The pool holder is made inactive, so items parented under it are inactive too.
        items.poolContainer = Make("Pool", canvas).transform;
        items.poolContainer.gameObject.SetActive(false);
        // Left spawn points take the RightPlate lanes at x -300 and -150, and right ones the
        // LeftPlate lanes at 300 and 150. Each spawn point therefore stands 600 above one of the
        // plate lanes on its side.
        items.leftSpawnPoints = lanes["RightPlate"].Select((x, i) => Make("LeftSpawn" + i, canvas, x, 600).transform).ToArray();
        items.rightSpawnPoints = lanes["LeftPlate"].Select((x, i) => Make("RightSpawn" + i, canvas, x, 600).transform).ToArray();
        scene.itemManager = items;
        // Just under the plates: a missed item enters it, and leaves it at the bottom of the screen.
        Trigger(Make("Catcher", canvas, 0, -60), 2000, 40);

        // Each mark follows one plate: LeftMark follows RightPlate at negative x, and RightMark
        // follows LeftPlate.
        scene.leftMark = Mark("LeftMark", canvas, character.rightPlate.transform);
        scene.rightMark = Mark("RightMark", canvas, character.leftPlate.transform);
        // At x -225 and 225, each exclamation sits midway between the two lanes on its side, such
        // as -300 and -150.
        scene.leftExclamation = Picture("LeftExclamation", canvas, -225, 700).gameObject;
        scene.rightExclamation = Picture("RightExclamation", canvas, 225, 700).gameObject;
        scene.pauseOverlay = Picture("PauseOverlay", canvas).gameObject;
        scene.pauseOverlay.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);

        // The options panel starts inactive. The Options button lies outside it, on the canvas, so
        // it stays clickable to open it.
        OptionMenu options = Add<OptionMenu>("OptionMenu", canvas);
        options.panel = Picture("OptionsPanel", options.transform).gameObject;
        Button("Restart", options.panel.transform, options.Restart, 0, 100);
        Button("CloseOptions", options.panel.transform, options.HideOptions, 0, -100);
        options.panel.SetActive(false);
        Button("Options", canvas, options.ShowOptions, 400, 850);

        // Start closes the dialog as the round opens.
        StartupDialog startup = Dialog<StartupDialog>("StartupDialog", canvas, "Start", () =>
        {
            // The lambda reads scene.startupDialog at click time, after the assignment below. The
            // dialog hides before HandleClick sees Start.
            scene.startupDialog.Hide();
            scene.HandleClick("Start", null);
        });
        startup.difficultyText = Label("Difficulty", startup.box.transform, string.Empty, 0, 100);
        startup.timeText = Label("Time", startup.box.transform, string.Empty);
        scene.startupDialog = startup;

        // A null close name builds no close button. The round's Play, Home and Leaderboard buttons
        // go into its box instead.
        ResultDialog result = Dialog<ResultDialog>("ResultDialog", canvas, null, null);
        result.scoreText = Label("Score", result.box.transform, string.Empty, 0, 200);
        result.highscoreText = Label("Highscore", result.box.transform, string.Empty, 0, 100);
        result.expText = Label("Exp", result.box.transform, string.Empty);
        Button("Play", result.box.transform, () => scene.HandleClick("Play", null), -200, -200);
        Button("Home", result.box.transform, () => scene.HandleClick("Home", null), 0, -200);
        Button("LeaderboardButton", result.box.transform, () => scene.HandleClick("LeaderboardButton", null), 200, -200);
        scene.resultDialog = result;

        UnlockDialog unlock = Dialog<UnlockDialog>("UnlockDialog", canvas, "CloseUnlockDialog", () => scene.HandleClick("CloseUnlockDialog", null));
        unlock.difficultyText = Label("Unlocked", unlock.box.transform, string.Empty);
        scene.unlockDialog = unlock;

        // The dialogs wait inactive: GameplayScene.Start shows them.
        startup.gameObject.SetActive(false);
        result.gameObject.SetActive(false);
        unlock.gameObject.SetActive(false);

        scene.tutorialPanel = Picture("TutorialPanel", canvas).gameObject.AddComponent<TutorialPanel>();
        // Each setting overwrites three values of its loaded asset. Hard has speed 3 against 2,
        // stack level 4 against 3 and a spawn interval of 0.8 against 1.
        scene.normalSetting = Setting("NormalSetting", 2f, 3, 1f);
        scene.hardSetting = Setting("HardSetting", 3f, 4, 0.8f);
    }

    /// <summary>
    /// Registered in Start as Prefabs/Item: an object with Item, SpriteLoader and a box collider 60
    /// wide and 2 high.
    /// </summary>
    private static GameObject BuildItem()
    {
        GameObject item = new GameObject("Item");
        item.AddComponent<Item>();
        item.AddComponent<SpriteLoader>();
        item.AddComponent<BoxCollider2D>().size = new Vector2(60, 2);
        return item;
    }

    /// <summary>
    /// A root image, black at alpha 0, holding a Loading label and an icon made of two topping
    /// switchers. Start registers it as Prefabs/Transition.
    /// </summary>
    private static GameObject BuildTransition()
    {
        Image screen = Picture("Transition", null);
        screen.color = new Color(0, 0, 0, 0);
        LoadingText text = Label("LoadingText", screen.transform, "Loading", 0, -100).gameObject.AddComponent<LoadingText>();
        text.baseText = "Loading";
        LoadingIcon icon = Add<LoadingIcon>("LoadingIcon", screen.transform);
        icon.topping1 = Switcher("Topping1", icon.transform, "Cherry", "Whipping Cream");
        icon.topping2 = Switcher("Topping2", icon.transform, "Cherry", "Whipping Cream");
        return screen.gameObject;
    }

    // The values the settings' asset files hold.
    private static ItemManagerSetting Setting(string name, float speed, int stackLevel, float spawnInterval)
    {
        ItemManagerSetting setting = Resources.Load<ItemManagerSetting>(name);
        setting.speed = speed;
        setting.stackLevel = stackLevel;
        setting.spawnInterval = spawnInterval;
        return setting;
    }

    //=====================
    // Parts
    //=====================

    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject o = new GameObject(name);
        // worldPositionStays is false, so x and y become the local position under the parent, with
        // z 0. A null parent makes a root object.
        o.transform.SetParent(parent, false);
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    private static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        // Every built part goes through Make, so it is named, parented and placed before its
        // component is added.
        return Make(name, parent, x, y).AddComponent<T>();
    }

    private static Image Picture(string name, Transform parent, float x = 0, float y = 0)
    {
        Image image = Add<Image>(name, parent, x, y);
        // The sprite is looked up under Sprites/ by the object's own name; for example, "Title"
        // loads Sprites/Title.
        image.sprite = Resources.Load<Sprite>("Sprites/" + name);
        return image;
    }

    private static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        Text label = Add<Text>(name, parent, x, y);
        label.text = text;
        return label;
    }

    private static GameObject Button(string name, Transform parent, Action onClick, float x = 0, float y = 0)
    {
        GameObject button = Picture(name, parent, x, y).gameObject;
        // The Button sits on a picture object, so its face is that Image. The Action becomes its
        // one listener.
        button.AddComponent<Button>().onClick.AddListener(onClick);
        return button;
    }

    // An empty name is a blank image.
    private static ImageSwitcher Switcher(string name, Transform parent, params string[] sprites)
    {
        // ImageSwitcher requires an Image, so AddComponent adds one too, which the next lines rely
        // on.
        ImageSwitcher switcher = Add<ImageSwitcher>(name, parent);
        // An empty name maps to null. The first entry is shown at once, so Mark's switchers start
        // showing no sprite.
        switcher.images = sprites.Select(s => s.Length == 0 ? null : Resources.Load<Sprite>("Sprites/" + s)).ToArray();
        switcher.GetComponent<Image>().sprite = switcher.images[0];
        return switcher;
    }

    // The close button waits hidden until the dialog shows it.
    private static T Dialog<T>(string name, Transform parent, string close, Action onClose) where T : PopupDialog
    {
        // Each dialog is a half-transparent black backdrop with a box picture named name plus
        // "Box" for its contents. With a close name, a button at y -300 calls onClose.
        T dialog = Add<T>(name, parent);
        dialog.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        dialog.box = Picture(name + "Box", dialog.transform).gameObject;
        if (close != null)
        {
            dialog.closeButton = Button(close, dialog.transform, onClose, 0, -300);
            dialog.closeButton.SetActive(false);
        }
        return dialog;
    }

    private static void Trigger(GameObject o, float width, float height)
    {
        // The Rigidbody2D lets the trigger collider report contacts, and being kinematic keeps
        // gravity and forces from moving it.
        o.AddComponent<Rigidbody2D>().isKinematic = true;
        BoxCollider2D box = o.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, height);
    }

    private static Plate MakePlate(string name, Transform parent)
    {
        // A plate starts in its first lane, RightPlate at x -300 and LeftPlate at 300, which is
        // the lane the hand command checks. It is tagged Plate and gets a trigger 120 wide and 40
        // high.
        Plate plate = Picture(name, parent, lanes[name][0], 0).gameObject.AddComponent<Plate>();
        plate.tag = "Plate";
        Trigger(plate.gameObject, 120, 40);
        return plate;
    }

    private static MarkIcon Mark(string name, Transform parent, Transform target)
    {
        // The mark and its sign start on their empty first image. The sign sits 120 above the
        // mark, and the bonus text 60 above.
        MarkIcon mark = Switcher(name, parent, string.Empty, "MarkCorrect", "MarkWrong").gameObject.AddComponent<MarkIcon>();
        mark.target = target;
        mark.textSign = Switcher(name + "Sign", mark.transform, string.Empty, "SignGood", "SignCool");
        mark.textSign.transform.localPosition = new Vector3(0, 120, 0);
        mark.bonusText = Label(name + "Bonus", mark.transform, "+1 Bonus", 0, 60).gameObject.AddComponent<BonusText>();
        mark.starsParticle = Add<ParticleSystem>(name + "Stars", mark.transform);
        return mark;
    }
}
