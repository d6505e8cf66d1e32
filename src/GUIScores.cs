/*
 * Shows the score screen with two tabs: a global list downloaded as text and a local top ten kept
 * in PlayerPrefs. Start takes UISettings.score as FinalScore, resets it, starts getScores and
 * merges the score into the local list. If FinalScore beats the lowest global entry and nothing
 * has been posted, OnGUI offers a name field. Its Post button runs postScore, which validates the
 * name, sends the hashed score and fetches the list again. Update turns touch drags into the
 * scroll position OnGUI's scroll view uses on mobile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using ArabicSupport;

public class GUIScores : MonoBehaviour
{
    public GUISkin skinleft, skinright, skinrest;
    public GUIStyle CustomTextBox;
    string secretKey = "YOUR_SECRET_KEY"; // Edit this value and make sure it's the same as the one stored on the server
    string addScoreUrl = "https://www.games.example/Perspectrip/addscore.php?"; //be sure to add a ? to your url
    string highscoreUrl = "https://www.games.example/Perspectrip/display.php";
    string validateUrl = "https://www.games.example/forum/validuser.php?";
    /// <summary>
    /// Static, so after a successful post the name form stays hidden for the rest of the run, even
    /// when this scene loads again.
    /// </summary>
    public static bool posted = false;
    string puntajes;
    /// <summary>
    /// Score of the last downloaded entry, which a new score must beat to be offered for posting;
    /// stays 0 until a list with entries arrives.
    /// </summary>
    int lastscore = 0;
    int selectionList = 0;
    Vector2 scrollViewVector = Vector2.zero;
    int linecount = 3;
    int secondscore = 20;
    string[] ScoresList = new string[]{LanguageManager.GetText("Global"), LanguageManager.GetText("Local")};
    string[] lines = new string[]{};
    string[] words = new string[]{};
    string errormsg = "";
    List<int> pscores;
    int FinalScore;
    string numberlist = "";
    string playerlist = "";
    string scorelist = "";
    /// <summary>
    /// Scroll view offset and height; toplist also acts as a flag, where 80 means the post form is
    /// on screen.
    /// </summary>
    int toplist = 0;
    int heightlist = 0;
    float textscroll = 0;
    bool mobile = false;

    void Start() {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            mobile = true;
        }
        // getScores runs up to its first yield here, so the loading message is already set before
        // the first OnGUI.
        FinalScore = UISettings.score;
        StartCoroutine(getScores());
        UISettings.score = 0;

        pscores = new List<int>();
        pscores.Add(PlayerPrefs.GetInt("MyScore0", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore1", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore2", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore3", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore4", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore5", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore6", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore7", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore8", 0));
        pscores.Add(PlayerPrefs.GetInt("MyScore9", 0));
        // Local scores are kept ascending, so pscores[0] is the lowest and the one replaced. With
        // stored values 0,…,0,50,120 and a final score of 80, one 0 becomes 80, the list re-sorts
        // and all ten keys are rewritten. A score equal to the lowest is not inserted.
        pscores.Sort();
        if (FinalScore>pscores[0]) {
            pscores[0] = FinalScore;
            pscores.Sort();
            PlayerPrefs.SetInt("MyScore0", pscores[0]);
            PlayerPrefs.SetInt("MyScore1", pscores[1]);
            PlayerPrefs.SetInt("MyScore2", pscores[2]);
            PlayerPrefs.SetInt("MyScore3", pscores[3]);
            PlayerPrefs.SetInt("MyScore4", pscores[4]);
            PlayerPrefs.SetInt("MyScore5", pscores[5]);
            PlayerPrefs.SetInt("MyScore6", pscores[6]);
            PlayerPrefs.SetInt("MyScore7", pscores[7]);
            PlayerPrefs.SetInt("MyScore8", pscores[8]);
            PlayerPrefs.SetInt("MyScore9", pscores[9]);
        }
    }

    IEnumerator postScore(int score) {
        string hash; //this will be md5 of name+score+secret key 
        UnityWebRequest hs_post;

        WWWForm form = new WWWForm();
        form.AddField("forum_user", UISettings.username);
        // The name is first sent as forum_user for validation; posting goes ahead only if that
        // request succeeded and its body is exactly EXISTS.
        var valid =  UnityWebRequest.Post(validateUrl, form);
        yield return valid.SendWebRequest();
        if (!(valid.isNetworkError || valid.isHttpError) && valid.downloadHandler.text == "EXISTS") {
            // The hash is built from the unescaped username, while the name in the URL is
            // URL-escaped.
            hash = Md5.Md5Sum(UISettings.username + score.ToString() + secretKey); //make hash string using md5
            string post_url = addScoreUrl+"name="+UnityWebRequest.EscapeURL(UISettings.username)+"&score="+score.ToString()+"&hash="+hash;
            
            hs_post = UnityWebRequest.Get(post_url);  //post the url to the server and wait for it to return
            yield return hs_post.SendWebRequest();
            if (hs_post.isNetworkError || hs_post.isHttpError)
            {
                Debug.Log(hs_post.error);
                errormsg = LanguageManager.GetText("ScoresInternetToPost");
            } else {
                // On success the name is remembered and, after a one-second wait, the list is
                // fetched again so the new entry appears.
                posted = true;
                PlayerPrefs.SetString("Username",UISettings.username);
                yield return new WaitForSeconds(1.0f);
                StartCoroutine(getScores());
            }
            hs_post.Dispose();
        } else {
            // A CLEAR reply asks the player to register; any other body leaves errormsg unchanged.
            if (valid.isNetworkError || valid.isHttpError) {
                errormsg = LanguageManager.GetText("ScoresInternetToPost");
            }
            if (valid.downloadHandler.text == "CLEAR") {
                errormsg = LanguageManager.GetText("ScoresRegister");
            }
        }

        valid.Dispose();
    }

    IEnumerator getScores() {
        errormsg = LanguageManager.GetText("LoadingScores");
        UnityWebRequest hs_get = UnityWebRequest.Get(highscoreUrl);
        yield return hs_get.SendWebRequest();
        if (hs_get.isNetworkError || hs_get.isHttpError)
        {
            errormsg = LanguageManager.GetText("ScoresInternetToGet");
        }
        else
        {
            // Each line is read as rank, name words, then score, separated by spaces. The element
            // after the last newline is not an entry: for "1 Ann Lee 500\n2 Bob 300\n" the split
            // gives three elements, linecount is 2 and lastscore is 300.
            puntajes = hs_get.downloadHandler.text;
            lines = puntajes.Split("\n"[0]);
            linecount = lines.Length-1;
            if (linecount>0) {
                words = lines[linecount-1].Split(" "[0]);
                lastscore = Int32.Parse(words[words.Length-1]);
            }
            if (lines.Length>9 && lines[9]!="")
                secondscore = Int32.Parse(lines[9].Split(" "[0])[lines[9].Split(" "[0]).Length-1]);
            // The loading text is cleared only when at least one line came back, so an empty reply
            // keeps showing it.
            if (lines.Length>1) {
                errormsg = "";
                numberlist = "";
                playerlist = "";
                scorelist = "";
                for(int i=0; i<lines.Length-1; i++){
                    words = lines[i].Split(" "[0]);
                    numberlist = numberlist+"\n\n"+words[0];
                    // The name is everything between rank and score: "1 Ann Lee 500" gives
                    // Substring(1, 13-3-1) = " Ann Lee ", and the next line drops the trailing
                    // space.
                    playerlist = playerlist+"\n\n"+lines[i].Substring(words[0].Length,lines[i].Length-words[words.Length-1].Length-words[0].Length);
                    playerlist = playerlist.Substring(0,playerlist.Length-1);
                    // The n0 format adds the current culture's thousands separators, e.g. 12345 as
                    // 12,345 in English cultures.
                    scorelist = scorelist+"\n\n"+String.Format("{0:n0}", Int32.Parse(words[words.Length-1]));
                }
                // Each entry was prefixed with two newlines; dropping the first character leaves
                // one leading newline, the same in all three columns.
                numberlist = numberlist.Substring(1);
                playerlist = playerlist.Substring(1);
                scorelist = scorelist.Substring(1);
            }
        }

        hs_get.Dispose();
    }



    void Update() {
        if (mobile) {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Moved)
                {
                    // The finger's vertical movement is clamped to
                    // 0..(linecount*40+10-heightlist); 100 entries in the 463-high view allow up
                    // to 3547. If the content is shorter than the view, the upper bound is
                    // negative and the second check leaves 0.
                    textscroll = textscroll + touch.deltaPosition.y;
                    if (textscroll > (linecount*40) + 10 - heightlist) textscroll = (linecount*40) + 10 - heightlist;
                    if (textscroll < 0) textscroll = 0;
                }
            }
            scrollViewVector.y = textscroll;
        }
    }

	void OnGUI () {
        int maxwidth = Screen.width;
        int maxheight = Screen.height;

        if (Screen.width<UISettings.widthLimit || mobile) {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0,1,0)), new Vector3((float)Screen.width/UISettings.widthLimit, (float)Screen.width/UISettings.widthLimit, 1f));
            maxwidth = UISettings.widthLimit;
            maxheight = UISettings.widthLimit * Screen.height / Screen.width;
        }

        GUI.skin = skinrest;

        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        if (selectionList==0) {
            // Posting is offered only when nothing has been posted, FinalScore is positive and
            // above lastscore, a non-empty list has loaded, and UIAbout.unlocked is set or
            // UIAbout.koins is positive; the form below uses the same test.
            if (!posted && FinalScore>0 && FinalScore>lastscore && lastscore>0 && (UIAbout.unlocked || UIAbout.koins>0)) 
                GUI.Label(new Rect((maxwidth / 2) - 200, (maxheight / 2) - 260, 400, 40), LanguageManager.GetText("Your Score")+" "+FinalScore.ToString());
            else
                GUI.Label(new Rect((maxwidth / 2) - 200, (maxheight / 2) - 260, 400, 40), LanguageManager.GetText("Top100Scores"));
        } else {
            GUI.Label(new Rect((maxwidth / 2) - 200, (maxheight / 2) - 180, 400, 40), LanguageManager.GetText("Top10Scores"));
        }
        GUI.Label(new Rect((maxwidth/2)-400, maxheight-90, 800, 60), errormsg);

        GUI.skin.label.alignment = TextAnchor.UpperLeft;

        if (!posted && FinalScore>0 && FinalScore>lastscore && lastscore>0 && (UIAbout.unlocked || UIAbout.koins>0)) {
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.skin.verticalScrollbarThumb.fixedHeight = 40;
            GUI.Label(new Rect((maxwidth/2) - 300, (maxheight/2) - 200, 600, 40), LanguageManager.GetText("ScoresEnterName"));
            GUI.skin.label.alignment = TextAnchor.UpperLeft;

            UISettings.username = GUI.TextField(new Rect((maxwidth/2) - 260, (maxheight/2) - 160, 260, 60), UISettings.username);
            // Names are cut to 25 characters.
            if (UISettings.username.Length > 25) UISettings.username = UISettings.username.Substring(0, 25);

            // GUI.Button comes first in the condition so the button is always drawn; the post
            // starts only for a non-empty name other than the placeholder "Username".
            if (GUI.Button(new Rect((maxwidth/2) + 10, (maxheight/2) - 160, 120, 60), LanguageManager.GetText("Post")) && UISettings.username != "Username" && UISettings.username != "") {
                StartCoroutine(postScore(FinalScore));
            }
            if (GUI.Button(new Rect((maxwidth/2) + 140, (maxheight/2) - 160, 120, 60), LanguageManager.GetText("Register"))) {
                Application.OpenURL("https://www.games.example/Forums/register.html");
            }
            // With the form shown, the list starts lower and is shorter, and the scrollbar thumb
            // has a fixed 40-unit height; otherwise 0 lets the thumb size itself.
            toplist = 80; heightlist = 300;
        } else {
            toplist = 220; heightlist = 463;
            GUI.skin.verticalScrollbarThumb.fixedHeight = 0;
        }

        if (selectionList==0) { 
            // The three column labels overlap in one scroll area: ranks at x 0, names from 40, and
            // scores right-aligned to 398. They share the same line breaks so rows line up.
            scrollViewVector = GUI.BeginScrollView (new Rect ((maxwidth/2) - 240, (maxheight/2) - toplist, 480, heightlist), scrollViewVector, new Rect (0, 0, 400, linecount * 40 + 10));
                GUI.Label(new Rect(0, 0, 400, linecount*47), numberlist);
                GUI.Label(new Rect(40, 0, 260, linecount*47), playerlist);
                GUI.skin.label.alignment = TextAnchor.UpperRight;
                GUI.Label(new Rect(0, 0, 398, linecount*47), scorelist);
                GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.EndScrollView();
        } else {
            // Rows run from pscores[9] down to pscores[0], highest first. Padding drops two spaces
            // per digit to roughly right-align: a 3-digit score gets 14-6 = 8 spaces, a 5-digit
            // one 4. Row 10 gets one space fewer for its wider number.
            string whitespace = "                 ";
            int margintop = 360;
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 480 + margintop, 400, 40), "1.        "+whitespace.Substring(1,14-pscores[9].ToString().Length*2)+pscores[9].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 450 + margintop, 400, 40), "2.        "+whitespace.Substring(1,14-pscores[8].ToString().Length*2)+pscores[8].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 420 + margintop, 400, 40), "3.        "+whitespace.Substring(1,14-pscores[7].ToString().Length*2)+pscores[7].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 390 + margintop, 400, 40), "4.        "+whitespace.Substring(1,14-pscores[6].ToString().Length*2)+pscores[6].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 360 + margintop, 400, 40), "5.        "+whitespace.Substring(1,14-pscores[5].ToString().Length*2)+pscores[5].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 330 + margintop, 400, 40), "6.        "+whitespace.Substring(1,14-pscores[4].ToString().Length*2)+pscores[4].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 300 + margintop, 400, 40), "7.        "+whitespace.Substring(1,14-pscores[3].ToString().Length*2)+pscores[3].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 270 + margintop, 400, 40), "8.        "+whitespace.Substring(1,14-pscores[2].ToString().Length*2)+pscores[2].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 240 + margintop, 400, 40), "9.        "+whitespace.Substring(1,14-pscores[1].ToString().Length*2)+pscores[1].ToString());
            GUI.Label(new Rect((maxwidth/2) - 60, (maxheight/2) - 210 + margintop, 400, 40), "10.       "+whitespace.Substring(1,13-pscores[0].ToString().Length*2)+pscores[0].ToString());
        }

        // The tabs are disabled while the post form is visible.
        if (toplist==80) GUI.enabled = false;
        GUI.skin = skinleft;
        // Two one-item grids act as a tab pair: the first is passed selectionList and returns 0
        // when clicked; the second is passed selectionList-1, and its result is shifted back by 1.
        // From Global (0), clicking Local makes the second return 0, giving 1. From Local,
        // clicking Global sets 0, then the second, passed -1, returns -1, giving 0.
        selectionList = GUI.SelectionGrid(new Rect((maxwidth/2)-120, maxheight-60, 120, 60), selectionList, new string[]{ScoresList[0]}, 1);
        GUI.skin = skinright;
        selectionList = 1+GUI.SelectionGrid(new Rect((maxwidth/2), maxheight-60, 120, 60), selectionList-1, new string[]{ScoresList[1]}, 1);
        if (toplist==80) GUI.enabled = true;
    }


}
