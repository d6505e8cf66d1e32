/*
 * Draws the in-game overlay with Unity's immediate-mode GUI. It shows a game-over banner, the
 * score outside relax mode, and an instruction panel. Update clears the static showInst flag on
 * any key press, and OnGUI reads it on every pass, so the panel is gone on the next frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GUIGame : MonoBehaviour
{
    public GUIStyle goverStyle;
    public GUIStyle goverBlack;
    public GUIStyle scoreStyle;
    public Texture2D instrNormal, instrRelax;
    public GUISkin skinRest;
    /// <summary>
    /// Static, so the flag is shared by all instances and survives scene reloads. Once a key clears
    /// it, the panel stays hidden until something sets it true again.
    /// </summary>
    public static bool showInst = true;

    /// <summary>
    /// Logical layout size, recomputed at the start of every OnGUI call.
    /// </summary>
    private int maxwidth = 0;
    private int maxheight = 0;
    void Update() {
        if (showInst) {
            if (Input.anyKeyDown) {
                showInst = false;
            }
        }
    }
    void OnGUI () {
        maxwidth = Screen.width;
        maxheight = Screen.height;

        // Narrow or mobile screens are scaled uniformly by Screen.width / widthLimit and laid out
        // as if exactly widthLimit wide. For example, a 640x480 screen with a limit of 1280 gets
        // scale 0.5 and a 1280x960 layout.
        if (Screen.width<UISettings.widthLimit || PlayIntroSound.mobile) {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0,1,0)), new Vector3((float)Screen.width/UISettings.widthLimit, (float)Screen.width/UISettings.widthLimit, 1f));
            maxwidth = UISettings.widthLimit;
            maxheight = UISettings.widthLimit * Screen.height / Screen.width;
        }

        // Four black copies offset 2 pixels left, right, up and down, with the styled text drawn
        // last on top, give the centered 800x100 banner an outline.
        if (GameControl.gameOver) {
            GUI.Label(new Rect(maxwidth/2f - 400f-2, maxheight/2f-50f, 800f, 100f), LanguageManager.GetText("Game Over"), goverBlack);
            GUI.Label(new Rect(maxwidth/2f - 400f+2, maxheight/2f-50f, 800f, 100f), LanguageManager.GetText("Game Over"), goverBlack);
            GUI.Label(new Rect(maxwidth/2f - 400f, maxheight/2f-50f-2, 800f, 100f), LanguageManager.GetText("Game Over"), goverBlack);
            GUI.Label(new Rect(maxwidth/2f - 400f, maxheight/2f-50f+2, 800f, 100f), LanguageManager.GetText("Game Over"), goverBlack);
            GUI.Label(new Rect(maxwidth/2f - 400f, maxheight/2f-50f, 800f, 100f), LanguageManager.GetText("Game Over"), goverStyle);
        }
        if (!GameControl.relaxMode)
            GUI.Label(new Rect(10, maxheight-40, 50, 40), LanguageManager.GetText("Score")+": "+UISettings.score.ToString(), scoreStyle);

        if (showInst) {
            GUI.skin = skinRest;
            // For Arabic the rectangle starts at the right edge with a negative width, covering
            // the same 750-wide area but drawing the texture mirrored. The relax image is 400 tall
            // instead of 512.
            if (GameControl.relaxMode) 
                if (LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic")
                    GUI.DrawTexture(new Rect(maxwidth/2f + 375f, maxheight/2f-256, -750f, 400f), instrRelax);
                else
                    GUI.DrawTexture(new Rect(maxwidth/2f - 375f, maxheight/2f-256, 750f, 400f), instrRelax);
            else
                if (LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic")
                    GUI.DrawTexture(new Rect(maxwidth/2f + 375f, maxheight/2f-256, -750f, 512f), instrNormal);
                else
                    GUI.DrawTexture(new Rect(maxwidth/2f - 375f, maxheight/2f-256, 750f, 512f), instrNormal);

            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.skin.label.fontSize = 44;
            // The shared skin's label style is edited in place, so the text color is saved here
            // and restored once the title is drawn.
            Color normaltext = GUI.skin.label.normal.textColor;
            GUI.skin.label.normal.textColor = new Color(50f/256f,205f/256,203f/256);
            GUI.Label (new Rect(maxwidth/2f - 300, maxheight/2f-200, 600, 120), LanguageManager.GetText("GuideTitle"));

            if (LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic")
                GUI.skin.label.alignment = TextAnchor.UpperRight;
            else
                GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.skin.label.fontSize = 20;
            GUI.skin.label.normal.textColor = normaltext;

            GUI.Label(new Rect(maxwidth/2f - 300, maxheight/2f-90, 600, 110), LanguageManager.GetText("Instructions1"));
            GUI.Label(new Rect(maxwidth/2f - 300, maxheight/2f-30, 600, 110), LanguageManager.GetText("Instructions2"));
            // Relax mode shows one closing line where normal mode shows three, each row 60 units
            // below the last.
            if (GameControl.relaxMode)
                GUI.Label(new Rect(maxwidth/2f - 300, maxheight/2f+30, 600, 110), LanguageManager.GetText("Instructions6"));
            else {
                GUI.Label(new Rect(maxwidth/2f - 300, maxheight/2f+30, 600, 110), LanguageManager.GetText("Instructions3"));
                GUI.Label(new Rect(maxwidth/2f - 300, maxheight/2f+90, 600, 110), LanguageManager.GetText("Instructions4"));
                GUI.Label(new Rect(maxwidth/2f - 300, maxheight/2f+150, 600, 110), LanguageManager.GetText("Instructions5"));
            }
            // Leaves the skin's label at size 16 and left-aligned for later drawing with this
            // skin.
            GUI.skin.label.fontSize = 16;
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }
    }

}
