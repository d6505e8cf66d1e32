/*
 * Draws the top navigation bar used across scenes and handles app exit. Start sets the cursor,
 * logs analytics and detects mobile. OnGUI draws four tab buttons that load the Game, Settings,
 * Scores and About scenes, and marks the current one. Settings go to PlayerPrefs when entering
 * Game from another scene and when the application quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GUINavegation : MonoBehaviour
{
    public static GUINavegation guiNavigation;
    public GUISkin skinleft, skincenter, skinright, skinalone;
    string gamebuttontitle;
    int maxwidth = 0;
    int maxheight = 0;
    bool isMobile;
    bool quitCancelled;


    void Start() {
        // Outside Game the cursor is made visible; each load of Game increments both analytics
        // session counters.
        if (SceneManager.GetActiveScene().name!="Game") Cursor.visible = true;
        StartCoroutine(Analytiks.LogEvent("Load Scene"));
        if (SceneManager.GetActiveScene().name=="Game") {
            Analytiks.session++;
            Analytiks.totalsessions++;
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            isMobile = true;
        }
    }

    void OnGUI () {
        maxwidth = Screen.width;
        maxheight = Screen.height;

        // Same uniform scaling as the other GUI scripts: narrow or mobile screens are laid out
        // widthLimit wide.
        if (Screen.width<UISettings.widthLimit || isMobile) {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0,1,0)), new Vector3((float)Screen.width/UISettings.widthLimit, (float)Screen.width/UISettings.widthLimit, 1f));
            maxwidth = UISettings.widthLimit;
            maxheight = UISettings.widthLimit * Screen.height / Screen.width;
        }

        if (SceneManager.GetActiveScene().name=="Game")
            gamebuttontitle = LanguageManager.GetText("New Game");
        else
            gamebuttontitle = LanguageManager.GetText("Game");

        // The four 120x60 buttons span 480 units centered on the screen, at offsets -240, -120, 0
        // and +120.
        GUI.skin = skinleft;
        if (GUI.Button(new Rect(maxwidth/2-240, 0, 120, 60), gamebuttontitle)) {
            // Prefs are saved, without quitting, only when entering Game from another scene;
            // inside Game the button just reloads it.
            if (SceneManager.GetActiveScene().name!="Game") SavePrefs(false);
            SceneManager.LoadScene("Game");
        }
        GUI.skin = skincenter;
        if (GUI.Button(new Rect(maxwidth/2-120, 0, 120, 60), LanguageManager.GetText("Settings")))
        {
            SceneManager.LoadScene("Settings");
        }
        GUI.skin = skincenter;
        if (GUI.Button(new Rect(maxwidth/2, 0, 120, 60), LanguageManager.GetText("Scores")))
        {
            SceneManager.LoadScene("Scores");
        }
        GUI.skin = skinright;
        if (GUI.Button(new Rect(maxwidth/2+120, 0, 120, 60), LanguageManager.GetText("About")))
        {
            SceneManager.LoadScene("About");
        }

        // A one-item SelectionGrid with index 0 is drawn over the current scene's button so it
        // looks selected; its return value is ignored, and Game gets no such marker.
        GUI.skin = skincenter;
        if (SceneManager.GetActiveScene().name=="Settings")
            GUI.SelectionGrid(new Rect(maxwidth/2-120, 0, 120, 60), 0, new string[]{LanguageManager.GetText("Settings")}, 1);
        if (SceneManager.GetActiveScene().name=="Scores")
            GUI.SelectionGrid(new Rect(maxwidth/2, 0, 120, 60), 0, new string[]{LanguageManager.GetText("Scores")}, 1);
        GUI.skin = skinright;
        if (SceneManager.GetActiveScene().name=="About")
            GUI.SelectionGrid(new Rect(maxwidth/2+120, 0, 120, 60), 0, new string[]{LanguageManager.GetText("About")}, 1);


    }


    void OnApplicationQuit() {
        // Only the first quit is cancelled, to log it and save; the Quit that SavePrefs asks for goes through.
        if (quitCancelled) return;
        quitCancelled = true;
        Application.CancelQuit();
        StartCoroutine(Analytiks.LogEvent("Quit Game"));
        SavePrefs(true);
    }

    /// <summary>
    /// Booleans are stored as 1/0 ints. PlayerPrefs.Save flushes them before Application.Quit is
    /// called again, and the quitCancelled guard then lets that second quit through.
    /// </summary>
    void SavePrefs(bool quitting) {

        PlayerPrefs.SetFloat("VolumeFX", UISettings.volumeFX);
        PlayerPrefs.SetFloat("VolumeBG", UISettings.volumeBG);

        PlayerPrefs.SetInt("Level", UISettings.selectionLevel);
        PlayerPrefs.SetInt("ShowInstructions", UISettings.showInstructions ? 1 : 0);
        PlayerPrefs.SetInt("RelaxMode", UISettings.relaxMode ? 1 : 0);
        PlayerPrefs.SetInt("AlignHelp", UISettings.alignHelp ? 1 : 0);
        PlayerPrefs.SetInt("FasterRender", UISettings.fasterRender ? 1 : 0);
        PlayerPrefs.SetInt("Language", UISettings.defaultLanguage);
        PlayerPrefs.SetString("LangVersions", UISettings.langsVersions);
        PlayerPrefs.Save();

        if (quitting) {
            Application.Quit();
        }
    }


}
