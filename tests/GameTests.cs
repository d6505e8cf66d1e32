/*
 * Plays the game scene through Sim scripts and checks GameControl's private state by reflection:
 * figures, the blocked list, ceiling, level, speed, alignval and the built counters. StartGame
 * starts a session, writes the given saved settings and seeds Unity's random generator before the
 * splash runs, so each seed gives a repeatable layout. Helpers turn the camera onto a figure's
 * forward axis to build it, wait for a bomb, or fake nineteen builds. The tests cover camera and
 * pad input, the level table, the ceiling, power-ups, bombs, the trial limit, token charging,
 * relax mode and the navigation bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// GameControl is looked up on every access rather than cached, so each test reads the object
    /// of its own session.
    /// </summary>
    static GameControl Control => Sim.Find<GameControl>("GameControl");
    /// <summary>
    /// Field and SetField reach private instance fields by name. A field name that does not exist
    /// gives a null FieldInfo, and the call then throws instead of failing an assertion.
    /// </summary>
    static T Field<T>(string name) => (T)typeof(GameControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Control);
    static void SetField(string name, object value) => typeof(GameControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Control, value);

    static List<GameObject> Figures => Field<List<GameObject>>("figures");
    /// <summary>
    /// A figure counts as live only if its Unity object still exists (the implicit bool), it is
    /// active and its name contains kind. Bombs are excluded by name, and the empty default kind
    /// matches every figure.
    /// </summary>
    static IEnumerable<GameObject> Live(string kind = "") =>
        Figures.Where(f => f && f.activeSelf && f.name.Contains(kind) && !f.name.StartsWith("Bomb"));

    /// <summary>Starts a game (the splash passes by itself) with the settings given as saved ones.</summary>
    static void StartGame(int seed, params (string key, int value)[] prefs) => StartGame(seed, false, prefs);

    static void StartGame(int seed, bool web, params (string key, int value)[] prefs)
    {
        // The preferences and the seed are set after Sim.Start but before the 7.5 seconds of
        // splash run, so they are in place before the game scene starts.
        Sim.Start(web: web);
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
        UnityEngine.Random.InitState(seed);
        Sim.Run("seconds 7.5");
        Assert.Equal("Game", Sim.Scene);
    }

    /// <summary>Turns the camera with the left arrow onto the figure's forward axis and releases the key.</summary>
    static void AlignAndRelease(GameObject figure) => Sim.Run("keydown left", "frames " + FramesToAlign(figure), "keyup left", "frames 1");

    /// <summary>The frames that turning left (50 degrees a second) takes to put the camera on the figure's forward axis.</summary>
    static int FramesToAlign(GameObject figure)
    {
        Vector3 f = figure.transform.forward;
        // Atan2(x, z) gives the forward axis as a yaw measured from +z toward +x. The turn is the
        // difference to the camera's yaw, brought into 0..360: C# % can be negative, so 360 is
        // added before the second %. Example: a target of -90 with the camera at 0 gives -90, then
        // 270. At 5/6 of a degree per frame, that is 324 frames.
        float target = (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
        float turn = ((target - Camera.main.transform.eulerAngles.y) % 360 + 360) % 360;
        return (int)Math.Round(turn / (50f / 60f));
    }

    /// <summary>Runs the game until a bomb is on screen, for at most two minutes.</summary>
    static GameObject WaitForBomb()
    {
        GameObject bomb = null;
        // Polls in two-second steps, at most sixty of them (120 seconds of game time), and stops
        // at the first active bomb; Assert.NotNull fails the test if none appeared.
        for (int i = 0; i < 60 && bomb == null; i++)
        {
            Sim.Run("seconds 2");
            bomb = Figures.FirstOrDefault(f => f && f.activeSelf && f.name == "Bomb(Clone)");
        }
        Assert.NotNull(bomb);
        return bomb;
    }

    /// <summary>With 19 figures counted as built, builds one more.</summary>
    static void BuildTheTwentiethFigure()
    {
        // Both counters are set to 19, then the first live figure is aligned and built, which
        // takes the count to twenty.
        SetField("builtCount", 19);
        SetField("prevBuiltCount", 19);
        AlignAndRelease(Live().First());
    }

    [Fact]
    public void AnAlignedFigureBlinksBeepsAndIsBuiltIntoAnExplosion()
    {
        // With AlignHelp on, an aligned figure changes its colour. The colour is read from the
        // first child's MeshRenderer before the turn and compared while the key is still held.
        StartGame(1, ("AlignHelp", 1), ("Level", 1));
        Sim.Run("seconds 2");
        GameObject figure = Live().First();
        Color before = figure.transform.GetChild(0).GetComponent<MeshRenderer>().material.color;
        Sim.Run("keydown left", "frames " + FramesToAlign(figure));
        Assert.NotEqual(before, figure.transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
        // While the figure is aligned and the key held, GameControl plays the beep. Releasing the
        // key builds the figure for 10 points. After 1.4 seconds the figure is hidden and an
        // explosion plays one of its two sounds, and it is gone two seconds later.
        Assert.Contains("GameControl pos=(0.00, 0.00, 0.00) fwd=(0.00, 0.00, 1.00) playing=beep volume=1.00", Sim.Run("objects"));
        Sim.Run("keyup left", "frames 1");
        Assert.Equal(10, UISettings.score);

        Sim.Run("seconds 1.4");
        Assert.False(figure.activeSelf);
        string objects = Sim.Run("objects");
        Assert.Matches("Explosion\\(Clone\\) pos=.* playing=explosion[12]", objects);
        Sim.Run("seconds 2");
        Assert.DoesNotContain("Explosion(Clone)", Sim.Run("objects"));
    }

    [Fact]
    public void TheCameraFollowsTheArrowKeysAMouseDragTheWheelAndARightEdgeClick()
    {
        StartGame(11);
        // Holding up for two seconds tilts the camera to 60 degrees. A drag of 100 pixels to the
        // right turns it 30 degrees, 0.3 degrees a pixel. A scroll of 6 raises the target height
        // by 1. Clicks at x 1200 set the height to 0 at y 360 and to 20 at y 720, and the camera
        // target nearly reaches 20 within five seconds.
        Sim.Run("keydown up", "seconds 2", "keyup up", "frames 1");
        Assert.Equal(60f, Camera.main.transform.eulerAngles.x, 1);
        Sim.Run("move 100 100", "frames 1", "mousedown 0", "frames 1", "move 200 100", "frames 1", "mouseup 0", "frames 1");
        Assert.Equal(30f, Camera.main.transform.eulerAngles.y, 1);
        float height = CameraControl.targetHeight;
        Sim.Run("scroll 6", "frames 1");
        Assert.Equal(height + 1f, CameraControl.targetHeight, 3);
        Sim.Run("move 1200 360", "frames 1", "mousedown 0", "frames 1", "mouseup 0", "frames 1");
        Assert.Equal(0f, CameraControl.targetHeight, 3);
        Sim.Run("move 1200 720", "frames 1", "mousedown 0", "frames 1", "mouseup 0", "seconds 5");
        Assert.Equal(20f, CameraControl.targetHeight);
        Assert.True(Sim.Find<Transform>("CameraTarget").position.y > 19.5f);
    }

    [Fact]
    public void APadTurnsTheCameraWithItsDPadAndStickAndItsAButtonBuildsAndFiresABomb()
    {
        Sim.Start();
        UnityEngine.Random.InitState(5);
        Sim.Run("pad Gamepad", "seconds 7.5");
        // Button 11 held for 60 frames gives a yaw of 50, one second at 50 degrees a second. The
        // stick at -1 for 60 frames adds another 50. The further 60 frames with the stick at 0
        // show the turn stops when it is released.
        Sim.Run("keydown joystick 1 button 11", "frames 60", "keyup joystick 1 button 11", "frames 1");
        Assert.Equal(50f, Camera.main.transform.eulerAngles.y, 1);
        Sim.Run("axis joystick 1 LX -1", "frames 60", "axis joystick 1 LX 0", "frames 60");
        Assert.Equal(100f, Camera.main.transform.eulerAngles.y, 1);

        int score = UISettings.score;
        // The stick turns at the rate FramesToAlign assumes, so button 0 then builds the aligned
        // figure and raises the score; later, button 0 fires the bomb that WaitForBomb found.
        Sim.Run("axis joystick 1 LX -1", "frames " + FramesToAlign(Live().First()), "axis joystick 1 LX 0", "key joystick 1 button 0");
        Assert.True(UISettings.score > score);

        GameObject bomb = WaitForBomb();
        Sim.Run("key joystick 1 button 0", "seconds 1.4");
        Assert.False(bomb.activeSelf);
    }

    [Fact]
    public void TheLevelTableFollowsTheScore()
    {
        StartGame(2);
        MethodInfo check = typeof(GameControl).GetMethod("CheckScore", BindingFlags.Instance | BindingFlags.NonPublic);
        // Each row gives a score with the level, speed and align tolerance CheckScore should set
        // for it. Speed goes 1, 1.4, 2, 2.8, 4, 5.2, and alignval drops 0.03 a level from 0.22.
        // Level 6 holds up to 395, 400 falls back to level 4, and 600 is back at 4 again.
        var table = new (int score, int level, float speed, float align)[] {
            (45, 0, 1f, 0.22f), (50, 1, 1f, 0.19f), (100, 2, 1.4f, 0.16f), (150, 3, 2f, 0.13f), (200, 4, 2.8f, 0.10f),
            (250, 5, 4f, 0.07f), (300, 6, 5.2f, 0.04f), (395, 6, 5.2f, 0.04f), (400, 4, 2.8f, 0.10f),
            (450, 5, 4f, 0.07f), (500, 6, 5.2f, 0.04f), (600, 4, 2.8f, 0.10f), (655, 5, 4f, 0.07f) };
        foreach (var row in table)
        {
            UISettings.score = row.score;
            // CheckScore is invoked directly after the score is set by hand, so no play happens
            // between the rows.
            check.Invoke(Control, null);
            Assert.Equal((row.level, row.speed, row.align), (Field<int>("level"), Field<float>("speed"), Field<float>("alignval")));
        }
    }

    [Fact]
    public void AStuckFigureLowersTheCeilingBuildingItRaisesItAndBelowMinus19TheGameIsOver()
    {
        StartGame(3);
        GameObject first = Live().First();
        // After 47 seconds the first figure has stopped: the ceiling is 19, the figure keeps its
        // height for another second, and it is in the blocked list.
        Sim.Run("seconds 47");
        Assert.Equal(19, Field<int>("ceiling"));
        float y = first.transform.position.y;
        Sim.Run("seconds 1");
        Assert.Equal(y, first.transform.position.y);
        Assert.Contains(first, Field<List<GameObject>>("blocked"));

        int ceiling = Field<int>("ceiling"), stuck = Field<List<GameObject>>("blocked").Count;
        // Building the stuck figure takes it off the blocked list and raises the ceiling by the
        // number of figures stuck just before; for example, 19 with two stuck gives 21. Left alone
        // for 200 seconds, the game ends.
        AlignAndRelease(first);
        Assert.DoesNotContain(first, Field<List<GameObject>>("blocked"));
        Assert.Equal(ceiling + stuck, Field<int>("ceiling"));

        Sim.Run("seconds 200");
        Assert.True(GameControl.gameOver);
    }

    [Fact]
    public void ABuiltPowerUpClearsEveryFigureOfItsKind()
    {
        StartGame(4);
        Sim.Run("seconds 30");
        // A kind with at least two live figures is picked, and one of them is renamed
        // kind(PowerUp), the name this test gives a power-up. Building it must clear every figure
        // of that kind.
        GameObject power = Live().GroupBy(f => f.name).First(g => g.Count() > 1).First();
        string kind = power.name.Replace("(Clone)", "");
        power.name = kind + "(PowerUp)";
        var others = Live().Where(f => !f.name.StartsWith(kind)).ToList();
        AlignAndRelease(power);
        Vector3 cam = Camera.main.transform.forward;
        // Other figures within 0.22 of the camera's axis, facing either way, are built along with
        // the power-up; 0.22 is the level-0 alignval in the level table. Only the rest must stay
        // active.
        var aligned = others.Where(f => (f.transform.forward - cam).magnitude < 0.22f || (f.transform.forward + cam).magnitude < 0.22f).ToList();
        Sim.Run("seconds 1.4");
        Assert.Empty(Live(kind));
        Assert.Equal(others.Except(aligned), others.Where(f => f.activeSelf));
    }

    [Fact]
    public void AClickedBombClearsTheFiguresWithinEightUnits()
    {
        StartGame(5);
        GameObject bomb = WaitForBomb();
        // Figures are split at eight units from the bomb before the click, with exactly eight
        // counting as near. The click scores 5 per near figure; 1.4 seconds later the bomb and the
        // near figures are gone, and the far ones remain.
        var near = Live().Where(f => (f.transform.position - bomb.transform.position).magnitude <= 8).ToList();
        var far = Live().Where(f => (f.transform.position - bomb.transform.position).magnitude > 8).ToList();
        Sim.Run("click Bomb(Clone)", "frames 1");
        Assert.Equal(5 * near.Count, UISettings.score);
        Sim.Run("seconds 1.4");
        Assert.False(bomb.activeSelf);
        Assert.All(near, f => Assert.False(f.activeSelf));
        Assert.All(far, f => Assert.True(f.activeSelf));
    }

    [Fact]
    public void TheTrialEndsAtTheTwentiethBuiltFigure()
    {
        StartGame(6);
        BuildTheTwentiethFigure();
        // In a trial, game over follows the twentieth build at once; 3.1 seconds later the game is
        // on About with the score reset to 0.
        Assert.True(GameControl.gameOver);
        Sim.Run("seconds 3.1");
        Assert.Equal("About", Sim.Scene);
        Assert.Equal(0, UISettings.score);
    }

    [Fact]
    public void WithTokensTheTwentiethFigureAsksTheLicenceServerToChargeOne()
    {
        StartGame(7, true);
        UIAbout.koins = 3;
        WebStandIn.ClearLog();
        BuildTheTwentiethFigure();
        Assert.Contains("/pppelmfhustyeurmnv/PPPCheck.php", WebStandIn.LogHaving("PPPCheck"));
        Sim.Run("seconds 5");
        Assert.False(GameControl.gameOver);
        Assert.Equal(3, UIAbout.koins);
        Assert.False(UIAbout.coincharged);
    }

    [Fact]
    public void AnUnlockedGameOverOpensScores()
    {
        StartGame(8);
        UIAbout.unlocked = true;
        // A ceiling of -19 puts the game at its end condition, so it ends within the 50 seconds;
        // an unlocked game then moves to Scores rather than About.
        SetField("ceiling", -19);
        Sim.Run("seconds 50");
        Assert.True(GameControl.gameOver);
        Sim.Run("seconds 3.1");
        Assert.Equal("Scores", Sim.Scene);
    }

    [Fact]
    public void RelaxModeHasThirtyFiguresNoScoreNoBombsAndEndsWhenAllAreBuilt()
    {
        // Relax mode starts with 30 figures, no bombs and no score text. Twenty seconds of play
        // neither removes figures nor ends the game; marking every entry of the private built list
        // true ends it on the next frame.
        StartGame(9, ("RelaxMode", 1));
        Assert.Equal(30, Live().Count());
        Assert.DoesNotContain("Bomb", Sim.Run("objects"));
        Assert.DoesNotContain("TextScore", Sim.Run("show"));
        Sim.Run("seconds 20");
        Assert.Equal(30, Live().Count());
        Assert.False(GameControl.gameOver);
        List<bool> built = Field<List<bool>>("built");
        for (int i = 0; i < built.Count; i++) built[i] = true;
        Sim.Run("frames 1");
        Assert.True(GameControl.gameOver);
    }

    [Fact]
    public void TheNavigationBarOpensEachScreenAndClosingSavesTheSettings()
    {
        StartGame(10);
        // Each button is pressed from the screen the previous one opened, ending back in the game.
        foreach (var (button, scene) in new[] { ("ButtonSettings", "Settings"), ("ButtonScores", "Scores"), ("ButtonAbout", "About"), ("ButtonGame", "Game") })
        {
            Sim.Run("press " + button, "frames 2");
            Assert.Equal(scene, Sim.Scene);
        }
        // The level is changed after the navigation, so the saved Level of 2 can only come from
        // the quit and the PlayerLoop reset that follow.
        UISettings.selectionLevel = 2;
        Sim.Run("quit");
        PlayerLoop.Reset();
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
    }
}
