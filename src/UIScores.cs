using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Scores scene: the global list downloaded from the server, the local top 10 kept in PlayerPrefs,
/// and a panel for posting a new score.
/// </summary>
public class UIScores : MonoBehaviour
{
    [Header("Interfaz general")]
    public Text textScoreTitle;
    public GameObject toggleMenu;
    public GameObject buttonLocal;
    public GameObject buttonGlobal;

    [Header("Componentes panel lista global")]
    public GameObject panelListScoreGlobal;
    public Text textListOrderGlobal;
    public Text textListPlayerNameGlobal;
    public Text textListScoreGlobal;
    public GameObject scrollBarListScoreGlobal;
    public Text textErrorMessageGlobal;

    [Header("Componentes panel lista local")]
    public GameObject panelListScoreLocal;
    public Text textListOrderLocal;
    public Text textListScoreLocal;
    public GameObject scrollBarListScoreLocal;
    public Text textErrorMessageLocal;

    [Header("Componentes panel de registro")]
    public GameObject panelRegisterScore;
    public Text textScoreEnterName;
    public InputField inputRegisterName;
    public GameObject buttonPost;
    public GameObject buttonRegister;

    string secretKey = "YOUR_SECRET_KEY"; // Edit this value and make sure it's the same as the one stored on the server
    string addScoreUrl = "https://www.game-scores.example/Perspectrip/addscore.php?"; //be sure to add a ? to your url
    string highscoreUrl = "https://www.game-scores.example/Perspectrip/display.php";
    string validateUrl = "https://www.game-scores.example/forum/validuser.php?";

    /// <summary>
    /// Static, so it survives scene reloads. Once true, the post panel is not offered again while
    /// the application runs.
    /// </summary>
    public static bool posted;
    string puntajes;
    int linecount = 3;
    /// <summary>
    /// Stays 0 until the global list loads, and the post panel requires lastscore &gt; 0.
    /// </summary>
    int lastscore = 0;
    int secondscore = 20;
    /// <summary>
    /// Number of local slots, stored under the keys MyScore0 to MyScore9.
    /// </summary>
    int numberMaxListScore = 10;
    int selectionList = 0;

    string[] lines = new string[0];
    string[] words = new string[0];

    string errormsgGlobal = "";
    string errormsgLocal = "";

    string numberlist = "";
    string playerlist = "";
    string scoreList = "";
    string numberListLocal = "";
    string scoreListLocal = "";
    List<int> pscores;
    int FinalScore;
    float sizeScroll = 0.3f;
    bool mobile = false;
    bool updateScore = false;

    // Start is called before the first frame update
    void Start()
    {
        initializeInterfaz();

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mobile = true; // Activar en compilacion de dispositivo movil
        }

        // The score is captured, then zeroed so that reopening the Scores scene does not offer the
        // same score again.
        FinalScore = UISettings.score;
        UISettings.score = 0; // Reset la puntacion

        inputRegisterName.text = UISettings.username;

        //Get the global highscores
        StartCoroutine(getGlobalScores());

        //Get the local scores
        getLocalScore();

        // This first pass runs before the download finishes; updateScore triggers a second pass
        // once it completes.
        showGUIScores();
    }

    public void OnValueChangeSizeGlobal()
    {
        scrollBarListScoreGlobal.GetComponent<Scrollbar>().size = sizeScroll;      
    }

    public void OnValueChangeSizeLocal()
    {
        scrollBarListScoreLocal.GetComponent<Scrollbar>().size = sizeScroll;
    }

    // Update is called once per frame
    void Update()
    {
        OnValueChangeSizeGlobal();
        OnValueChangeSizeLocal();

        // The error text also serves as the loading message. An empty string hides it.
        if (String.IsNullOrEmpty(errormsgGlobal) == false)
        {
            HelperUI.TextControl(textErrorMessageGlobal, errormsgGlobal, TextAnchor.MiddleCenter, false);
        } else {
            textErrorMessageGlobal.gameObject.SetActive(false);
        }

        if (String.IsNullOrEmpty(errormsgLocal) == false)
        {
            HelperUI.TextControl(textErrorMessageLocal, errormsgLocal, TextAnchor.MiddleCenter, false);
        }
        else
        {
            textErrorMessageLocal.gameObject.SetActive(false);
        }

        if(updateScore)
        {
            showGUIScores();
            updateScore = false;
        }
    }

    private void initializeInterfaz()
    {
        textScoreTitle.gameObject.SetActive(false);
        panelListScoreGlobal.gameObject.SetActive(false);
        panelListScoreLocal.gameObject.SetActive(false);
        panelRegisterScore.gameObject.SetActive(false);

        toggleMenu.gameObject.SetActive(true);
        buttonGlobal.GetComponent<Toggle>().isOn = true;

        buttonGlobal.GetComponentInChildren<Text>().text = LanguageManager.GetText("Global");
        buttonLocal.GetComponentInChildren<Text>().text = LanguageManager.GetText("Local");
    }

    public void onClickButtonGlobal(bool isOn)
    {
        if (isOn)
        {
            selectionList = 0;
            buttonGlobal.GetComponentInChildren<Text>().color = Color.black;
            errormsgGlobal = "";
            showGUIScores();
        }
        else
        {
            buttonGlobal.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void onClickButtonLocal(bool isOn)
    {
        if (isOn)
        {
            selectionList = 1;
            buttonLocal.GetComponentInChildren<Text>().color = Color.black;
            errormsgLocal = "";
            showGUIScores();
        }
        else
        {
            buttonLocal.GetComponentInChildren<Text>().color = Color.white;
        }
    }

    public void onClickButtonRegister()
    {
        Application.OpenURL("https://www.game-scores.example/Forums/register.html");
    }

    public void onClickButtonPost()
    {
        UISettings.username = inputRegisterName.text;
        // Truncated to 25 characters before validation and hashing, so the posted name and the
        // hashed name match.
        if (UISettings.username.Length > 25)
        {
            UISettings.username = UISettings.username.Substring(0, 25);
        }

        // The literal "Username" and an empty name are rejected, and the panel stays open.
        if (UISettings.username != "Username" && UISettings.username != "")
        {
            panelRegisterScore.gameObject.SetActive(false);
            StartCoroutine(postScore(FinalScore));
        }
    }

    /// <summary>
    /// First checks that the user exists on the forum, then sends name, score and hash in a GET
    /// request. On success it saves the username and reloads the global list.
    /// </summary>
    IEnumerator postScore(int score)
    {
        errormsgGlobal = LanguageManager.GetText("LoadingScores");

        WWWForm formdata = new WWWForm();
        formdata.AddField("forum_user", UISettings.username);

        UnityWebRequest valid = UnityWebRequest.Post(validateUrl, formdata);

        yield return valid.SendWebRequest();

        // Only an exact "EXISTS" body continues. Any other text, even with trailing whitespace,
        // takes the else branch.
        if (valid.result != UnityWebRequest.Result.ConnectionError && valid.result != UnityWebRequest.Result.ProtocolError && valid.downloadHandler.text == "EXISTS")
        {
            // The hash input is name, score digits and key joined with no separators; for "abc"
            // and 1500 it is "abc1500" followed by the key. The server must build the same string.
            string hash = Md5.Md5Sum(UISettings.username + score.ToString() + secretKey);

            // The name is URL-escaped here, but the hash was computed over the unescaped name.
            string post_url = addScoreUrl + "name=" + UnityWebRequest.EscapeURL(UISettings.username) + "&score=" + score + "&hash=" + hash;
            Debug.Log(addScoreUrl + "name=" + UnityWebRequest.EscapeURL(UISettings.username) + "&score=" + score + "&hash=" + hash);


            // post the URL to the site and create a download object to get the result
            UnityWebRequest hs_post = UnityWebRequest.Get(post_url);
            yield return hs_post.SendWebRequest(); //Wait for the download to complete

            Debug.Log(hs_post.downloadHandler.text);

            if (hs_post.result == UnityWebRequest.Result.ConnectionError || hs_post.result == UnityWebRequest.Result.ProtocolError)
            {
                // There was an error posting the high score
                Debug.Log(hs_post.error);
                errormsgGlobal = LanguageManager.GetText("ScoresInternetToPost");

                panelListScoreGlobal.gameObject.SetActive(true);
                // posted is set even on failure, so the post panel does not come back and the
                // score cannot be resent during this visit.
                posted = true;
            }
            else
            {
                // post the download text, nomally used for debugging, a good getaway message would be good here.
                Debug.Log(hs_post.downloadHandler.text);
                posted = true;
                PlayerPrefs.SetString("Username", UISettings.username);

                //Wait 1 seconds before getting the scores to be sure the new score was saved correctly
                yield return new WaitForSeconds(1);

                StartCoroutine(getGlobalScores());
            }
            hs_post.Dispose();
        }
        else
        {
            if (valid.result == UnityWebRequest.Result.ConnectionError || valid.result == UnityWebRequest.Result.ProtocolError)
            {
                // There was an error posting the high score
                errormsgGlobal = LanguageManager.GetText("ScoresInternetToPost");

                panelListScoreGlobal.gameObject.SetActive(true);
                posted = true;
            }

            // A reply that is neither EXISTS nor CLEAR, with no network error, leaves the loading
            // message in place and both panels hidden.
            if (valid.downloadHandler.text == "CLEAR")
            {
                errormsgGlobal = LanguageManager.GetText("ScoresRegister");

                panelListScoreGlobal.gameObject.SetActive(true);
                posted = true;
            }
        }
        valid.Dispose();
    }

    //Get the scores from the server
    IEnumerator getGlobalScores()
    {
        errormsgGlobal = LanguageManager.GetText("LoadingScores");

        UnityWebRequest hs_get = UnityWebRequest.Get(highscoreUrl);
        yield return hs_get.SendWebRequest();

        if (hs_get.result == UnityWebRequest.Result.ConnectionError || hs_get.result == UnityWebRequest.Result.ProtocolError)
        {
            //There was an error getting the high score
            errormsgGlobal = LanguageManager.GetText("ScoresInternetToGet");
        }
        else
        {
            // Get the download text, its in a single long string formatted using a | pipe symbol as the delimiter.
            puntajes = hs_get.downloadHandler.text;

            // Split the large string into lines
            lines = puntajes.Split("\n"[0]);

            //Count how many lines there are in the download text
            linecount = lines.Length - 1;

            //Get the last score and second score to see if the player has a score that could be listed above the top 10 scores ( to post the new score without entering a name )
            if (linecount > 0)
            {
                // This assumes a trailing newline. For "1 bob 500\n2 ann 400\n" the split gives 3
                // entries, so linecount is 2 and lastscore is 400. int.Parse throws on a
                // non-numeric last word, which ends the coroutine before updateScore is set.
                words = lines[linecount - 1].Split(" "[0]);
                lastscore = int.Parse(words[words.Length - 1]);
            }

            // lines[9] is the tenth entry, and its last word is that entry's score.
            if (lines.Length > 9 && !String.IsNullOrEmpty(lines[9]))
            {
                secondscore = int.Parse(lines[9].Split(" "[0])[lines[9].Split(" "[0]).Length - 1]);
            }

            // A body without a newline yields one entry, so the previous lists are kept unchanged.
            if (lines.Length > 1)
            {
                errormsgGlobal = "";

                numberlist = "";
                playerlist = "";
                scoreList = "";

                // Loop through the lines and show them bellow the intructions
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    //Split the lines into words using a space char as the delimiter.
                    words = lines[i].Split(" "[0]);
                    // Each line is "rank name score". The name is everything in between, so it may
                    // contain spaces.
                    numberlist = numberlist + "\n\n" + words[0];
                    // Start is the rank length, and length is the line length minus the rank and
                    // score lengths. For "1 bob 500" that is Substring(1, 5), giving " bob ".
                    playerlist = playerlist + "\n\n" + lines[i].Substring(words[0].Length, lines[i].Length - words[words.Length-1].Length - words[0].Length);
                    // Drops the trailing space, leaving " bob".
                    playerlist = playerlist.Substring(0, playerlist.Length - 1);
                    // n0 adds culture-specific group separators; 12345 becomes "12,345" under
                    // en-US.
                    scoreList = scoreList + "\n\n" + string.Format("{0:n0}", int.Parse(words[words.Length-1]));
                }

                //Remove the \n in the first line and show the lists
                numberlist = numberlist.Substring(1);
                // Only one of the two leading newlines is removed, and the same is done for all
                // three columns so they stay aligned.
                playerlist = playerlist.Substring(1);
                scoreList = scoreList.Substring(1);
            }
        }

        //Dispose of hs_get so it can be used again later.
        hs_get.Dispose();

        // The lists are redrawn by the next Update.
        updateScore = true;
    }

    //Get the local scores
    private void getLocalScore()
    {
        errormsgLocal = LanguageManager.GetText("LoadingScores");

        numberListLocal = "";
        scoreListLocal = "";

        // Create a container to store the player's local highscore
        pscores = new List<int> { };

        //Loop numberMaxScore times instead of 10 times to set 0 if no value exist on playerpref
        for (int i = 0; i < numberMaxListScore; i++)
        {
            // Missing keys read as 0, so the list always holds exactly numberMaxListScore entries.
            pscores.Add(PlayerPrefs.GetInt("MyScore" + i.ToString(), 0));
        }

        // Sort the container
        pscores.Sort();
        Debug.Log(FinalScore.ToString() + "  " + pscores[0].ToString());
        // If the new score is higher than the lowest of the local high scores, override the lowest local high score with the new high score
        if (FinalScore > pscores[0])
        {
            // Replace the lowest score
            pscores[0] = FinalScore;

            // If the new score is the lowest (lower than the first item), then it won't be sorted.  This fixes it
            pscores.Sort();

            // Save the new high score list
            for (int i = 0; i < numberMaxListScore; i++)
            {
                // Saved in ascending order: MyScore0 holds the lowest score and the last key the
                // highest. A score equal to the lowest one is not saved.
                PlayerPrefs.SetInt("MyScore" + i.ToString(), pscores[i]);
            }
        }

        // Sort the highscore from highest to lowest
        pscores.Reverse();

        // Loop through the local high scores
        for (int i = 0; i < numberMaxListScore; i++)
        {
            // Show the scores
            numberListLocal = numberListLocal + (i + 1).ToString() + "\n\n";
            // After Reverse, index 0 is the highest score, shown as rank 1.
            scoreListLocal = scoreListLocal + pscores[i].ToString() + "\n\n";
        }

        errormsgLocal = "";

        updateScore = true;
    }

    private void showGUIScores()
    {
        if (selectionList == 0)
        {
            // The score must beat the lowest listed global score, the global list must have
            // loaded, and the score must not be posted yet. This condition has to match the one
            // that opens the post panel below.
            if (!posted && FinalScore > 0 && FinalScore > lastscore && lastscore > 0 && (UIAbout.unlocked || UIAbout.koins > 0))
            {
                // Show score of player
                HelperUI.TextControl(textScoreTitle, LanguageManager.GetText("Your Score") + " " + FinalScore.ToString(), TextAnchor.MiddleCenter, false);
            }
            else
            {
                // Display the high scores
                HelperUI.TextControl(textScoreTitle, LanguageManager.GetText("Top100Scores"), TextAnchor.MiddleCenter, false);

                // The global columns are filled only when the post panel is not offered.
                HelperUI.TextControl(textListOrderGlobal, numberlist, TextAnchor.MiddleLeft, true);
                HelperUI.TextControl(textListPlayerNameGlobal, playerlist, TextAnchor.MiddleLeft, false);
                HelperUI.TextControl(textListScoreGlobal, scoreList, TextAnchor.MiddleLeft, true);
            }
        }
        else
        {
            // Display the high scores
            HelperUI.TextControl(textScoreTitle, LanguageManager.GetText("Top10Scores"), TextAnchor.MiddleCenter, false);

            HelperUI.TextControl(textListOrderLocal, numberListLocal, TextAnchor.MiddleLeft, true);
            HelperUI.TextControl(textListScoreLocal, scoreListLocal, TextAnchor.MiddleLeft, true);
        }

        //Check if we just played a game display register screen instead of the high scores
        if (!posted && FinalScore>0 && FinalScore > lastscore && lastscore > 0 && (UIAbout.unlocked || UIAbout.koins > 0))
        {
            // Hide list of global and local scores
            panelListScoreGlobal.gameObject.SetActive(false);
            panelListScoreLocal.gameObject.SetActive(false);
            panelRegisterScore.gameObject.SetActive(true);

            HelperUI.TextControl(textScoreEnterName, LanguageManager.GetText("ScoresEnterName"), TextAnchor.MiddleCenter, false);
            HelperUI.ButtonControl(buttonPost.GetComponent<Button>(), LanguageManager.GetText("Post"), TextAnchor.MiddleCenter, false);
            HelperUI.ButtonControl(buttonRegister.GetComponent<Button>(), LanguageManager.GetText("Register"), TextAnchor.MiddleCenter, false);
        } else
        {
            //Check selectlist to see which score list contains user select
            if(selectionList == 0)
            {
                panelListScoreGlobal.gameObject.SetActive(true);
                panelListScoreLocal.gameObject.SetActive(false);
            } else
            {
                panelListScoreGlobal.gameObject.SetActive(false);
                panelListScoreLocal.gameObject.SetActive(true);
            }
            panelRegisterScore.gameObject.SetActive(false);
        }
    }
}
