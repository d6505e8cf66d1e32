/*
 * Drives the menu bar shared by the Game, Settings, Scores and About scenes, using the active
 * scene name to set toggle states, button labels and which scene each button loads. Start also
 * logs analytics and, on macOS, runs an end-of-frame loop that lowers the render rate when nothing
 * changes. Update relabels the buttons only in Settings, where the language can change. On the
 * first quit request, OnApplicationQuit cancels the quit, starts a "Quit Game" log and saves
 * settings to PlayerPrefs, then quits again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UINavigation : MonoBehaviour
{
    public GameObject buttonGame;
    public GameObject buttonSetting;
    public GameObject buttonScores;
    public GameObject buttonAbout;
    public GameObject scrollbarVertical;
    public GameObject scrollbarHorizontal;

    private bool isMobile;
    private int currentLanguage;
    private string sceneName;
    /// <summary>
    /// Set when LanguageManager.loadedLang differs from currentLanguage; in the Settings scene the
    /// labels are rewritten only on the call after that.
    /// </summary>
    private bool changeLanguage;
    private bool loadedScene;
    /// <summary>
    /// Starts empty, so the first captured frame never counts as identical.
    /// </summary>
    private Color[] prevPixels = new Color[0];
    private float sizeScroll = 0.3f;
    /// <summary>
    /// Lets OnApplicationQuit tell the user's quit from the second quit that SavePrefs requests.
    /// </summary>
    private bool quitCancelled;

    // Start is called before the first frame update
    void Start()
    {
        sceneName = SceneManager.GetActiveScene().name;
        if(sceneName!="Game")
        Cursor.visible = true; 

        StartCoroutine(Analytiks.LogEvent("Load Scene"));
        if (sceneName == "Game")
        {
            // Counted on every load of Game, including reloads from the New Game button.
            Analytiks.session++;
            Analytiks.totalsessions++;
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            isMobile = true; // Activar en compilacion de dispositivo movil
        }

        SetLanguageButtons();
        InitializeInterfaz();
        // Set only after InitializeInterfaz, because setting a Toggle's isOn raises its
        // value-changed event; without this guard, turning on the Game toggle in the Game scene
        // would reload the scene.
        loadedScene = true;

        Application.targetFrameRate = 60;

        // The frame-throttling loop runs only in the macOS player and editor.
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            // Stop the repaint events
            StopCoroutine(EndOfFrameUpdate());

            StartCoroutine(EndOfFrameUpdate());
        }
    }

    /// <summary>
    /// Runs once after each rendered frame. While the left mouse button is held or a touch is
    /// active, every frame renders. Otherwise, in Game it grabs the whole screen and compares it
    /// pixel by pixel with the previous grab, rendering every 10th frame when they match and every
    /// frame when they differ. Other scenes without input always drop to every 10th frame. A
    /// 1920x1080 screen gives 2,073,600 colors per grab.
    /// </summary>
    IEnumerator EndOfFrameUpdate()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            
            if (Input.GetMouseButton(0) || Input.touchCount > 0)
            {
                OnDemandRendering.renderFrameInterval = 1;
            }
            else
            {
                if (sceneName == "Game")
                {
                    Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                    // ReadPixels runs after WaitForEndOfFrame, so it copies the finished frame.
                    texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                    texture.Apply();
                    Color[] currentPixels = texture.GetPixels(0);
                    // A new texture is made on each pass, so each one is destroyed once its pixels
                    // are copied out.
                    Destroy(texture);

                    bool isIdentical = true;

                    // Check if the arrays are the same size and have the same values
                    if (currentPixels.Length == prevPixels.Length)
                    {
                        for (int i = 0; i < currentPixels.Length; i++)
                        {
                            if (currentPixels[i] != prevPixels[i])
                            {
                                isIdentical = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A length mismatch, as on the first pass or after a resize, counts as a
                        // change.
                        isIdentical = false;
                    }

                    if (isIdentical)
                    {
                        OnDemandRendering.renderFrameInterval = 10;
                    }
                    else
                    {
                        OnDemandRendering.renderFrameInterval = 1;
                    }

                    prevPixels = currentPixels;
                }
                else
                {
                    OnDemandRendering.renderFrameInterval = 10;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only Settings can change the language while the scene is open, so only there are labels
        // refreshed every frame.
        if (sceneName == "Settings")
        {
            SetLanguageButtons();
        }
    }

    private void InitializeInterfaz()
    {
        buttonGame.GetComponent<Toggle>().isOn = (sceneName == "Game");
        buttonSetting.GetComponent<Toggle>().isOn = (sceneName == "Settings");
        buttonScores.GetComponent<Toggle>().isOn = (sceneName == "Scores");
        buttonAbout.GetComponent<Toggle>().isOn = (sceneName == "About");

        buttonGame.GetComponentInChildren<Text>().color = (sceneName == "Game") ? Color.white : Color.white;
        buttonSetting.GetComponentInChildren<Text>().color = (sceneName == "Settings") ? Color.black : Color.white;
        buttonScores.GetComponentInChildren<Text>().color = (sceneName == "Scores") ? Color.black : Color.white;
        buttonAbout.GetComponentInChildren<Text>().color = (sceneName == "About") ? Color.black : Color.white;
    }

    private void SetLanguageButtons()
    {
        // Outside Settings the labels are written on every call. In Settings a change from
        // language 0 to 3 first sets currentLanguage to 3 and the flag, and labels are rewritten
        // on the next frame.
        if (changeLanguage || (sceneName!="Settings"))
        {
            // In the Game scene this button reads "New Game" and reloads the current scene.
            buttonGame.GetComponentInChildren<Text>().text = (sceneName == "Game") ? LanguageManager.GetText("New Game") : LanguageManager.GetText("Game");
            buttonSetting.GetComponentInChildren<Text>().text = LanguageManager.GetText("Settings");
            buttonScores.GetComponentInChildren<Text>().text = LanguageManager.GetText("Scores");
            buttonAbout.GetComponentInChildren<Text>().text = LanguageManager.GetText("About");

            changeLanguage = false;
        }

        if(currentLanguage != LanguageManager.loadedLang)
        {
            currentLanguage = LanguageManager.loadedLang;
            changeLanguage = true;
        }
    }

    public void OnClickButtonGame(bool isOn)
    {
        if (loadedScene & isOn)
        {
            SceneManager.LoadScene("Game");
        }
    }

    public void OnClickButtonSettings(bool isOn)
    {
        // Each of these loads its scene only when switched on and not already there; the Game
        // handler instead relies on loadedScene.
        if (!String.IsNullOrEmpty(sceneName) && sceneName != "Settings" & isOn)
        {
            SceneManager.LoadScene("Settings");
        }
    }

    public void OnClickButtonScores(bool isOn)
    {
        if (!String.IsNullOrEmpty(sceneName) && sceneName != "Scores" & isOn)
        {
            SceneManager.LoadScene("Scores");
        }
    }

    public void OnClickButtonAbout(bool isOn)
    {
        if (!String.IsNullOrEmpty(sceneName) && sceneName != "About" & isOn)
        {
            SceneManager.LoadScene("About");
        }
    }

    /// <summary>
    /// Resetting the size on each value change keeps the scrollbar handle at a fixed 0.3 of the
    /// track.
    /// </summary>
    public void OnValueChangeSizeScrollbarVertical()
    {
        scrollbarVertical.GetComponent<Scrollbar>().size = sizeScroll;

    }

    public void OnValueChangeSizeScrollbarHorizontal()
    {
        scrollbarHorizontal.GetComponent<Scrollbar>().size = sizeScroll;
    }

    void OnApplicationQuit()
    {
        // Only the first quit is cancelled, to log it and save; the Quit that SavePrefs asks for goes through.
        if (quitCancelled)
        {
            return;
        }
        // Set before CancelQuit, so the quit that SavePrefs issues returns early and goes through.
        quitCancelled = true;
        Application.CancelQuit();

        // The logging coroutine is started but not awaited; SavePrefs calls Application.Quit right
        // after.
        StartCoroutine(Analytiks.LogEvent("Quit Game"));

        SavePrefs(true);
    }

    private void SavePrefs(bool quitting)
    {
        PlayerPrefs.SetFloat("VolumeFX", UISettings.volumeFX);
        PlayerPrefs.SetFloat("VolumeBG", UISettings.volumeBG);
        PlayerPrefs.SetInt("Level", UISettings.selectionLevel);
        // Booleans are stored as 1 or 0; PlayerPrefs.Save writes everything to disk before the
        // optional quit.
        PlayerPrefs.SetInt("ShowInstructions", UISettings.showInstructions ? 1 : 0);
        PlayerPrefs.SetInt("RelaxMode", UISettings.relaxMode ? 1 : 0);
        PlayerPrefs.SetInt("AlignHelp", UISettings.alignHelp ? 1 : 0);
        PlayerPrefs.SetInt("FasterRender", UISettings.fasterRender ? 1 : 0);
        PlayerPrefs.SetInt("Language", UISettings.defaultLanguage);
        PlayerPrefs.SetString("LangVersions", UISettings.langsVersions);
        PlayerPrefs.Save();

        if (quitting)
            Application.Quit();
    }
}
