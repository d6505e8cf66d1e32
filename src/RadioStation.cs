using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections.Generic;
public class RadioStation : MonoBehaviour
{
    /// <summary>
    /// Handshake between the coroutines: empty while a fetch or pick is under way, then "loaded",
    /// "failed", "downloading" (clip assigned but not started) or "playing".
    /// </summary>
    string status = "";
    /// <summary>
    /// Whole song-list lines already chosen in the current round, compared by exact text in played.
    /// </summary>
    private List<string> playedSongs = new List<string>();

    private string song = "";
    /// <summary>
    /// Raw song list, one song per line with comma-separated fields: the name, a field not read
    /// here, and the duration in whole seconds.
    /// </summary>
    private string songs = "";

    /// <summary>
    /// Cached and downloaded file extension; it also picks the decoder, so .mp3 gives MPEG and
    /// anything else Ogg Vorbis.
    /// </summary>
    private string ext = ".ogg";
    string audioURL = "https://www.radio-host.example/audio/tripurl.txt";
    string songsURL = "https://www.radio-host.example/audio/tripsongs.txt";
    /// <summary>
    /// Current song's length in seconds, taken from the third field of its line; PlaySongs waits
    /// this long before picking the next song.
    /// </summary>
    private float tduration = 0;
    private string songfilename = "";
    private string songspath;
    /// <summary>
    /// Joined between songspath and every file name: a backslash on Windows, a slash everywhere
    /// else.
    /// </summary>
    private string separator;
    private bool offline = false;
    /// <summary>
    /// Base address fetched from audioURL; a song's download address is this text followed directly
    /// by its file name.
    /// </summary>
    private string theurl = "";
    /// <summary>
    /// Current audio request, kept in a field so OnApplicationQuit can dispose whatever is still
    /// open.
    /// </summary>
    private UnityWebRequest www;

    string gameName = "Perspectrip";
    void Awake()
    {
        // Keeps this object alive through scene loads, so playback is not cut off when the scene
        // changes.
        DontDestroyOnLoad(transform.gameObject);
    }

    void Start()
    {

        // Mobile builds use MP3 files and read their base address from a different list file.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ext = ".mp3";
            audioURL = "https://www.radio-host.example/audio/ttripurl.txt";
        }

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            songspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Library/Application Support/quabeTix Games/" + gameName + "/Songs";
            if (!Directory.Exists(songspath))
            {
                Directory.CreateDirectory(songspath);
            }
        }

        offline = false;
        separator = "/";
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            songspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Library/Application Support/quabeTix Games/" + gameName + "/Songs";
            if (!Directory.Exists(songspath))
            {
                Directory.CreateDirectory(songspath);
            }
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            songspath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Library/Caches") + "/" + gameName + "/Songs";
            if (!Directory.Exists(songspath))
            {
                Directory.CreateDirectory(songspath);
            }
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            songspath = Application.persistentDataPath + "/Songs";
            if (!Directory.Exists(songspath))
            {
                Directory.CreateDirectory(songspath);
            }
        }

        // Windows keeps the cache in a Songs folder beside the game data, written with
        // backslashes, and marks that folder hidden; CreateDirectory does nothing when the folder
        // already exists.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            string dataPath = Application.dataPath;
            dataPath = dataPath.Replace("/", "\\");
            songspath = dataPath + "\\" + "Songs";
            separator = "\\";
            Directory.CreateDirectory(songspath);
            File.SetAttributes(songspath, File.GetAttributes(songspath) | System.IO.FileAttributes.Hidden);

        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            string dataPath = Application.dataPath;
            dataPath = dataPath.Replace("/", "\\");
            songspath = dataPath + "\\" + "Songs";
            separator = "\\";
            Directory.CreateDirectory(songspath);
            File.SetAttributes(songspath, File.GetAttributes(songspath) | System.IO.FileAttributes.Hidden);
        }

        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            songspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Library/Application Support/quabeTix Games/" + gameName + "/Songs";
            if (!Directory.Exists(songspath))
            {
                Directory.CreateDirectory(songspath);
            }
        }

        // songspath must be set before PlaySongs starts, because every cache read and write joins
        // onto it.
        StartCoroutine(PlaySongs());
    }

    IEnumerator PlaySongs()
    {
        while (SceneManager.GetActiveScene().name == "Splash") //must wait splash time to end.
        {
            yield return new WaitForSeconds(1f * Time.timeScale);
        }

        StartCoroutine(GetSongsInfo()); //get songs from remote, and store locally. IF no songs, set offline to true.

        // Gives GetSongsInfo at most 10 × timeScale seconds to leave the empty status; at
        // timeScale 1, a fetch still pending after 10 s puts the player offline.
        float starttime = Time.time;
        while (status == "" && Time.time - starttime < 10f * Time.timeScale)
        {
            yield return null;
        }

        if (status == "failed" || Time.time - starttime >= 10f * Time.timeScale)
        {
            offline = true;
        }
        // With no network at all the player is offline too, whatever the fetch gave.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            offline = true;
        }

        // GetNewSong clears status first, so the wait below lasts until a song is ready or the
        // pick fails.
        StartCoroutine(GetNewSong());

        while (status == "")
        {
            yield return null;
        }
        if (status == "failed")
        {
            yield return null;
        }

        // Playback loop: a loaded clip waits 3 s and then plays only if background volume is above
        // zero. Otherwise status stays "downloading" and the check repeats every 3 s. After
        // playing, it waits the song's duration (200 s for a 200-second song at timeScale 1) and
        // starts the next pick, which resets status.
        while (true)
        {
            if (song != "" && GetComponent<AudioSource>().clip.loadState == AudioDataLoadState.Loaded && status == "downloading") //songs sometimes end several seconds early (possibly lacking something at end of file), can adjust trim setting of import clip settings to correct seems not possible
            {
                yield return new WaitForSeconds(3f * Time.timeScale);
                if (UISettings.volumeBG > 0)
                {
                    GetComponent<AudioSource>().Play();
                    status = "playing";
                    yield return new WaitForSeconds(tduration * Time.timeScale);
                    StartCoroutine(GetNewSong());
                }
            }
            yield return null;
        }
    }

    void Update()
    {
        // Only in the Settings scene does the volume follow volumeBG every frame, at half its
        // value; in other scenes it is set once per loaded clip.
        if (SceneManager.GetActiveScene().name == "Settings")
        {
            GetComponent<AudioSource>().volume = UISettings.volumeBG * 0.5f;
        }
    }

    IEnumerator GetSongsInfo() //called with coroutine. If no internet connection not going to work. IF no download, all false. If failed, it will try to play local songs, then when there are no songs, they will start from beginning.
    {
        // Clears the current song so that, while the list is refetched, PlaySongs does not treat
        // an old clip as ready.
        song = "";
        songfilename = "";
        tduration = 0;

        // The first request supplies the base address for song files; a connection or protocol
        // error sets "failed" before the list is fetched.
        UnityWebRequest urlsongs = UnityWebRequest.Get(audioURL); //url list
        yield return urlsongs.SendWebRequest();
        if (urlsongs.result == UnityWebRequest.Result.ConnectionError || urlsongs.result == UnityWebRequest.Result.ProtocolError)
        {
            status = "failed";
            urlsongs.Dispose();
            yield break;
        }
        else
        {
            theurl = urlsongs.downloadHandler.text; //url
        }
        urlsongs.Dispose();

        UnityWebRequest getsongs = UnityWebRequest.Get(songsURL);
        yield return getsongs.SendWebRequest();
        if (getsongs.result == UnityWebRequest.Result.ConnectionError || getsongs.result == UnityWebRequest.Result.ProtocolError)
        {
            status = "failed";
            getsongs.Dispose();
            yield break;
        }
        else
        {
            songs = getsongs.downloadHandler.text; //songs list
            // The raw list bytes are saved as songs.txt so that offline mode can read the same
            // list later.
            File.WriteAllBytes(songspath + separator + "songs.txt", getsongs.downloadHandler.data); //store locally
        }
        getsongs.Dispose();

        // An empty list counts as failure, which sends PlaySongs into offline mode.
        if (songs != "")
        {
            status = "loaded";
        }
        else
        {
            status = "failed";
        }
    }

    IEnumerator GetNewSong()//called with coroutine
    {
        // PlaySongs waits on this cleared status until the pick ends with "downloading" or
        // "failed".
        status = "";
        if (offline)
        {
            if (File.Exists(songspath + separator + "songs.txt"))
            {
                UnityWebRequest getsongs = UnityWebRequest.Get("file://" + songspath + separator + "songs.txt"); //if no internet start local songs file
                yield return getsongs.SendWebRequest();
                songs = getsongs.downloadHandler.text;
                // A cache folder holding fewer than three files is treated as having nothing to
                // play.
                if (Directory.GetFiles(songspath).Length < 3)
                {
                    status = "failed";
                    getsongs.Dispose();
                    yield break;
                }
                getsongs.Dispose();
            }
            else
            {
                status = "failed";
                www?.Dispose();
                yield break;
            }
        }
        //split songs, get one song with name
        string[] allsongs;
        string songline;
        string[] songinfo;
        string songname;

        // With int bounds, Random.Range excludes the upper one, so any index from 0 to Length-1
        // can come out. Example: the line "My Song,a,200" gives the file name MySong.ogg.
        allsongs = songs.Split('\n');
        songline = allsongs[UnityEngine.Random.Range(0, allsongs.Length)];
        songinfo = songline.Split(',');
        songname = songinfo[0].Replace(" ", "");
        songfilename = songname + ext;

        // Redraws, one try per frame, until the line has not been played this round and, when
        // offline, its file is in the cache.
        while (played(songline) || (offline && !File.Exists(songspath + separator + songfilename))) //make sure you don't play already played song
        {
            songline = allsongs[UnityEngine.Random.Range(0, allsongs.Length)];
            songinfo = songline.Split(',');
            songname = songinfo[0].Replace(" ", "");
            songfilename = songname + ext;
            yield return null;
        }
        playedSongs.Add(songline);
        // Once every line that can play has been played (offline, only the cached ones can), the
        // history is cleared so a new round can begin.
        if (Array.TrueForAll(allsongs, line => played(line) || (offline && !File.Exists(songspath + separator + line.Split(',')[0].Replace(" ", "") + ext))))
        {
            playedSongs.Clear();
        }
        song = songinfo[0];

        // A line without all three fields (such as the blank one after a last newline) is skipped
        // for another pick.
        if (songinfo.Length < 3)
        {
            yield return null;
            StartCoroutine(GetNewSong());
            yield break;
        }
        // The third field is parsed as whole seconds; a non-numeric value throws, which ends this
        // coroutine.
        tduration = int.Parse(songinfo[2]);

        if (!File.Exists(songspath + separator + songfilename)) // 1 we need to download
        {
            // Not cached: the song is downloaded from theurl plus its file name and decoded as the
            // chosen type. The waits below poll every 0.5 × timeScale seconds until the request
            // finishes.
            www = UnityWebRequestMultimedia.GetAudioClip(theurl + songfilename, ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS);
            yield return www.SendWebRequest(); // IMPORTANT SO WE CAN CONTINUE WHILE DOWNLOADING
            while (!www.isDone)
            {
                yield return new WaitForSeconds(0.5f * Time.timeScale); //CODE within loop will slow BUT IF WE DON'T, we will be checking far MANY times per second
            }
            // The cache copy is written with every byte bit-inverted; the local branch inverts the
            // bytes again, so the two passes cancel before decoding. Nothing is written if the
            // request failed.
            var bytes = www.downloadHandler.data;
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)~bytes[i];
            }
            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                File.WriteAllBytes(songspath + separator + songfilename, bytes); // store entire file locally
            }
            else
            {
                status = "failed";
                www.Dispose();
                yield break;
            }
        }
        else //2 we already have the file, so just load it locally
        {
            www = UnityWebRequestMultimedia.GetAudioClip("file://" + songspath + separator + songfilename, ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS);
            yield return www.SendWebRequest();
            var bytes = www.downloadHandler.data;
            www.Dispose();
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)~bytes[i];
            }
            File.WriteAllBytes(songspath + separator + "Temp" + ext, bytes);
            www = UnityWebRequestMultimedia.GetAudioClip("file://" + songspath + separator + "Temp" + ext, ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS);
            yield return www.SendWebRequest();
            File.Delete(songspath + separator + "Temp" + ext);
        }

        // Both branches end here with www holding the finished audio request; the clip is taken
        // from it before it is disposed.
        GetComponent<AudioSource>().clip = DownloadHandlerAudioClip.GetContent(www);
        GetComponent<AudioSource>().volume = UISettings.volumeBG * 0.5f;
        // Tells PlaySongs that a clip is assigned and waiting to play.
        status = "downloading";
        www.Dispose();
    }

    /// <summary>
    /// Linear search of this round's history by exact line text; a null list counts as nothing
    /// played.
    /// </summary>
    private bool played(string songline)
    {
        bool isplayed = false;
        if (playedSongs == null)
        {
            return isplayed;
        }
        for (int i = 0; i < playedSongs.Count; i++)
        {
            if (playedSongs[i] == songline)
            {
                isplayed = true;
            }
        }
        return isplayed;
    }

    void OnApplicationQuit()
    {
        if (www != null)
        {
            www.Dispose(); //if not disposed, unity will crash when closing the game
        }
    }
}
