/*
 * Runs the in-game overlay: Start hides every guide panel, guide line, score label and game-over
 * label, and Update then shows what the current state needs on each frame. While the static
 * showInst flag is true, Update shows either the relax-mode guide or the normal guide, chosen by
 * GameControl.relaxMode, and fills its lines from LanguageManager. The first key press clears the
 * flag, and both guide panels then stay hidden. The same loop turns on the game-over label when
 * GameControl.gameOver is set, and the score label whenever relax mode is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGame : MonoBehaviour
{
    [Header("Interfaz general")]
    public Text textScore;
    public Text textGameOver;

    [Header("Guia juego modo normal")]
    public GameObject panelGuiGame;
    public Text textGuideTitle;
    public Text textInstruction1;
    public Text textInstruction2;
    public Text textInstruction3;
    public Text textInstruction4;
    public Text textInstruction5;

    [Header("Guia juego modo relax")]
    public GameObject panelGuiGameRelax;
    public Text textGuideTitleRelax;
    public Text textInstructionRelax1;
    public Text textInstructionRelax2;
    public Text textInstructionRelax3;
    /// <summary>
    /// Static and public, so any class can read or clear it; here it is copied from the settings at
    /// Start and cleared by the first key press.
    /// </summary>
    public static bool showInst;

    // Start is called before the first frame update
    void Start()
    {
        // Copied once per scene load, so dismissing the guide does not change
        // UISettings.showInstructions and the guide returns on the next load.
        showInst = UISettings.showInstructions;

        // All parts start hidden; Update reactivates the guide panels, and sets the score and
        // game-over labels as the state requires.
        panelGuiGame.SetActive(false);
        textGuideTitle.gameObject.SetActive(false);
        textInstruction1.gameObject.SetActive(false);
        textInstruction2.gameObject.SetActive(false);
        textInstruction3.gameObject.SetActive(false);
        textInstruction4.gameObject.SetActive(false);
        textInstruction5.gameObject.SetActive(false);

        panelGuiGameRelax.SetActive(false);
        textGuideTitleRelax.gameObject.SetActive(false);
        textInstructionRelax1.gameObject.SetActive(false);
        textInstructionRelax2.gameObject.SetActive(false);
        textInstructionRelax3.gameObject.SetActive(false);

        textScore.gameObject.SetActive(false);
        textGameOver.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Input.anyKeyDown also counts mouse buttons; nothing in this class sets showInst back to
        // true afterwards.
        if (showInst && Input.anyKeyDown)
        {
            showInst = false;
        }

        if (showInst == false)
        {
            panelGuiGame.SetActive(false);
            panelGuiGameRelax.SetActive(false);
        } else
        {
            // Relax mode shows three lines using keys Instructions1, Instructions2 and
            // Instructions6; normal mode shows five lines, Instructions1 to Instructions5.
            if (GameControl.relaxMode)
            {
                panelGuiGame.SetActive(false);
                panelGuiGameRelax.SetActive(true);

                // Texts are reassigned on every frame while the guide is visible, so a language
                // change appears at once.
                HelperUI.TextControl(textGuideTitleRelax, LanguageManager.GetText("GuideTitle"), TextAnchor.MiddleCenter, false);
                HelperUI.TextControl(textInstructionRelax1, LanguageManager.GetText("Instructions1"), TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textInstructionRelax2, LanguageManager.GetText("Instructions2"), TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textInstructionRelax3, LanguageManager.GetText("Instructions6"), TextAnchor.MiddleLeft, true);

                // A uvRect with x 1 and width -1 mirrors the panel image horizontally when the
                // language setting is 10; any other value draws it unmirrored.
                if (UISettings.defaultLanguage == 10)
                {
                    panelGuiGameRelax.GetComponent<RawImage>().uvRect = new Rect(1f, 0f, -1f, 1f);
                } else
                {
                    panelGuiGameRelax.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, 1f);
                }
            } else
            {
                panelGuiGame.SetActive(true);
                panelGuiGameRelax.SetActive(false);

                HelperUI.TextControl(textGuideTitle, LanguageManager.GetText("GuideTitle"), TextAnchor.MiddleCenter, false);
                HelperUI.TextControl(textInstruction1, LanguageManager.GetText("Instructions1"), TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textInstruction2, LanguageManager.GetText("Instructions2"), TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textInstruction3, LanguageManager.GetText("Instructions3"), TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textInstruction4, LanguageManager.GetText("Instructions4"), TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textInstruction5, LanguageManager.GetText("Instructions5"), TextAnchor.MiddleLeft, true);

                if (UISettings.defaultLanguage == 10)
                {
                    panelGuiGame.GetComponent<RawImage>().uvRect = new Rect(1f, 0f, -1f, 1f);
                }
                else
                {
                    panelGuiGame.GetComponent<RawImage>().uvRect = new Rect(0f, 0f, 1f, 1f);
                }
            }
        }

        // The game-over label is only set here; this class never hides it again during the scene.
        if (GameControl.gameOver)
        {
            HelperUI.TextControl(textGameOver, LanguageManager.GetText("Game Over"), TextAnchor.MiddleCenter, false);
        }

        if(GameControl.relaxMode == false)
        {
            // Rebuilt every frame from UISettings.score, e.g. a score of 150 gives the translated
            // word followed by ": 150"; in relax mode the label keeps the hidden state from Start.
            textScore.text = LanguageManager.GetText("Score") + ": " + UISettings.score.ToString();
            textScore.gameObject.SetActive(true);
        }

    }
}
