using UnityEngine;
using UnityEngine.UI;

public class HelperUI
{
    // Pone el texto y su alineacion y lo activa; en arabe, si se pide, la izquierda pasa a la derecha
    public static void TextControl(Text text, string value, TextAnchor anchor, bool rightToLeft)
    {
        if (rightToLeft && LanguageManager.loadedLang >= 0 && LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic")
        {
            if (anchor == TextAnchor.UpperLeft) anchor = TextAnchor.UpperRight;
            if (anchor == TextAnchor.MiddleLeft) anchor = TextAnchor.MiddleRight;
            if (anchor == TextAnchor.LowerLeft) anchor = TextAnchor.LowerRight;
        }
        text.text = value;
        text.alignment = anchor;
        text.gameObject.SetActive(true);
    }

    public static void ButtonControl(Button button, string value, TextAnchor anchor, bool rightToLeft)
    {
        TextControl(button.GetComponentInChildren<Text>(), value, anchor, rightToLeft);
        button.gameObject.SetActive(true);
    }
}
