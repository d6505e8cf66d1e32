/*
 * Picks a per-platform log folder and path separator, creates the folder, reads the run count and
 * starts two coroutines: one logs a "Start Game" event, the other reports device details once.
 * LogEvent sends a single event as form fields when no queue file exists and writes it to the
 * queue file only if that post fails. When a queue file exists, it appends the new event, rewrites
 * the file and posts the whole text as one batch. The static logspath and separator set in Start
 * are what LogEvent builds the queue file name from, so Start must run before any other caller
 * logs an event.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.IO;

public class Analytiks: MonoBehaviour {
	/// <summary>
	/// Starts at 1 and is sent with every event; nothing here changes it.
	/// </summary>
	public static int session = 1;
    public static int totalsessions;
	public static int runs;
	public static bool uploadOk;
    /// <summary>
    /// logDate and timeZone are overwritten by each LogEvent call, while logspath and separator are
    /// set once in Start.
    /// </summary>
    public static string logDate, timeZone, logspath, separator;
    public static string gameName = "Perspectrip";

	void Start() {

		// Only the Windows branch replaces the separator, matching the backslashes it puts in
		// logspath; on any platform not listed below, logspath keeps its previous value, which is
		// null on first use.
		separator = "/";

		if (Application.platform==RuntimePlatform.OSXEditor) {
			// The macOS editor, macOS player and Linux branches all build the same path under the
			// user's Personal folder and the game name.
			logspath = Environment.GetFolderPath (Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
			if (!Directory.Exists (logspath)){ Directory.CreateDirectory (logspath); }
		}
		
		if (Application.platform==RuntimePlatform.OSXPlayer) {
			logspath = Environment.GetFolderPath (Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
			if (!Directory.Exists (logspath)){ Directory.CreateDirectory (logspath); }
		}

		if (Application.platform==RuntimePlatform.IPhonePlayer) {
			logspath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "Library/Caches") + "/" + gameName + "/Logs";
			if (!Directory.Exists (logspath)){ Directory.CreateDirectory (logspath); }
		}

		if (Application.platform==RuntimePlatform.Android) {
			logspath = Application.persistentDataPath + "/Logs";
			if (!Directory.Exists (logspath)){ Directory.CreateDirectory (logspath); }
		}

		if (Application.platform==RuntimePlatform.WindowsPlayer || Application.platform==RuntimePlatform.WindowsEditor) {
			logspath = Application.dataPath.Replace ("/", "\\") + "\\Logs";
			separator = "\\";
			// Directory.CreateDirectory does nothing when the folder already exists, so no Exists
			// check is needed here.
			Directory.CreateDirectory (logspath);
		}

		if (Application.platform==RuntimePlatform.LinuxPlayer) {
			logspath = Environment.GetFolderPath (Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/Logs";
			if (!Directory.Exists (logspath)){ Directory.CreateDirectory (logspath); }
		}

		// Defaults to 0 when the key has never been stored; this class only reads it.
		runs = PlayerPrefs.GetInt ("Runs", 0);
		// Both coroutines are static but are driven by this component, so they stop if its
		// GameObject is destroyed.
		StartCoroutine (LogEvent("Start Game"));
		StartCoroutine (reportDevice ());

	}

	/// <summary>
	/// Runs while the PlayerPrefs flag is 0; the flag is set only after a successful post, so a
	/// failed report is retried on the next Start.
	/// </summary>
	static IEnumerator reportDevice() {

		if (PlayerPrefs.GetInt ("AnalytiksDeviceReported", 0) == 0) {

			// Each capability is sent as the text "TRUE" or "FALSE".
			string supportsAccelerometer = "FALSE";
			if (SystemInfo.supportsAccelerometer == true) {
				supportsAccelerometer = "TRUE";
			}

			string supportsGyroscope = "FALSE";
			if (SystemInfo.supportsGyroscope == true) {
				supportsGyroscope = "TRUE";
			}

			string supportsLocationService = "FALSE";
			if (SystemInfo.supportsLocationService == true) {
				supportsLocationService = "TRUE";
			}

			string supportsImageEffects = "FALSE";
			if (SystemInfo.supportsImageEffects == true) {
				supportsImageEffects = "TRUE";
			}

			string supportsShadows= "FALSE";
			if (SystemInfo.supportsShadows == true) {
				supportsShadows= "TRUE";
			}


			string url = "https://www.studio.example/analytics/adddevice.php";
			// LogEvent builds the same value and sends it as the hash field with every post.
			string hash = Md5.Md5Sum(SystemInfo.deviceUniqueIdentifier+"HASH_SALT_PLACEHOLDER");
			// The local offset as a TimeSpan string is padded with '.' and cut to nine characters; a
			// trailing '.' means the seconds part ended at eight (a zero offset gives "00:00:00"), so
			// it is trimmed again.
			string timeZone = (DateTime.Now - DateTime.UtcNow).ToString().PadRight(9, '.').Substring(0, 9);
			// For example, a one-hour offset gives "01:00:00" or "01:00:00.0000012", both of which
			// become "01:00:00."; the final '.' is then removed.
			if (timeZone [8].ToString () == ".") {
				timeZone = timeZone.Substring (0, 8);
			}

			WWWForm form = new WWWForm();
			form.AddField("uniqueid", SystemInfo.deviceUniqueIdentifier);
			form.AddField("devicemodel", SystemInfo.deviceModel);
			form.AddField("systemmemorysize", SystemInfo.systemMemorySize);
			form.AddField("graphicsdevicename", SystemInfo.graphicsDeviceName);
			form.AddField("graphicsmemorysize", SystemInfo.graphicsMemorySize);
			form.AddField("graphicsshaderlevel", SystemInfo.graphicsShaderLevel);
			form.AddField("maxtexturesize", SystemInfo.maxTextureSize);
			form.AddField("processorcount", SystemInfo.processorCount);
			form.AddField("processortype", SystemInfo.processorType);
			form.AddField("accelerometer", supportsAccelerometer);
			form.AddField("gyroscope", supportsGyroscope);
			form.AddField("locationservice", supportsLocationService);
			form.AddField("imageeffects", supportsImageEffects);
			form.AddField("shadows", supportsShadows);
			form.AddField("timezone", timeZone);
			form.AddField("hash", hash);

			using (UnityWebRequest deviceLogPost = UnityWebRequest.Post(url, form)) {
				yield return deviceLogPost.SendWebRequest();
				// Any result other than a connection or protocol error counts as delivered.
				if (deviceLogPost.result != UnityWebRequest.Result.ConnectionError && deviceLogPost.result != UnityWebRequest.Result.ProtocolError) {
					PlayerPrefs.SetInt("AnalytiksDeviceReported", 1);
				}
			}
		}
	}

    /// <summary>
    /// Must be started as a coroutine; the queue file name is logspath, then separator, then
    /// EventAnalytics.txt.
    /// </summary>
    public static IEnumerator LogEvent(string ev) {

		string scene = SceneManager.GetActiveScene ().name;
		string url = "https://www.studio.example/analytics/addevent.php";
		string filename = logspath + separator + "EventAnalytics.txt";
		// Platforms not listed below, including the Windows editor, are reported as "Unknown".
		string theplatform = "Unknown";
		string hash = Md5.Md5Sum (SystemInfo.deviceUniqueIdentifier + "HASH_SALT_PLACEHOLDER");
		string filecontents = "";
		string url2 = "https://www.studio.example/analytics/addbatch.php";
		string filecontents2 = "";

		if (Application.platform==RuntimePlatform.OSXEditor) { theplatform = "Mac OSX Editor" ;}
		if (Application.platform==RuntimePlatform.OSXPlayer) { theplatform = "Mac OSX" ;}
		if (Application.platform==RuntimePlatform.WindowsPlayer) { theplatform = "Windows" ;}
		if (Application.platform==RuntimePlatform.LinuxPlayer) { theplatform = "Linux" ;}
		if (Application.platform==RuntimePlatform.IPhonePlayer) { theplatform = "iOS" ;}
		if (Application.platform==RuntimePlatform.Android) { theplatform = "Android" ;}
		
		// Date and time are later cut by position: date from characters 0 to 9 and time from 11 to
		// 18, which is where the invariant culture puts them ("MM/dd/yyyy HH:mm:ss").
		logDate = System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
		// A negative offset such as "-05:00:00" is exactly nine characters long, so the check
		// below leaves it whole.
		timeZone = (System.DateTime.Now - System.DateTime.UtcNow).ToString().PadRight(9, '.').Substring(0,9);
		if(timeZone[8].ToString() == "."){
			timeZone = timeZone.Substring(0,8);
		}
		
		// With no queue file the event goes alone; only on failure is it written as a
		// pipe-separated line of the queue file, which another event may have started meanwhile.
		if (!System.IO.File.Exists (filename)) {
			
			WWWForm form = new WWWForm();
			form.AddField("game", gameName);
			form.AddField("platform", theplatform);
			form.AddField("version", PlayIntroSound.gameversion);
			form.AddField("date", logDate.Substring (0, 10));
			form.AddField("time", logDate.Substring (11, 8));		
			form.AddField("tinmezone", timeZone);	
			form.AddField("scene", scene);
			form.AddField("event", ev);
			form.AddField("run", runs);
			form.AddField("session", session);
            form.AddField("totalsessions", totalsessions);
            form.AddField("osversion", SystemInfo.operatingSystem);
			// The language name is looked up by the index held in UISettings.defaultLanguage.
			form.AddField("language", LanguageManager.langNames[UISettings.defaultLanguage]);
			form.AddField("devicetype", SystemInfo.deviceType.ToString());
			form.AddField("uniqueid", SystemInfo.deviceUniqueIdentifier);
			form.AddField("store", UIAbout.appStore.ToString());
			form.AddField("hash", hash);
			
			using (UnityWebRequest logPost = UnityWebRequest.Post(url, form)) {
				yield return logPost.SendWebRequest();
				if (logPost.result == UnityWebRequest.Result.ConnectionError || logPost.result == UnityWebRequest.Result.ProtocolError) {
					// The queue line holds 16 fields in the same order as the form fields above,
					// without the hash, and each field is followed by "|", so every line ends with
					// a pipe.
					filecontents2 = gameName + "|" + theplatform + "|" + PlayIntroSound.gameversion + "|" + logDate.Substring (0, 10) + "|" + logDate.Substring (11, 8) + "|" + timeZone + "|" + scene + "|" + ev + "|" + runs.ToString () + "|" + session.ToString () + "|" + totalsessions.ToString () + "|" + SystemInfo.operatingSystem + "|" + LanguageManager.langNames[UISettings.defaultLanguage] + "|" + SystemInfo.deviceType.ToString () + "|" + SystemInfo.deviceUniqueIdentifier + "|" + UIAbout.appStore.ToString () + "|";
					// A newline is added first only when the file already exists, so the first
					// line has no leading newline.
					System.IO.File.AppendAllText(filename, (System.IO.File.Exists(filename) ? "\n" : "") + filecontents2);
				}
			}
		} else{
			
			// The pending lines are read and the file is deleted, then it is written again with
			// this event added as one more "\n"-separated line.
			filecontents = System.IO.File.ReadAllText(filename);
			System.IO.File.Delete(filename);
			
			filecontents2 = filecontents + "\n" + gameName + "|" + theplatform + "|" + PlayIntroSound.gameversion + "|" + logDate.Substring (0, 10) + "|" + logDate.Substring (11, 8) + "|" + timeZone + "|" + scene + "|" + ev + "|" + runs.ToString () + "|" + session.ToString () + "|" + totalsessions.ToString () + "|" + SystemInfo.operatingSystem + "|" + LanguageManager.langNames[UISettings.defaultLanguage] + "|" + SystemInfo.deviceType.ToString () + "|" + SystemInfo.deviceUniqueIdentifier + "|" + UIAbout.appStore.ToString () + "|";
			// The file is written before posting, so this event is kept if the batch post fails.
			System.IO.File.WriteAllText (filename, filecontents2);
			
			WWWForm form = new WWWForm();
			form.AddField("id", SystemInfo.deviceUniqueIdentifier);
			// The whole queue text goes in a single field, with the device id sent under "id".
			form.AddField("eventstext", filecontents2);
			form.AddField("hash", hash);

			using (UnityWebRequest logPost = UnityWebRequest.Post(url2, form)) {
				yield return logPost.SendWebRequest();
				// The file is removed only after a successful batch post, and only when no event was
				// added to it meanwhile; otherwise it stays and grows by one line each event.
				if (logPost.result != UnityWebRequest.Result.ConnectionError && logPost.result != UnityWebRequest.Result.ProtocolError && System.IO.File.Exists(filename) && System.IO.File.ReadAllText(filename) == filecontents2) {
					System.IO.File.Delete(filename);          
				}
			}
		}
	}
}
