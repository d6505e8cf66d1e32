/*
 * Holds the player's settings in static fields that last across scenes and are read by other
 * scripts, such as LanguageManager polling defaultLanguage. On Start the component copies those
 * values into its controls. The handlers, subscribed in Scenes.Settings, write each change back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettings : MonoBehaviour
{
    public static float volumeFX = 1f;
    public static float volumeBG = 0.5f;
    public static int selectionLevel;
    public static bool showInstructions = true;
    public static bool relaxMode;
    public static bool alignHelp;
    public static bool fasterRender;
    public static int defaultLanguage;
    public static string langsVersions = "";
    public static string username = "";
    public static int score;
    public static bool gamePad;
    public static int widthLimit = 1024;

    [Header("Controles")]
    public Slider sliderVolumeFX;
    public Slider sliderVolumeBG;
    public Slider sliderLevel;
    public Toggle toggleShowInstructions;
    public Toggle toggleRelaxMode;
    public Toggle toggleAlignHelp;
    public Toggle toggleFasterRender;
    public Dropdown dropdownLanguage;

    // Los controles parten de los valores guardados
    void Start()
    {
        // The options are rebuilt from langNames, so a dropdown index is the same language index
        // that LanguageManager loads.
        dropdownLanguage.ClearOptions();
        dropdownLanguage.AddOptions(new System.Collections.Generic.List<string>(LanguageManager.langNames));

        sliderVolumeFX.value = volumeFX;
        sliderVolumeBG.value = volumeBG;
        sliderLevel.value = selectionLevel;
        toggleShowInstructions.isOn = showInstructions;
        toggleRelaxMode.isOn = relaxMode;
        toggleAlignHelp.isOn = alignHelp;
        toggleFasterRender.isOn = fasterRender;
        // The values go into controls whose handlers are already subscribed, so a handler may
        // write the same value back.
        dropdownLanguage.value = defaultLanguage;
    }

    public void OnValueChangeVolumeFX(float value) { volumeFX = value; }

    public void OnValueChangeVolumeBG(float value) { volumeBG = value; }

    /// <summary>
    /// Rounds to the nearest whole level and clamps it to 0 to 2: 1.4 gives 1, 1.5 gives 2, and
    /// -0.7 becomes (int)(-0.2), which is 0.
    /// </summary>
    public void OnValueChangeLevel(float value) { selectionLevel = Mathf.Clamp((int)(value + 0.5f), 0, 2); }

    public void OnValueChangeShowInstructions(bool isOn) { showInstructions = isOn; }

    public void OnValueChangeRelaxMode(bool isOn) { relaxMode = isOn; }

    public void OnValueChangeAlignHelp(bool isOn) { alignHelp = isOn; }

    public void OnValueChangeFasterRender(bool isOn) { fasterRender = isOn; }

    public void OnValueChangeLanguage(int index) { defaultLanguage = index; }
}
