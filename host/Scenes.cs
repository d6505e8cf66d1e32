// The game's scenes, built in code: each holds the objects that its scripts' fields need.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Each builder makes a whole scene's objects and sets the fields of the scene's scripts directly,
/// as an editor would. Each builder also clears groups first, so toggles of an earlier scene never
/// stay grouped.
/// </summary>
public static class Scenes
{
    /// <summary>The store the build is for; a test may build another.</summary>
    public static AppStore appStore = AppStore.None;
    /// <summary>Toggles that switch each other off, as a ToggleGroup does.</summary>
    public static readonly List<Toggle[]> groups = new List<Toggle[]>();

    /// <summary>
    /// The names here are the ones PlayerLoop.LoadScene is called with, such as "Splash" in
    /// Program.Start.
    /// </summary>
    public static void Register()
    {
        PlayerLoop.RegisterScene("Splash", Splash);
        PlayerLoop.RegisterScene("Game", Game);
        PlayerLoop.RegisterScene("Settings", Settings);
        PlayerLoop.RegisterScene("Scores", Scores);
        PlayerLoop.RegisterScene("About", About);
    }

    /// <summary>
    /// SetParent with false keeps the local values, so x, y and z are relative to the parent. A
    /// child placed at (-0.1, 0.1, 0) under a root at (0, 1.48, 0) sits at world height 1.58.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// A named clip of the given length in seconds.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => new AudioClip(name, seconds);

    /// <summary>
    /// Buttons and toggles get a child named "Text", because Show and HelperUI read their label
    /// through GetComponentInChildren&lt;Text&gt;.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component, new()
    {
        T c = Make(name, parent).AddComponent<T>();
        if (c is Button || c is Toggle) Make("Text", c.transform).AddComponent<Text>();
        return c;
    }

    /// <summary>
    /// The click handler is attached at build time, so Press reaches it through onClick.Invoke.
    /// </summary>
    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        Button b = UI<Button>(name, parent);
        b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// The label text is set on the child Text, and onChange is subscribed to the toggle's value
    /// changes.
    /// </summary>
    static Toggle Toggle(string name, Transform parent, string text, UnityAction<bool> onChange)
    {
        Toggle t = UI<Toggle>(name, parent);
        t.GetComponentInChildren<Text>().text = text;
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    /// <summary>
    /// A panel is a container: deactivating it hides every child, since Show lists only objects
    /// active in the hierarchy.
    /// </summary>
    static GameObject Panel(string name, Transform parent) => UI<RawImage>(name, parent).gameObject;

    /// <summary>
    /// The MainCamera tag lets Unity's Camera.main find it. Every scene camera gets a Bloom
    /// component, and Splash is the only scene that turns it off.
    /// </summary>
    static Transform Camera(float x, float y, float z)
    {
        GameObject cam = Make("Main Camera", null, x, y, z);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Bloom>();
        return cam.transform;
    }

    /// <summary>
    /// The name "Canvas" matters: Program.Objects skips the root with that name, leaving the UI out
    /// of the object listing.
    /// </summary>
    static Transform Canvas() => Make("Canvas").transform;

    /// <summary>A prefab: kept out of the scene, only its clones live.</summary>
    static GameObject Prefab(GameObject go) { PlayerLoop.MakePrefab(go); return go; }

    /// <summary>
    /// Builds the four page toggles under a "Navigation" object, each wired to its script's
    /// handler, plus two scrollbars on the canvas. The script's fields hold GameObjects, so the
    /// group is made from their Toggle components.
    /// </summary>
    static void Navigation(Transform canvas)
    {
        var nav = Make("Navigation", canvas).AddComponent<UINavigation>();
        nav.buttonGame = Toggle("ButtonGame", nav.transform, "Game", nav.OnClickButtonGame).gameObject;
        nav.buttonSetting = Toggle("ButtonSettings", nav.transform, "Settings", nav.OnClickButtonSettings).gameObject;
        nav.buttonScores = Toggle("ButtonScores", nav.transform, "Scores", nav.OnClickButtonScores).gameObject;
        nav.buttonAbout = Toggle("ButtonAbout", nav.transform, "About", nav.OnClickButtonAbout).gameObject;
        nav.scrollbarVertical = UI<Scrollbar>("ScrollbarVertical", canvas).gameObject;
        nav.scrollbarHorizontal = UI<Scrollbar>("ScrollbarHorizontal", canvas).gameObject;
        // Grouping the four toggles lets Press keep at most one page toggle on.
        groups.Add(new[] { nav.buttonGame, nav.buttonSetting, nav.buttonScores, nav.buttonAbout }.Select(g => g.GetComponent<Toggle>()).ToArray());
    }

    static void Splash()
    {
        // Clears the groups left by the scene shown before.
        groups.Clear();
        Transform canvas = Canvas();
        GameObject iap = Make("IAPManager");
        // IAPManager and LanguageManager call DontDestroyOnLoad in Awake, so their objects outlive
        // this scene.
        IAPManager iapManager = iap.AddComponent<IAPManager>();
        Make("LanguageManager").AddComponent<LanguageManager>();
        Make("Analytiks").AddComponent<Analytiks>();
        GameObject radio = Make("RadioStation");
        // The radio's source starts with a zero-length clip named "blank".
        radio.AddComponent<AudioSource>().clip = Clip("blank", 0f);
        radio.AddComponent<RadioStation>();

        GameObject intro = Make("IntroSound");
        intro.AddComponent<AudioSource>().clip = Clip("intro", 5f);
        PlayIntroSound splash = intro.AddComponent<PlayIntroSound>();
        // The store is copied when the scene is built, so a test must set Scenes.appStore before
        // Splash loads.
        splash.appStore = appStore;
        splash.IAP = iapManager;
        splash.textMessage = UI<Text>("TextMessage", canvas);
        splash.buttonDownload = Button("ButtonDownload", canvas, splash.OnClickButtonDownload).gameObject;

        // The logos: the studio's made of little cubes, the game's made of letters, each with a body.
        Transform quabetix = Make("StudioLogo", null, 0f, 1.48f, 0f).transform;
        // Six cubes and six letters share the x values -0.5 + i * 0.2, running from -0.5 to 0.5.
        // The cubes sit 0.1 above the logo's centre and the letters 0.1 below it. Their bodies are
        // kinematic, so Describe shows no velocity for them.
        Transform cubes = Make("Cubes", quabetix).transform;
        Transform games = Make("Games", quabetix).transform;
        for (int i = 0; i < 6; i++)
        {
            Make("Cube" + i, cubes, -0.5f + i * 0.2f, 0.1f, 0f).AddComponent<Rigidbody>().isKinematic = true;
            Make("Letter" + i, games, -0.5f + i * 0.2f, -0.1f, 0f).AddComponent<Rigidbody>().isKinematic = true;
        }
        // The game logo sits one unit lower than the studio logo and half a unit deeper.
        GameObject gameLogo = Make("GameLogo", null, 0f, 0.48f, 0.5f);
        gameLogo.AddComponent<BackToOrigin>();
        gameLogo.AddComponent<Rotate>();
        Transform target = Make("CameraTarget").transform;

        // The camera starts level with the studio logo, one unit in front of it.
        Transform cam = Camera(0f, 1.48f, -1f);
        RandomCamera random = cam.gameObject.AddComponent<RandomCamera>();
        random._target = target;
        // The same StudioLogo transform fills both this field and quabetix below.
        random.quabetixLogo = quabetix;
        random.gameLogo = gameLogo.transform;
        random.quabetix = quabetix;
        random.cubes = cubes;
        random.games = games;
        // Bloom is off only in this scene; the other builders leave the added component as it is.
        cam.GetComponent<Bloom>().enabled = false;
    }

    // Each figure is a parent named for its shape with up to five cubes in its plane.
    static readonly (string name, Vector2[] cubes)[] shapes =
    {
        ("Square", new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f) }),
        ("Circle", new[] { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) }),
        ("Cross", new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) }),
        ("Triangle", new[] { new Vector2(-1, -0.5f), new Vector2(0, -0.5f), new Vector2(1, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f) }),
        ("Line", new[] { new Vector2(-1, 0), new Vector2(0, 0), new Vector2(1, 0) }),
    };

    /// <summary>
    /// One child named "Cube" plus detail is made per point of the shape, in the z = 0 plane.
    /// Figure(2, "LP") makes "Cross" with five "CubeLP" children. The result is a prefab, so only
    /// its clones appear in the scene.
    /// </summary>
    static GameObject Figure(int shape, string detail)
    {
        GameObject fig = Make(shapes[shape].name);
        foreach (Vector2 p in shapes[shape].cubes) Make("Cube" + detail, fig.transform, p.x, p.y).AddComponent<MeshRenderer>();
        return Prefab(fig);
    }

    /// <summary>
    /// The bomb's sphere is named "Sphere" plus detail, so the two versions are told apart by their
    /// child's name.
    /// </summary>
    static GameObject Bomb(string detail)
    {
        GameObject bomb = Make("Bomb");
        bomb.AddComponent<BombControl>();
        Make("Sphere" + detail, bomb.transform).AddComponent<MeshRenderer>();
        return Prefab(bomb);
    }

    static void Game()
    {
        groups.Clear();
        Transform target = Make("CameraTarget").transform;
        // The back plane is 10 units behind the origin and the camera is 30 in front, both given
        // to CameraControl.
        Transform backPlane = Make("BackPlane", null, 0f, 0f, 10f).transform;
        Transform cam = Camera(0f, 0f, -30f);
        cam.gameObject.AddComponent<MotionBlur>();
        CameraControl control = cam.gameObject.AddComponent<CameraControl>();
        control.target = target;
        control.bplane = backPlane;

        // The explosion has two particle systems, lasting 1.5 s and 1 s, and AutoDestroy gets two
        // clips of 1.2 s and 1.6 s. It becomes a prefab once it is complete.
        GameObject explosion = Make("Explosion");
        explosion.AddComponent<AudioSource>();
        explosion.AddComponent<ParticleSystem>().duration = 1.5f;
        Make("Sparks", explosion.transform).AddComponent<ParticleSystem>().duration = 1f;
        explosion.AddComponent<AutoDestroy>().explosions = new[] { Clip("explosion1", 1.2f), Clip("explosion2", 1.6f) };
        Prefab(explosion);

        GameObject controlObject = Make("GameControl");
        // The control's own source starts with the short "beep" clip.
        controlObject.AddComponent<AudioSource>().clip = Clip("beep", 0.3f);
        GameControl game = controlObject.AddComponent<GameControl>();
        game.cam = cam;
        // Both arrays have one entry per shape, five, and index i holds the same shape in both.
        // They differ only by the "LP" or "HP" in their children's names.
        game.figsLP = new GameObject[shapes.Length];
        game.figsHP = new GameObject[shapes.Length];
        for (int i = 0; i < shapes.Length; i++)
        {
            game.figsLP[i] = Figure(i, "LP");
            game.figsHP[i] = Figure(i, "HP");
        }
        // Five colours, as many as there are shapes.
        game.cols = new[] { Color.red, Color.green, Color.blue, Color.yellow, new Color(1f, 0.5f, 0f) };
        game.explosion = explosion;
        game.bombLP = Bomb("LP");
        game.bombHP = Bomb("HP");
        game.plop = Clip("plop", 0.4f);
        game.koin = Clip("koin", 0.8f);
        game.start = Clip("start", 1.5f);
        game.finish = Clip("finish", 2.5f);

        // The orbiter starts at (12, 5, 0) and turns around the same CameraTarget that the camera
        // follows.
        GameObject orbiter = Make("Orbiter", null, 12f, 5f, 0f);
        RotateAround rotate = orbiter.AddComponent<RotateAround>();
        rotate.target = target;

        Transform canvas = Canvas();
        // The two guide panels hold their own title and instruction texts, so each set can be
        // shown or hidden as a whole.
        UIGame ui = Make("UIGame", canvas).AddComponent<UIGame>();
        ui.textScore = UI<Text>("TextScore", canvas);
        ui.textGameOver = UI<Text>("TextGameOver", canvas);
        ui.panelGuiGame = Panel("PanelGuiGame", canvas);
        Transform guide = ui.panelGuiGame.transform;
        ui.textGuideTitle = UI<Text>("TextGuideTitle", guide);
        ui.textInstruction1 = UI<Text>("TextInstruction1", guide);
        ui.textInstruction2 = UI<Text>("TextInstruction2", guide);
        ui.textInstruction3 = UI<Text>("TextInstruction3", guide);
        ui.textInstruction4 = UI<Text>("TextInstruction4", guide);
        ui.textInstruction5 = UI<Text>("TextInstruction5", guide);
        ui.panelGuiGameRelax = Panel("PanelGuiGameRelax", canvas);
        Transform relax = ui.panelGuiGameRelax.transform;
        ui.textGuideTitleRelax = UI<Text>("TextGuideTitleRelax", relax);
        ui.textInstructionRelax1 = UI<Text>("TextInstructionRelax1", relax);
        ui.textInstructionRelax2 = UI<Text>("TextInstructionRelax2", relax);
        ui.textInstructionRelax3 = UI<Text>("TextInstructionRelax3", relax);
        Navigation(canvas);
    }

    /// <summary>
    /// The level slider's top is set to 2, matching the 0 to 2 clamp in
    /// UISettings.OnValueChangeLevel. Every control's handler is subscribed here, before
    /// UISettings.Start copies the stored settings into the controls.
    /// </summary>
    static void Settings()
    {
        groups.Clear();
        Camera(0f, 0f, -10f);
        Transform canvas = Canvas();
        UISettings ui = Make("UISettings", canvas).AddComponent<UISettings>();
        ui.sliderVolumeFX = UI<Slider>("SliderVolumeFX", canvas);
        ui.sliderVolumeFX.onValueChanged.AddListener(ui.OnValueChangeVolumeFX);
        ui.sliderVolumeBG = UI<Slider>("SliderVolumeBG", canvas);
        ui.sliderVolumeBG.onValueChanged.AddListener(ui.OnValueChangeVolumeBG);
        ui.sliderLevel = UI<Slider>("SliderLevel", canvas);
        ui.sliderLevel.maxValue = 2f;
        ui.sliderLevel.onValueChanged.AddListener(ui.OnValueChangeLevel);
        ui.toggleShowInstructions = Toggle("ToggleShowInstructions", canvas, "", ui.OnValueChangeShowInstructions);
        ui.toggleRelaxMode = Toggle("ToggleRelaxMode", canvas, "", ui.OnValueChangeRelaxMode);
        ui.toggleAlignHelp = Toggle("ToggleAlignHelp", canvas, "", ui.OnValueChangeAlignHelp);
        ui.toggleFasterRender = Toggle("ToggleFasterRender", canvas, "", ui.OnValueChangeFasterRender);
        ui.dropdownLanguage = UI<Dropdown>("DropdownLanguage", canvas);
        ui.dropdownLanguage.onValueChanged.AddListener(ui.OnValueChangeLanguage);
        Navigation(canvas);
    }

    /// <summary>
    /// Local and global lists each have their own panel, scrollbar and error text, and the register
    /// panel holds the name field and its two buttons.
    /// </summary>
    static void Scores()
    {
        groups.Clear();
        Camera(0f, 0f, -10f);
        Transform canvas = Canvas();
        UIScores ui = Make("UIScores", canvas).AddComponent<UIScores>();
        ui.textScoreTitle = UI<Text>("TextScoreTitle", canvas);
        // ToggleMenu is a plain object that only holds the two list toggles.
        ui.toggleMenu = Make("ToggleMenu", canvas);
        ui.buttonLocal = Toggle("ButtonLocal", ui.toggleMenu.transform, "", ui.onClickButtonLocal).gameObject;
        ui.buttonGlobal = Toggle("ButtonGlobal", ui.toggleMenu.transform, "", ui.onClickButtonGlobal).gameObject;
        // Grouped so that Press keeps at most one of the two list toggles on.
        groups.Add(new[] { ui.buttonLocal.GetComponent<Toggle>(), ui.buttonGlobal.GetComponent<Toggle>() });

        ui.panelListScoreGlobal = Panel("PanelListScoreGlobal", canvas);
        Transform global = ui.panelListScoreGlobal.transform;
        ui.textListOrderGlobal = UI<Text>("TextListOrderGlobal", global);
        ui.textListPlayerNameGlobal = UI<Text>("TextListPlayerNameGlobal", global);
        ui.textListScoreGlobal = UI<Text>("TextListScoreGlobal", global);
        ui.scrollBarListScoreGlobal = UI<Scrollbar>("ScrollBarListScoreGlobal", global).gameObject;
        ui.textErrorMessageGlobal = UI<Text>("TextErrorMessageGlobal", canvas);

        ui.panelListScoreLocal = Panel("PanelListScoreLocal", canvas);
        Transform local = ui.panelListScoreLocal.transform;
        ui.textListOrderLocal = UI<Text>("TextListOrderLocal", local);
        ui.textListScoreLocal = UI<Text>("TextListScoreLocal", local);
        ui.scrollBarListScoreLocal = UI<Scrollbar>("ScrollBarListScoreLocal", local).gameObject;
        ui.textErrorMessageLocal = UI<Text>("TextErrorMessageLocal", canvas);

        ui.panelRegisterScore = Panel("PanelRegisterScore", canvas);
        Transform register = ui.panelRegisterScore.transform;
        ui.textScoreEnterName = UI<Text>("TextScoreEnterName", register);
        ui.inputRegisterName = UI<InputField>("InputRegisterName", register);
        ui.buttonPost = Button("ButtonPost", register, ui.onClickButtonPost).gameObject;
        ui.buttonRegister = Button("ButtonRegister", register, ui.onClickButtonRegister).gameObject;
        Navigation(canvas);
    }

    /// <summary>
    /// Every panel's controls are children of it, so each panel shows or hides them as a whole.
    /// </summary>
    static void About()
    {
        groups.Clear();
        Camera(0f, 0f, -10f);
        Transform canvas = Canvas();
        UIAbout ui = Make("UIAbout", canvas).AddComponent<UIAbout>();
        ui.textTitle = UI<Text>("TextTitle", canvas);
        ui.textAppVersion = UI<Text>("TextAppVersion", canvas);
        ui.textKoinsOrExpiration = UI<Text>("TextKoinsOrExpiration", canvas);

        ui.panelUnlocked = Panel("PanelUnlocked", canvas);
        Transform unlocked = ui.panelUnlocked.transform;
        ui.textEmail = UI<Text>("TextEmail", unlocked);
        ui.inputEmail = UI<InputField>("InputEmail", unlocked);
        ui.buttonVerify = Button("ButtonVerify", unlocked, ui.OnClickVerifyPurchase).gameObject;
        ui.textKeyCode = UI<Text>("TextKeyCode", unlocked);
        ui.inputKeyCode = UI<InputField>("InputKeyCode", unlocked);
        ui.buttonUnlock = Button("ButtonUnlock", unlocked, ui.OnClickButtonUnlock).gameObject;

        ui.panelPurchase = Panel("PanelPurchase", canvas);
        Transform purchase = ui.panelPurchase.transform;
        ui.buttonLicense = Button("ButtonLicense", purchase, ui.OnClickButtonlicense).gameObject;
        ui.buttonTokens = Button("ButtonTokens", purchase, ui.OnClickButtonTokens).gameObject;
        ui.buttonSubscription = Button("ButtonSubscription", purchase, ui.OnClickButtonSubscription).gameObject;
        ui.textAboutPurchaseLicense = UI<Text>("TextAboutPurchaseLicense", purchase);
        ui.textAboutPurchaseTokens = UI<Text>("TextAboutPurchaseTokens", purchase);
        ui.textAboutPurchaseSubscriptions = UI<Text>("TextAboutPurchaseSubscriptions", purchase);

        // Fields named Unibill point at objects whose names use "Store", so commands such as press
        // must use the object names, for example ButtonStoreRestore.
        ui.panelPurchaseUnibill = Panel("PanelPurchaseStore", canvas);
        Transform store = ui.panelPurchaseUnibill.transform;
        ui.buttonUnibillLicense = Button("ButtonStoreLicense", store, ui.OnClickButtonUnibillLicense).gameObject;
        ui.buttonUnibillTokens = Button("ButtonStoreTokens", store, ui.OnClickButtonUnibillToken).gameObject;
        ui.buttonUnibillSubscription = Button("ButtonStoreSubscription", store, ui.OnClickButtonUnibillSubscription).gameObject;
        ui.buttonUnibillRestore = Button("ButtonStoreRestore", store, ui.OnClickButtonUnibillRestore).gameObject;
        ui.textAboutPurchaseUnibillLicense = UI<Text>("TextAboutPurchaseStoreLicense", store);
        ui.textAboutPurchaseUnibillTokens = UI<Text>("TextAboutPurchaseStoreTokens", store);
        ui.textAboutPurchaseUnibillSubscription = UI<Text>("TextAboutPurchaseStoreSubscription", store);
        ui.textAboutPurchaseUnibillRestore = UI<Text>("TextAboutPurchaseStoreRestore", store);

        ui.panelSupport = Panel("PanelSupport", canvas);
        Transform support = ui.panelSupport.transform;
        ui.textAboutThankYou = UI<Text>("TextAboutThankYou", support);
        ui.buttonEmail = Button("ButtonEmail", support, ui.OnClickButtonEmail).gameObject;
        ui.buttonWebsite = Button("ButtonWebsite", support, ui.OnClickButtonWebsite).gameObject;
        ui.buttonSupport = Button("ButtonSupport", support, ui.OnClickButtonSupport).gameObject;
        ui.textAboutSupportEmail = UI<Text>("TextAboutSupportEmail", support);
        ui.textAboutSupportWebsite = UI<Text>("TextAboutSupportWebsite", support);
        ui.textAboutSupportSupport = UI<Text>("TextAboutSupportSupport", support);

        ui.panelMessages = Panel("PanelMessages", canvas);
        ui.textMessages = UI<Text>("TextMessages", ui.panelMessages.transform);
        ui.buttonMessageOption = Button("ButtonMessageOption", ui.panelMessages.transform, ui.OnClickButtonMessageOption).gameObject;
        Navigation(canvas);
    }
}
