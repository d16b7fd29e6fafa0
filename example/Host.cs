// The host: plays the part of Unity's editor and player for the game's scripts. It builds the scenes
// "MainScreen" and "PlayScreen" as Unity's scene files would, registers the level pictures and images
// as Resources, loads MainScreen, then runs the frames and takes a person's input as typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game from typed commands. Start registers the two scene builders and the per-level
/// assets with Engine, loads MainScreen and runs one frame. Run turns each command into input
/// applied inside an Engine.Frame, runs two settling frames and answers with Show's dump of the
/// active objects. MainScreen, PlayScreen and Picture create objects through Add, Img and Btn,
/// which give each new GameObject its parent, active flag and components. Templates pass through
/// Engine.Asset, so they stay out of the live scene and can be copied.
/// </summary>
public static class Host
{
    /// <summary>
    /// Length of every simulated frame, 1/30 s. Each Engine.Frame call advances the engine clock
    /// and Time.deltaTime by this much.
    /// </summary>
    public const float Frame = 1 / 30f;
    /// <summary>
    /// Returned whenever a command is unknown or empty, or has missing or unparsable arguments.
    /// </summary>
    const string Usage = "commands: press NAME [N], click X Y, drag DX, wait SECONDS";
    /// <summary>
    /// Names of the eight findable items. Picture picks items[i - 1] for child indexes 1 to 8.
    /// </summary>
    static readonly string[] items = { "Key", "Cup", "Book", "Watch", "Lamp", "Ball", "Hat", "Shoe" };

    public static void Main()
    {
        // Start's dump ends with a newline, so the usage text follows on its own line.
        Console.WriteLine(Start() + Usage);
        // Reads one command per line until ReadLine returns null at the end of input.
        for (string line; (line = Console.ReadLine()) != null; )
        {
            Console.WriteLine(Run(line));
        }
    }

    public static string Start()
    {
        // Engine.Load calls these delegates to build a scene's objects, so they must be registered
        // before the first LoadScene.
        Engine.scenes[Globle.SCENE_MAIN_SCREEN] = MainScreen;
        Engine.scenes[Globle.SCENE_PLAY_SCREEN] = PlayScreen;
        foreach (string level in new[] { "Garden", "Kitchen", "Attic" })
        {
            // Each level gets an image sprite and its own newly built picture template, stored
            // under the path that Resources.Load is given.
            Engine.assets["LevelImages/" + level] = Art(level + "Image");
            Engine.assets["ScensPrefabs/" + level + "/bg"] = Picture();
        }
        // Called outside a frame, LoadScene builds MainScreen immediately and wakes it. The frame
        // after it runs Start and the first Update.
        SceneManager.LoadScene(Globle.SCENE_MAIN_SCREEN);
        Engine.Frame(Frame);
        return Show();
    }

    public static string Run(string line)
    {
        // Runs of spaces are dropped, so an empty line has no first word and falls to the default,
        // which returns Usage.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (word.FirstOrDefault())
        {
            case "press":
                // Which matching button to press, counted from 1.
                int n = 1;
                // A name is required, and a third word, if present, must be an integer. Example:
                // "press Level 2" gives n = 2, while "press Level x" returns Usage.
                if (word.Length < 2 || word.Length > 2 && !int.TryParse(word[2], out n))
                {
                    return Usage;
                }
                // Only active objects named exactly word[1] that carry a Button count. When n is 0
                // or less, or larger than the number of matches, ElementAtOrDefault gives null.
                Button button = Engine.Active().Where(g => g.name == word[1]).Select(g => g.GetComponent<Button>())
                    .Where(b => b != null).ElementAtOrDefault(n - 1);
                if (button == null)
                {
                    return "no button " + word[1];
                }
                // The click runs as the frame's input, before Start and Update, so any scene load
                // it requests is deferred to the end of that frame.
                Engine.Frame(Frame, button.onClick.Invoke);
                break;
            case "click":
                if (word.Length < 3 || !float.TryParse(word[1], out float x) || !float.TryParse(word[2], out float y))
                {
                    return Usage;
                }
                // Down and up go in two separate frames because Engine.Frame clears both flags at
                // the end of every frame. Each flag is therefore seen by one frame's Update.
                Engine.Frame(Frame, () =>
                {
                    // The coordinates act as world coordinates, since the stub's
                    // ScreenToWorldPoint returns its argument unchanged.
                    Input.mousePosition = new Vector3(x, y);
                    Input.down = true;
                });
                Engine.Frame(Frame, () => Input.up = true);
                break;
            case "drag":
                if (word.Length < 2 || !float.TryParse(word[1], out float dx))
                {
                    return Usage;
                }
                // startDrag and the panel shift happen inside one frame, so that frame's Update
                // sees the moved panel. endDrag is called after the frame has finished.
                CanvasLevelManager list = CanvasLevelManager.instance;
                Engine.Frame(Frame, () =>
                {
                    list.startDrag();
                    // Shifts the panel horizontally by dx and sets its y to 0. For example, x =
                    // -100 with "drag 50" becomes -50.
                    list.panel.anchoredPosition = new Vector2(list.panel.anchoredPosition.x + dx, 0);
                });
                list.endDrag();
                break;
            case "wait":
                if (word.Length < 2 || !float.TryParse(word[1], out float t))
                {
                    return Usage;
                }
                // Steps the clock one frame at a time. "wait 1" runs about 30 frames (float
                // rounding can add one), and a zero or negative wait runs none.
                for (; t > 0; t -= Frame)
                {
                    Engine.Frame(Frame);
                }
                break;
            default:
                return Usage;
        }
        // Two more frames run after every command. A scene loaded at the end of the previous frame
        // gets its Start and first Update in the first of them, and the second gives one further
        // Update before the dump.
        Engine.Frame(Frame);
        Engine.Frame(Frame);
        return Show();
    }

    /// <summary>
    /// Lists, in Engine's list order, each active object that has something to show: quoted text, a
    /// visible sprite, press or click markers, and a position away from the origin. Objects with
    /// none of these are left out.
    /// </summary>
    static string Show()
    {
        var lines = new List<string>();
        foreach (GameObject g in Engine.Active())
        {
            string line = "";
            Text text = g.GetComponent<Text>();
            Image image = g.GetComponent<Image>();
            if (text != null)
            {
                line += " \"" + text.text.Replace("\n", " ") + "\"";
            }
            // A sprite counts only when it is set and not fully transparent. "black" marks a red
            // channel of 0, and the fill amount appears only below 1, so a fill of 0.333 prints as
            // 0.33.
            if (image != null && image.sprite != null && image.color.a > 0)
            {
                line += " [" + image.sprite.name + (image.material != null ? " " + image.material.name : "")
                    + (image.color.r == 0 ? " black" : "") + (image.fillAmount < 1 ? " " + image.fillAmount.ToString("0.00") : "") + "]";
            }
            if (g.GetComponent<Button>() != null)
            {
                line += " (press)";
            }
            if (g.GetComponent<SceneItem>() != null)
            {
                line += " (click)";
            }
            // A position is added only to lines that already have content, rounded to whole units.
            // Vector3 equality allows a 1e-4 tolerance, so objects near the origin print no
            // position.
            if (line != "" && g.transform.position != Vector3.zero)
            {
                line += " at " + g.transform.position.x.ToString("0") + " " + g.transform.position.y.ToString("0");
            }
            if (line != "")
            {
                lines.Add(g.name + ":" + line);
            }
        }
        return string.Join("\n", lines) + "\n";
    }

    /// <summary>
    /// Load wakes components in creation order. LevelsList and Canvas therefore get Awake before
    /// UI, whose Awake reads LevelsList.Instance and, through ShowScore,
    /// CanvasLevelManager.instance.
    /// </summary>
    static void MainScreen()
    {
        LevelsList levels = Add<LevelsList>("LevelsList", null);
        levels.fullVersionPackId = "full_version";
        // The first level is free, with an empty purchase id. The other two are paid and carry
        // their own purchase ids.
        levels.levelList = new List<Level>
        {
            new Level { levelName = "Garden", ImageName = "Garden", purchaseId = "" },
            new Level { levelName = "Kitchen", ImageName = "Kitchen", isPaid = true, purchaseId = "level_2" },
            new Level { levelName = "Attic", ImageName = "Attic", isPaid = true, purchaseId = "level_3" },
        };
        Audio audio = Add<Audio>("Audio", null);
        audio.music = audio.gameObject.AddComponent<AudioSource>();

        CanvasLevelManager canvas = Add<CanvasLevelManager>("Canvas", null);
        canvas.panel = Add<RectTransform>("Panel", canvas);
        canvas.center = Add<RectTransform>("Center", canvas);
        // Inactive holder of the lit-star sprite that ShowScore copies onto the score stars.
        canvas.enabledStar = Img("EnabledStar", canvas, "StarOn", false);
        canvas.grayScale = new Material { name = "GrayScale" };
        // Level slot template. It is built live, then handed to Engine.Asset for canvas.scene,
        // which takes it and its children out of the live list so it exists only to be
        // instantiated.
        Scene scene = Add<Scene>("LevelSlot", null);
        scene.button = Add<Button>("Level", scene);
        scene.icon = scene.button.gameObject.AddComponent<Image>();
        // Stars and Lock start inactive on the template.
        scene.star = Add<RectTransform>("Stars", scene, false).gameObject;
        scene.oneStar = Img("Star1", scene.star.transform, "StarOff");
        scene.twoStar = Img("Star2", scene.star.transform, "StarOff");
        scene.threeStar = Img("Star3", scene.star.transform, "StarOff");
        scene.lockScreen = Img("Lock", scene, "Lock", false).gameObject;
        canvas.scene = Engine.Asset(scene.gameObject);
        // Level-type dialog, hidden at first. Its four buttons call the canvas handlers.
        Animator dialog = Add<Animator>("LevelType", canvas, false);
        canvas.levelTypeSelectionPanel = dialog.gameObject;
        Btn("Normal", dialog, canvas.OnNormalClick);
        Btn("Outline", dialog, canvas.OnOutlineClick);
        Btn("Spotlight", dialog, canvas.OnSpotlightClick);
        Btn("Close", dialog, canvas.CloseClick);

        UImanagerMainScreen ui = Add<UImanagerMainScreen>("UI", null);
        // PurchaseScript.instance is read when the button is clicked, after Purchase has woken,
        // not while the scene is being built.
        ui.fullVersionButton = Btn("FullVersion", ui, () => PurchaseScript.instance.BuyScene(LevelsList.Instance.fullVersionPackId)).gameObject;
        // Hidden until UImanagerMainScreen.ShowScore activates it. Ok hides it again.
        ScorePanel score = ui.scorePanel = Add<ScorePanel>("ScorePanel", ui, false);
        score.titleText = Add<Text>("Title", score);
        score.oneStar = Img("Star1", score, "StarOff");
        score.twoStar = Img("Star2", score, "StarOff");
        score.threeStar = Img("Star3", score, "StarOff");
        score.description = Add<Text>("Result", score);
        Btn("Ok", score, () => score.gameObject.SetActive(false));
        Add<PurchaseScript>("Purchase", null);
    }

    static void PlayScreen()
    {
        LevelManager manager = Add<LevelManager>("LevelManager", null);
        manager.gameObject.AddComponent<AudioSource>();
        manager.itemSize = 6;
        manager.timeLimit = 180;
        manager.nextHintTime = 30;
        RectTransform view = Add<RectTransform>("ScrollView", manager);
        view.sizeDelta = new Vector2(1280, 720);
        view.localScale = new Vector3(2, 2, 1);
        manager.scrollRect = view;
        // The moved object and the scene container are the same RectTransform.
        manager.moveObject = manager.sceneContainer = Add<RectTransform>("SceneContainer", view);
        manager.UiCanvase = Add<RectTransform>("Canvas", null);
        manager.findItemContainer = Add<RectTransform>("FindItems", manager.UiCanvase);
        FindItemScript slot = Add<FindItemScript>("Slot", null);
        slot.anim = slot.gameObject.AddComponent<Animator>();
        slot.icon = Img("Icon", slot, null);
        ((RectTransform)slot.transform).sizeDelta = new Vector2(100, 100);
        // The slot here and the penalty text below become templates through Engine.Asset, so
        // neither is live in the scene.
        manager.findItem = Engine.Asset(slot.gameObject);
        manager.itemCountText = Add<Text>("ItemCount", manager.UiCanvase);
        manager.displayTimeText = Add<Text>("Clock", manager.UiCanvase);
        manager.hintProgress = Img("HintBar", manager.UiCanvase, "HintBar");
        manager.clipFind = new AudioClip { name = "Find" };
        manager.clipWrong = new AudioClip { name = "Wrong" };
        manager.clipButton = new AudioClip { name = "Button" };
        manager.grayScale = new Material { name = "GrayScale" };
        manager.spriteDefuse = new Material { name = "SpriteDiffuse" };
        Text penalty = Add<Text>("Penalty", null);
        penalty.text = "-5 s";
        manager.PenaltyTextPrefab = Engine.Asset(penalty.gameObject);
        // The click handler gets its level manager by direct assignment.
        Add<ClickScript>("Click", null).levelManager = manager;

        Btn("Hint", manager.UiCanvase, manager.Hint);
        Button sound = Btn("Sound", manager.UiCanvase, manager.AudioPause);
        // The sound button carries both the on and off images as children.
        manager.soundOn = Img("SoundOn", sound, "SoundOn").gameObject;
        manager.soundOff = Img("SoundOff", sound, "SoundOff").gameObject;
        Btn("Home", manager.UiCanvase, manager.Home);
        Toast toast = Add<Toast>("Toast", manager.UiCanvase);
        // The toast text and the modal panel start inactive.
        toast.text = Add<Text>("ToastText", toast, false);
        toast.panel = toast.text.gameObject;
        ModalPanel modal = Add<ModalPanel>("ModalPanel", manager.UiCanvase);
        modal.panel = Add<RectTransform>("Modal", modal, false).gameObject;
        modal.question = Add<Text>("Question", modal.panel.transform);
        modal.yesButton = Add<Button>("Yes", modal.panel.transform);
        modal.noButton = Add<Button>("No", modal.panel.transform);
        Add<LightMove>("Light", null);
    }

    /// <summary>
    /// Builds one picture template. Child 0 is the full-screen background, children 1 to 8 are
    /// findable items, and child 9 is a Vase that is neither. Example: i = 3 is Book at (-240,
    /// -150), and i = 8 is Shoe at (360, 150).
    /// </summary>
    static GameObject Picture()
    {
        SceneScript picture = Add<SceneScript>("bg", null);
        for (int i = 0; i < 10; i++)
        {
            string name = i == 0 ? "Background" : i == 9 ? "Vase" : items[i - 1];
            SceneItem item = Add<SceneItem>(name, picture);
            item.isBackground = i == 0;
            item.isFindable = i > 0 && i < 9;
            item.image = Art(name);
            item.transform.localPosition = i == 0 ? Vector3.zero : new Vector3(i * 120 - 600, i % 2 == 0 ? 150 : -150);
            // The background collider covers the whole 1280×720 picture, and each item collider is
            // 80×80, centred on the item.
            item.gameObject.AddComponent<Collider2D>().size = i == 0 ? new Vector2(1280, 720) : new Vector2(80, 80);
            item.gameObject.AddComponent<Animator>();
            item.gameObject.AddComponent<Renderer>();
            picture.sceneItemList.Add(item);
        }
        // Each call makes a new, separate template and removes it from the live list.
        return Engine.Asset(picture.gameObject);
    }

    /// <summary>
    /// GameObject's constructor already adds a RectTransform. For Transform or RectTransform the
    /// existing one is returned instead of adding a second. A null parent leaves the object at the
    /// root.
    /// </summary>
    static T Add<T>(string name, Component parent, bool active = true) where T : Component
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.SetActive(active);
        return g.GetComponent<T>() ?? g.AddComponent<T>();
    }

    static Image Img(string name, Component parent, string sprite, bool active = true)
    {
        Image image = Add<Image>(name, parent, active);
        // A null sprite leaves the image blank, so Show lists nothing for it.
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    static Button Btn(string name, Component parent, UnityAction call)
    {
        Button button = Add<Button>(name, parent);
        // This is the listener that "press" invokes through onClick.
        button.onClick.AddListener(call);
        return button;
    }

    static Sprite Art(string name)
    {
        // Sprite with only a name and an 80×80 rect, and no pixels.
        return new Sprite { name = name, rect = new Rect(0, 0, 80, 80) };
    }
}
