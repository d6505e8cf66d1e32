// The start: does Unity's part for the game's scripts. It builds the Splash scene, runs the frame
// loop and reads typed commands from standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Both the default for new threads and the current thread use the invariant culture, so
        // parsed numbers and the floats and vectors printed by Show and Objects always use a dot
        // as the decimal mark, whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // UTF-8 output keeps non-ASCII text, such as translated labels listed by Show, intact on
        // standard output.
        Console.OutputEncoding = Encoding.UTF8;
        // The first scene is built before any command is read, so the first line already acts on
        // Splash.
        Start();
        string line;
        while (!PlayerLoop.quitting && (line = Console.ReadLine()) != null) Execute(line);
        // Reached either when standard input ends or when a command or a frame has set quitting;
        // Quit is called in both cases.
        PlayerLoop.Quit();
    }

    /// <summary>Registers the scene builders and loads Splash, as the game's first scene.</summary>
    public static void Start()
    {
        Scenes.Register();
        PlayerLoop.LoadScene("Splash");
    }

    /// <summary>
    /// Advances up to count frames one at a time and stops early once quitting is set; a count of
    /// zero or less runs no frame. After each frame, a quit asked for by the game's scripts through
    /// Application.quitRequested ends the run.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count && !PlayerLoop.quitting; i++)
        {
            PlayerLoop.Frame();
            if (Application.quitRequested) PlayerLoop.Quit();
        }
    }

    /// <summary>
    /// Only objects active in the hierarchy match, and the name must be exact; with duplicate names
    /// the first in PlayerLoop.Objects wins. The ArgumentException for no match is caught and
    /// reported by Execute.
    /// </summary>
    static GameObject Find(string name) => PlayerLoop.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy)
        ?? throw new ArgumentException("no active object named " + name);

    /// <summary>
    /// Invariant parsing reads "0.5" as one half on every machine; text that is not a number throws
    /// a FormatException, which Execute reports.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Splits a line into a command word and the rest, and for commands with several values also
    /// splits the rest on single spaces. For "move 10 20", words[0] is "move", rest is "10 20" and
    /// args is {"10", "20"}. The four caught exception kinds print "command failed" and leave the
    /// read loop running.
    /// </summary>
    public static void Execute(string line)
    {
        // The limit of two parts keeps everything after the first space in rest, so names and text
        // that contain spaces stay whole.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        string[] args = rest.Split(' ');
        try
        {
            switch (words[0])
            {
                // A blank or all-space line does nothing.
                case "": break;
                case "frames": Frames(int.Parse(rest)); break;
                // Seconds become frames at 60 a second, rounded: "seconds 1.5" gives 90 frames and
                // "seconds 0.01" gives Math.Round(0.6) = 1.
                case "seconds": Frames((int)Math.Round(Number(rest) * 60)); break;
                case "keydown": Input.SetKey(rest, true); break;
                case "keyup": Input.SetKey(rest, false); break;
                // The key is held for one frame and released with another frame after it, so
                // scripts see the press and the release in separate frames.
                case "key": Input.SetKey(rest, true); Frames(1); Input.SetKey(rest, false); Frames(1); break;
                case "mousedown": Input.SetMouseButton(int.Parse(rest), true); break;
                case "mouseup": Input.SetMouseButton(int.Parse(rest), false); break;
                case "move": Input.MoveMouse(Number(args[0]), Number(args[1])); break;
                case "scroll": Input.Scroll(Number(rest)); break;
                case "pad": Input.PlugPad(rest); break;
                // The axis name is everything before the last space and the value is the last
                // word: "axis joystick 1 LX 0.5" sets "joystick 1 LX" to 0.5. With no space,
                // LastIndexOf gives -1 and Substring throws an ArgumentOutOfRangeException, which
                // is reported as a failed command.
                case "axis": Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), Number(args[^1])); break;
                // Sends OnMouseDown to the object's scripts, as a mouse press on it would, instead
                // of going through a Button.
                case "click": Find(rest).SendMessage("OnMouseDown"); break;
                // The text is rest minus the first word, trimmed: "type InputEmail a b" sets the
                // field to "a b".
                case "type": Find(args[0]).GetComponent<InputField>().text = rest.Substring(args[0].Length).Trim(); break;
                case "press": Press(Find(rest)); break;
                case "slider": Find(args[0]).GetComponent<Slider>().value = Number(args[1]); break;
                case "dropdown": Find(args[0]).GetComponent<Dropdown>().value = int.Parse(args[1]); break;
                case "show": Console.Write(Show()); break;
                case "objects": Console.Write(Objects()); break;
                case "quit": PlayerLoop.Quit(); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
        {
            // Only the message is printed; the command's earlier steps, such as frames already
            // run, are not undone.
            Console.WriteLine("command failed: " + e.Message);
        }
    }

    /// <summary>A button's click, or a toggle's: on (switching its group's others off) or off.</summary>
    static void Press(GameObject go)
    {
        // A toggle being switched on first turns off every other member of each group that holds
        // it, and only then flips itself. Its own handlers therefore run after the others are off.
        // Switching on ButtonGlobal while ButtonLocal is on turns Local off, then Global on.
        // Pressing a toggle that is already on just turns it off and leaves the others alone.
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle == null) { go.GetComponent<Button>().onClick.Invoke(); return; }
        if (!toggle.isOn)
            foreach (Toggle other in Scenes.groups.Where(g => g.Contains(toggle)).SelectMany(g => g))
                if (other != toggle) other.isOn = false;
        toggle.isOn = !toggle.isOn;
    }

    /// <summary>
    /// Turns newlines into " | " so each control stays on one output line.
    /// </summary>
    static string Flat(string s) => s.Replace("\n", " | ");

    /// <summary>The scene's name, every active control and text, and the links opened since the last show.</summary>
    public static string Show()
    {
        var sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        foreach (GameObject go in PlayerLoop.Objects.Where(o => o.activeInHierarchy))
        {
            // A Text is listed alone only when its parent is not a Selectable and it is not empty,
            // so the labels of buttons and toggles are not printed twice.
            Text text = go.GetComponent<Text>();
            // The checks run in a fixed order (Button, Toggle, Slider, Dropdown, InputField, then
            // Text), and the first component found decides the line. A dropdown whose value is out
            // of range prints without option text, through ElementAtOrDefault.
            if (go.GetComponent<Button>() is Button b)
                sb.AppendLine($"button {go.name}: {Flat(b.GetComponentInChildren<Text>().text)}");
            else if (go.GetComponent<Toggle>() is Toggle t)
                sb.AppendLine($"toggle {go.name} {(t.isOn ? "on" : "off")}: {Flat(t.GetComponentInChildren<Text>().text)}");
            else if (go.GetComponent<Slider>() is Slider s)
                sb.AppendLine($"slider {go.name} = {s.value.ToString(CultureInfo.InvariantCulture)}");
            else if (go.GetComponent<Dropdown>() is Dropdown d)
                sb.AppendLine($"dropdown {go.name} = {d.value} {d.options.ElementAtOrDefault(d.value)?.text}");
            else if (go.GetComponent<InputField>() is InputField f)
                sb.AppendLine($"input {go.name} = {f.text}");
            else if (text != null && go.transform.parent?.GetComponent<Selectable>() == null && text.text != "")
                sb.AppendLine($"text {go.name} [{text.alignment}]: {Flat(text.text)}");
        }
        // The list is cleared after printing, so each opened link is reported by exactly one Show.
        foreach (string url in Application.openedURLs) sb.AppendLine("opened " + url);
        Application.openedURLs.Clear();
        return sb.ToString();
    }

    /// <summary>The scene's name, then its active objects outside the UI: position, forward direction, velocity and sound.</summary>
    public static string Objects()
    {
        var sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        // Only root objects are walked, and the root named "Canvas" is skipped, so UI controls
        // stay out of this listing. For roots, activeSelf is the same as activeInHierarchy.
        foreach (GameObject go in PlayerLoop.Objects.Where(o => o.transform.parent == null && o.activeSelf && o.name != "Canvas"))
            Describe(go, 0, sb);
        return sb.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder sb)
    {
        // Indents two spaces per depth, so a grandchild of a root starts with four spaces.
        // Velocity is added only for non-kinematic bodies and sound only while a clip plays; each
        // active child is then described one level deeper.
        sb.Append(new string(' ', depth * 2)).Append($"{go.name} pos={go.transform.position} fwd={go.transform.forward}");
        if (go.GetComponent<Rigidbody>() is Rigidbody rb && !rb.isKinematic) sb.Append($" velocity={rb.velocity}");
        if (go.GetComponent<AudioSource>() is AudioSource a && a.isPlaying) sb.Append($" playing={a.clip.name} volume={a.volume:F2}");
        sb.AppendLine();
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, sb);
    }
}
