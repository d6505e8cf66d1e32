/*
 * Loads one language's texts from a file and serves them by key. The object persists across
 * scenes. Each frame it compares UISettings.defaultLanguage with loadedLang and reloads the whole
 * table when they differ. Because loadedLang starts at -1, the first Update always loads. GetText
 * returns the key itself for any key the table lacks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    // Nombres como los escribe Application.systemLanguage
    public static string[] langNames = { "English", "Spanish", "French", "German", "Italian", "Portuguese",
                                         "Russian", "Japanese", "Korean", "Chinese", "Arabic", "Hindi" };
    public static int loadedLang = -1;
    public static bool allDone;

    static Dictionary<string, string> texts = new Dictionary<string, string>();

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    void Update()
    {
        // Cargamos el idioma elegido cada vez que cambia
        if (UISettings.defaultLanguage != loadedLang)
        {
            LoadLanguage(UISettings.defaultLanguage);
        }
    }

    // Un archivo por idioma, una linea Clave=Texto; \n es un salto de linea
    static void LoadLanguage(int lang)
    {
        Dictionary<string, string> loaded = new Dictionary<string, string>();
        // The index picks the file name from langNames, so index 0 reads "English.txt" in the
        // Languages folder.
        string path = Path.Combine(Application.streamingAssetsPath, "Languages", langNames[lang] + ".txt");
        foreach (string line in File.ReadAllLines(path))
        {
            int equals = line.IndexOf('=');
            if (equals > 0)
            {
                // The line is split at the first '=', so a text may itself contain '='. Lines with
                // no '=' or with it first are skipped, and a repeated key keeps its last text.
                loaded[line.Substring(0, equals)] = line.Substring(equals + 1).Replace("\\n", "\n");
            }
        }
        // The table and index change only after the whole file is read, so a failed read keeps the
        // old texts and Update tries again on the next frame.
        texts = loaded;
        loadedLang = lang;
        allDone = true;
    }

    public static string GetText(string key)
    {
        string text;
        if (texts.TryGetValue(key, out text)) return text;
        return key;
    }
}
