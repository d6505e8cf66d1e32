/*
 * Runs a licence and purchase screen drawn with Unity's immediate-mode GUI. Depending on the store
 * flags, the locked panel shows either in-app store buttons or PayPal buy buttons, plus email and
 * key code fields. Static fields such as unlocked, koins, expiration and messageString hold the
 * outcome, and OnGUI reads them on every pass to choose what to draw. Start resets that state and
 * launches UrlUseXC, which decides whether the Buy coroutines create an Express Checkout through
 * the API or open a fixed button URL. After an Express Checkout, DelayedVerification polls
 * VerifyXCPurchase, fills in the payer email and runs VerifyPurchase, which can fill in the key
 * code; the Unlock button then runs checkRegister to bind that key to this device.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class GUIAbout : MonoBehaviour
{
	/// <summary>
	/// Bound to the email text field in OnGUI. Update watches it to show the Verify button, and
	/// VerifyPurchase sends it to the server.
	/// </summary>
	private string emailString = "";
	private string keycodeString = "";
	/// <summary>
	/// Email plus key code as they were at the end of the previous Update, used to detect the frame
	/// on which both fields become empty.
	/// </summary>
	private string prevCredentials = "";
	/// <summary>
	/// OnGUI switches both widths between 480 and 350 so a Verify or Unlock button fits beside the
	/// field; 580 lasts only until the first locked-panel pass.
	/// </summary>
	private int emailFieldWidth = 580;
	private int keycodeFieldWidth = 580;
	/// <summary>
	/// Status text shown below the fields. While it is non-empty and the game is locked with no
	/// tokens, it replaces the purchase buttons.
	/// </summary>
	public static string messageString = "";

	public GUIStyle CustomText;
	public GUIStyle TitleText;
	public Texture2D blackBox;

	/// <summary>
	/// OnGUI shows the store buttons only when both of these flags are true; otherwise it shows the
	/// typed-credentials fields and the PayPal buttons. Start resets both to false.
	/// </summary>
	public static bool unibill = false;
	public static bool iapReady = false;

	public static string AsciiChars = "                                 ! #$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[ ]^_`abcdefghijklmnopqrstuvwxyz{|}~ ";
	/// <summary>
	/// Set in Start from the runtime platform. It is sent as the OS field in registration posts and
	/// used in the support email subject; it keeps its previous value on platforms Start does not
	/// list.
	/// </summary>
	public static string theplatform;
	/// <summary>
	/// First entry of getMacAddresses, taken when Unlock is accepted and sent as the MAC field by
	/// the registration coroutines.
	/// </summary>
	public static string themacaddress;
	/// <summary>
	/// Check endpoints by key type: themaddress for full licence keys, thepaddress for token keys,
	/// thesaddress for subscription keys, and datesaddress for VerifyPurchase's email lookup.
	/// </summary>
	public static string themaddress = "https://www.studio.example/api/SQLCheck.php";
	public static string thepaddress = "https://www.studio.example/api/PPPCheck.php";
	public static string theppaddress = "https://www.studio.example/api/PPPSubs.php";
	public static string thesaddress = "https://www.studio.example/api/MSSCheck.php";
	public static string datesaddress = "https://www.studio.example/api/SQLCheckDates2.php";
	/// <summary>
	/// True once a licence or subscription key is bound to this device. Together with koins &gt; 0,
	/// it hides the locked panel.
	/// </summary>
	public static bool unlocked = false;
	/// <summary>
	/// Remaining play tokens. Start sets 10, and checkRegister overwrites it with the server's
	/// count for token keys.
	/// </summary>
	public static int koins;
	public static bool coincharged = false;
	/// <summary>
	/// Chooses the restore UI and the version label, and stops the Cmd+L relock when it is
	/// Unlocked.
	/// </summary>
	public static AppStore appStore = AppStore.quabetix;
	/// <summary>
	/// Subscription end date shown by OnGUI. checkRegister replaces it with the date the server
	/// returns.
	/// </summary>
	public static string expiration = "";
	public static bool showOK = false;
	public static IAPManager IAP = null;

	public GUISkin skinrest;
	public GUISkin skincolor;

	public static string gameName = "Perspectrip";
 	public static string gameNameKEY = "Perspectrip";
	public static string gameNameURL = "Perspectrip";

	/// <summary>
	/// Set by DelayedVerification when the player is back in the app before payment is confirmed.
	/// It makes OnGUI show a Cancel button that reloads the scene.
	/// </summary>
	private bool showCancel;

	/// <summary>
	/// Hides the store subscription button, but only when running on iOS.
	/// </summary>
	public bool disableSubscription;

	/// <summary>
	/// Last server reply, shared by checkRegister and the three registration coroutines; "Error"
	/// marks a failed request.
	/// </summary>
	private string theresult;

	//this is PayPal stuff
	private PayPalLibrary.PayPalAPICaller PayPalAPI;
	private string buyURL;

	/// <summary>
	/// Number of VerifyPurchase attempts, mirrored to the "VT" pref. Once it exceeds 9, further
	/// checks are refused.
	/// </summary>
	private int verifyTries;

	/// <summary>
	/// True when the Buy coroutines should create an Express Checkout through the API instead of
	/// opening a fixed button URL. It is set by UrlUseXC and on Linux, and cleared when checkout
	/// creation fails.
	/// </summary>
	private bool useXC;
	/// <summary>
	/// True while an Express Checkout is waiting for confirmation. Update uses it so that it does
	/// not clear the message or show Verify during that time.
	/// </summary>
	private bool XCstarted;
	private bool showXCVerify;
	/// <summary>
	/// Shows the Verify button beside the email field. Update sets and clears it from what the
	/// fields contain.
	/// </summary>
	private bool showRegVerify;
	/// <summary>
	/// Draws the black backdrop. It is read near the top of OnGUI before that same pass updates it,
	/// so it reflects the previous pass's lock state.
	/// </summary>
	private bool coverBox;

	/// <summary>
	/// Ends DelayedVerification's polling loop once VerifyXCPurchase confirms the payment.
	/// </summary>
	private bool XCverified;
	private bool appFocus;

	/// <summary>
	/// Logical layout size used for every rect. It equals the screen size, or the width limit and a
	/// proportional height when OnGUI applies its scaling matrix.
	/// </summary>
	private int maxwidth;
	private int maxheight;

	private void Start ()
	{			
		showCancel = false;
		showOK = false;
		messageString = "";
		// Writing 0 before reading means verifyTries always starts at 0 here, so the attempt limit
		// applies per scene load rather than across sessions.
		PlayerPrefs.SetInt ("VT", 0);
		verifyTries = PlayerPrefs.GetInt ("VT", 0);

		// Live (non-sandbox) API caller for the Express Checkout path. Each call's ReturnMessage
		// carries back the redirect URL or the error text.
		PayPalAPI = new PayPalLibrary.PayPalAPICaller ();
		PayPalAPI.ReturnMessage = "";
		PayPalAPI.Sandbox = false;
		PayPalAPI.SetCredentials ("PAYPAL_API_USERNAME",
			"PAYPAL_API_PASSWORD",
			"PAYPAL_API_SIGNATURE");

		// The request finishes some frames later and can still change useXC after the Linux check
		// below. A network error sets it to false even on Linux.
		StartCoroutine (UrlUseXC ());
			
		if (Application.platform == RuntimePlatform.LinuxPlayer) 
		{
			useXC = true;
		}


		// ***************** Purchase Verification Start *****************

		if (Application.platform == RuntimePlatform.OSXEditor) 	theplatform = "Mac OS X - Editor";
		// theplatform keeps its previous value on platforms not listed here.
		if (Application.platform == RuntimePlatform.OSXPlayer) 	theplatform = "Mac OS X";
		if (Application.platform == RuntimePlatform.WindowsPlayer) 	theplatform = "Windows";
		if (Application.platform == RuntimePlatform.LinuxPlayer) 	theplatform = "Linux";
		if (Application.platform == RuntimePlatform.Android) 		theplatform = "Android";
		if (Application.platform == RuntimePlatform.IPhonePlayer) 	theplatform = "iOS";

		// Every load starts locked with 10 tokens and a preset expiration. Because koins > 0,
		// OnGUI shows the token count rather than the purchase panel until checkRegister or Cmd+L
		// changes it.
		unlocked = false;
		koins = 10;
		expiration = "2022-12-31";
		unibill = false;
		iapReady = false;
	}

	/// <summary>
	/// Fetches a remote flag file. Only a body of exactly "true" enables Express Checkout, a
	/// connection or HTTP error disables it, and any other body leaves useXC as it was.
	/// </summary>
	private IEnumerator UrlUseXC()
	{
		UnityWebRequest urlUseXC = UnityWebRequest.Get ("https://www.studio.example/Payment/UseExpressCheckout.txt");
		yield return urlUseXC.SendWebRequest ();
		if (urlUseXC.result == UnityWebRequest.Result.ConnectionError || urlUseXC.result == UnityWebRequest.Result.ProtocolError) {
			useXC = false;
		} else {
			if (urlUseXC.downloadHandler.text == "true") {
				useXC = true;
			}
		}
	}
	
	/// <summary>
	/// On the Express Checkout path, clears the credentials, shows the return prompt and creates a
	/// 4.95 USD checkout. On success, "&amp;useraction=commit" is appended to the returned
	/// redirect. On failure it waits, then falls back to the fixed buy-button URL and turns Express
	/// Checkout off. Either URL is opened in the browser, and polling starts only if Express
	/// Checkout is still on, using the same amount so the later confirmation matches.
	/// </summary>
	private IEnumerator BuyNow()
	{
		if (useXC) {
			XCstarted = true;
			emailString = "";
			keycodeString = "";
			XCverified = false;
			messageString = LanguageManager.GetText ("AboutPleaseReturn");
			// Yields one frame so OnGUI draws the prompt before the ExpressCheckout call runs
			// within the next frame.
			yield return null;

			PayPalAPI.ReturnMessage = "";

			bool success;

			try{
				success = PayPalAPI.ExpressCheckout("https://www.studio.example/ThankYou/XCthankyou.php", "https://www.studio.example/ThankYou/cancel.html", gameName + " Game", "4.95", "USD", true);
			}catch(System.Exception exception){
				Debug.Log (exception);
				success = false;
				// An exception counts as failure. The connectivity message shows for the 2 seconds
				// below and is then cleared.
				messageString = LanguageManager.GetText ("AboutConnectivityError");
			}

			if (success)
			{
				// successfully created the payment
				buyURL = PayPalAPI.ReturnMessage + "&useraction=commit";
			} else {
				// WaitForSeconds counts scaled time, so multiplying by timeScale keeps the real
				// delay at about 2 seconds. For example, at timeScale 0.5 it waits 1 scaled
				// second, which is 2 real seconds.
				yield return new WaitForSeconds (2f * Time.timeScale);
				messageString = "";
				buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=LICENSE_BUTTON_ID";	// buy now button
				useXC = false;
				XCstarted = false;
			}
		} else {
			buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=LICENSE_BUTTON_ID";	// buy now button
		}

		Application.OpenURL (buyURL);

		// Only the API path polls for confirmation. After the fixed button, the player must type
		// the email and press Verify.
		if (useXC) {
			StartCoroutine(DelayedVerification("4.95"));
		}
	}
	
	/// <summary>
	/// Same flow as BuyNow for the 10-token package at 0.99 USD, with its own hosted button.
	/// Polling confirms 0.99 so the amount matches the checkout.
	/// </summary>
	private IEnumerator BuyTokens()
	{
		if (useXC) {
			XCstarted = true;
			emailString = "";
			keycodeString = "";
			XCverified = false;
			messageString = LanguageManager.GetText ("AboutPleaseReturn");
			yield return null;

			PayPalAPI.ReturnMessage = "";

			bool success;

			try{
				success = PayPalAPI.ExpressCheckout("https://www.studio.example/ThankYou/XCthankyou.php", "https://www.studio.example/ThankYou/cancel.html", "10 Tokens Package", "0.99", "USD", true);
			}catch(System.Exception exception){
				Debug.Log (exception);
				success = false;
				messageString = LanguageManager.GetText ("AboutConnectivityError");
			}

			if (success)
			{
				// successfully created the payment
				buyURL = PayPalAPI.ReturnMessage + "&useraction=commit";
			} else {
				yield return new WaitForSeconds (2f * Time.timeScale);
				messageString = "";
				buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=TOKENS_BUTTON_ID";	// buy now button
				useXC = false;
				XCstarted = false;
			}
		} else {
			buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=TOKENS_BUTTON_ID";	// buy now button

		}

		Application.OpenURL (buyURL);
		if (useXC) {
			StartCoroutine(DelayedVerification("0.99"));
		}
	}
	
	/// <summary>
	/// Same flow as BuyNow for the monthly subscription at 4.95 USD, with the subscription hosted
	/// button as the fallback.
	/// </summary>
	private IEnumerator BuySubscription()
	{
		if (useXC) {
			XCstarted = true;
			emailString = "";
			keycodeString = "";
			XCverified = false;
			messageString = LanguageManager.GetText ("AboutPleaseReturn");
			yield return null;

			PayPalAPI.ReturnMessage = "";

			bool success;

			try{
				success = PayPalAPI.ExpressCheckout("https://www.studio.example/ThankYou/XCthankyou.php", "https://www.studio.example/ThankYou/cancel.html", "Monthly Subscription", "4.95", "USD", true);
			}catch(System.Exception exception){
				Debug.Log (exception);
				success = false;
				messageString = LanguageManager.GetText ("AboutConnectivityError");
			}

			if (success)
			{
				// successfully created the payment
				buyURL = PayPalAPI.ReturnMessage + "&useraction=commit";
			} else {
				yield return new WaitForSeconds (2f * Time.timeScale);
				messageString = "";
				buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=SUBSCRIPTION_BUTTON_ID";	// buy now button
				useXC = false;
				XCstarted = false;
			}
		} else {
			buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=SUBSCRIPTION_BUTTON_ID";	// buy now button
		}

		Application.OpenURL (buyURL);
		if (useXC) {
			StartCoroutine(DelayedVerification("4.95"));
		}
	}

	/// <summary>
	/// Focus state lets DelayedVerification prompt only when the player has come back to the game.
	/// </summary>
	private void OnApplicationFocus(bool focus) {
		appFocus = focus;
	}

	/// <summary>
	/// Gives the browser about 8 real seconds, then calls VerifyXCPurchase every 2 seconds with the
	/// same amount until XCverified is set. The loop ends only on confirmation or when the
	/// coroutine stops, for example when Cancel reloads the scene.
	/// </summary>
	private IEnumerator DelayedVerification(string value)
	{
		yield return new WaitForSeconds (8f * Time.timeScale);
		while (!XCverified) {
			yield return new WaitForSeconds (2f * Time.timeScale);
			VerifyXCPurchase (value);
			// Having focus while still unconfirmed means the player returned without finishing, so
			// the prompt and Cancel button appear.
			if (appFocus) {
				messageString = LanguageManager.GetText ("AboutUnfinishedPurchase");
				showCancel = true;
			}
		}
		// Waits another 8 seconds, then uses the payer address fetched during confirmation as the
		// email and runs the normal server check. That check fills in the key code, and the Verify
		// button is shown.
		if (XCverified) {
			messageString = LanguageManager.GetText ("AboutVerifyingEmail");
			yield return new WaitForSeconds (8f * Time.timeScale);
			emailString = PayPalAPI.Address;
			StartCoroutine (VerifyPurchase ());
			showRegVerify = true;
		}
	}

	private void VerifyXCPurchase(string value)
	{
		// GetShippingDetails is called first; the payment is only confirmed once an address is returned.

		PayPalAPI.ReturnMessage = "";

		if(PayPalAPI.GetShippingDetails())
		{
			// An empty address means the payer has not approved yet. Returning here leaves
			// XCverified false, so the next poll tries again.
			if (string.IsNullOrEmpty (PayPalAPI.Address)) {
					return;
				}
				PayPalAPI.ReturnMessage = "";
				// The amount must match the one the checkout was created with. A failed
				// confirmation clears the email so that a stale address is not used.
				if(PayPalAPI.ConfirmPayment(value, "USD"))
				{
					showXCVerify = false;
					XCstarted = false;
					XCverified = true;
					
				}
				else
				{
					emailString = "";
				}
			
		}
	}

	/// <summary>
	/// Posts the email and a salted MD5 of it to datesaddress. The reply is text starting with a
	/// status phrase. A verified reply is followed by the MD5 of the expected key, which must match
	/// a key generated here before the key field is filled.
	/// </summary>
	private IEnumerator VerifyPurchase ()
	{

		// Each call adds 1 first. Starting from 0, ten calls are counted, and the call that finds
		// 10 is refused.
		if (verifyTries > 9) {
			messageString = LanguageManager.GetText ("AboutManyAttempts");
			yield break;
		}
		// Appends "Verifying..." only when a message is already showing; an empty message stays
		// empty.
		if (messageString != "") {
			messageString = messageString + "\n" + LanguageManager.GetText ("AboutVerifying") + "...";
		}
		verifyTries++;
		if (verifyTries < 0) {
			verifyTries = 1;
		}
		PlayerPrefs.SetInt ("VT", verifyTries);

		string theemail;

		WWWForm dates_post = new WWWForm ();
		dates_post.AddField ("id", "null");
		dates_post.AddField ("Game", gameNameKEY);
		dates_post.AddField ("Email", emailString);
		dates_post.AddField ("Hash", Md5.Md5Sum (emailString + "HASH_SALT"));

		UnityWebRequest check_post = UnityWebRequest.Post (datesaddress, dates_post);
		yield return check_post.SendWebRequest ();
		if (check_post.result == UnityWebRequest.Result.ConnectionError || check_post.result == UnityWebRequest.Result.ProtocolError) {
			messageString = LanguageManager.GetText ("AboutInternetVerify");
		} else {
			// Strips the 7-character "Error. " prefix, then maps known server phrases to localized
			// text; checks further down overwrite earlier ones. A "no purchase" reply does not
			// count toward the attempt limit.
			if (check_post.downloadHandler.text.Contains ("Error.")) {
				messageString = check_post.downloadHandler.text.Substring (7);
				if (messageString.Contains ("There is no purchase from this email address")) {
					messageString = LanguageManager.GetText ("AboutEarlyVerification");
					verifyTries--;
				}
				if (messageString.Contains ("A purchase from this email address was not made today")) {
					messageString = LanguageManager.GetText ("AboutLateVerification");
				}
				if (messageString.Contains ("Your subscription has expired")) {
					messageString = LanguageManager.GetText ("AboutSubExpired");
				}
				if (messageString.Contains ("Tokens for this email address were not added today")) {
					messageString = LanguageManager.GetText ("AboutTokensLateVerification");
				}
				if (messageString.Contains ("There is no purchase from this email address")) {
					messageString = LanguageManager.GetText ("AboutNoPurchaseVerification");
				}
				if (messageString.Contains ("There was an error verifying your purchase")) {
					messageString = LanguageManager.GetText ("AboutError001");
				}
			} else if (check_post.downloadHandler.text.Contains ("License Verified.")) {
				// On a match, the key is put into the key field so the player only has to press
				// Unlock.
				theemail = generatePassword (emailString, gameNameKEY);
				if (check_post.downloadHandler.text.Substring (18) == Md5.Md5Sum (theemail)) {
					keycodeString = theemail;
					messageString = LanguageManager.GetText ("AboutThanksUnlock");
				} else {
					messageString = LanguageManager.GetText ("AboutError001");
				}
			} else if (check_post.downloadHandler.text.Contains ("Subscription Verified.")) {
				theemail = generatePassword (emailString, "Subscription");
				if (check_post.downloadHandler.text.Substring (23) == Md5.Md5Sum (theemail)) {
					keycodeString = theemail;
					messageString = LanguageManager.GetText ("AboutThanksUnlock");
				} else {
					messageString = LanguageManager.GetText ("AboutError001");
				}
			} else if (check_post.downloadHandler.text.Contains ("Tokens Verified.")) {
				theemail = generatePassword (emailString, "PayPerPlay");
				if (check_post.downloadHandler.text.Substring (17) == Md5.Md5Sum (theemail)) {
					keycodeString = theemail;
					messageString = LanguageManager.GetText ("AboutThanksUnlock");
				} else {
					messageString = LanguageManager.GetText ("AboutError001");
				}
			} else {
				// Any reply without a known status phrase.
				messageString = LanguageManager.GetText ("AboutError002");
			}
		}
	}

	// ***************** Purchase Verification End *****************

	private void Update ()
	{
		// Holding either Command key with L relocks the game and zeroes tokens, unless the store
		// is Unlocked. Only in-memory state changes; no prefs are written.
		if (Input.GetKeyDown ("l") && appStore != AppStore.Unlocked) {
			if (Input.GetKey ("left cmd") || Input.GetKey ("right cmd")) {
				unlocked = false;
				koins = 0;
			}
		}

		// Fires on the frame both fields go from non-empty to empty, outside an Express Checkout.
		// It clears the message and hides Verify.
		if (prevCredentials != "" && (emailString + keycodeString == "") && !XCstarted) {
			
			messageString = "";
			if (showRegVerify) {
				showRegVerify = false;
			}
		}

		if (showRegVerify == false && emailString.Length > 6 && emailString.Contains ("@") && emailString.Contains (".") && keycodeString == "" && !XCstarted) {
			
			showRegVerify = true;
		}

		// Must come last so the next frame compares against this frame's final values.
		prevCredentials = emailString + keycodeString;
	}

	private void OnGUI ()
	{
		maxwidth = Screen.width;
		maxheight = Screen.height;
		// On narrow screens or mobile, scales the GUI uniformly by Screen.width / widthLimit and
		// lays it out in a virtual width of widthLimit. For example, with a limit of 1000 and a
		// 500×800 screen, the scale is 0.5 and the layout area is 1000×1600.
		if (Screen.width < UISettings.widthLimit || PlayIntroSound.mobile) {
			GUI.matrix = Matrix4x4.TRS (	Vector3.zero,
				Quaternion.AngleAxis (		
					0, new Vector3 (0, 1, 0)),
				new Vector3(1f * Screen.width / UISettings.widthLimit, 1f * Screen.width / UISettings.widthLimit, 1));
			maxwidth = UISettings.widthLimit;
			maxheight = UISettings.widthLimit * Screen.height / Screen.width;
		}

		GUI.skin = skinrest;
		CustomText.alignment = TextAnchor.UpperLeft;

		if (coverBox) {
			GUI.DrawTexture(new Rect(maxwidth/2 - 400, maxheight/2 - 500, 800, 800), blackBox, ScaleMode.ScaleToFit, false, 0f);
		}
		
		// Title and version appear only with no expiration and no tokens. The title is dropped at
		// aspect 1.9 or wider and the version at 1.8 or wider.
		if(expiration == "" && koins < 1)
		{
			if(Camera.main.aspect < 1.9)
			{
				GUI.Label (new Rect (maxwidth/2 - 100, 80, 200, 40), gameName, TitleText);
			}
			if(Camera.main.aspect < 1.8)
			{
				CustomText.alignment = TextAnchor.UpperCenter;
				if(unlocked || appStore == AppStore.iOSAppStore)
				{
					GUI.Label (new Rect (maxwidth/2 - 100, 110, 200, 40), LanguageManager.GetText ("Version") + " " + PlayIntroSound.gameversion, CustomText);
				} else {
					GUI.Label (new Rect (maxwidth/2 - 100, 110, 200, 40), LanguageManager.GetText ("Trial Version") + " " + PlayIntroSound.gameversion, CustomText);
				}
				CustomText.alignment = TextAnchor.UpperLeft;
			}
		}

		// Unlocked or holding tokens shows the summary line; otherwise the locked panel with the
		// credential fields is drawn.
		if (unlocked || koins > 0) 
		{
			coverBox = false;
			if (Camera.main.aspect < 2) {
				if (koins > 0) {
					GUI.Label (new Rect (maxwidth/2 - 200, 80, 400, 50), koins.ToString ()+ " " + LanguageManager.GetText ("Tokens"), TitleText);
				}
				// The expiry line shows only with zero tokens, an unlocked game and a known date.
				if (koins == 0 && unlocked && expiration != "") {
					GUI.Label (new Rect (maxwidth/2 - 300, 80, 600, 50), LanguageManager.GetText ("Subscription expires on") + " " + expiration, TitleText);
				}
			}
		} else 
		{
			coverBox = true;

			// Typed credentials are offered only when the store purchase path is not ready.
			if (unibill == false || iapReady == false) {

				GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 - 250, 140, 60), LanguageManager.GetText ("Email"), CustomText);
				GUI.SetNextControlName ("email");
				emailString = GUI.TextField (new Rect (maxwidth / 2 - 240, maxheight / 2 - 220, emailFieldWidth, 60), emailString);
				
				GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 - 150, 180, 60), LanguageManager.GetText ("Key Code"), CustomText);
				GUI.SetNextControlName ("keycode");
				keycodeString = GUI.TextField (new Rect (maxwidth / 2 - 240, maxheight / 2 - 120, keycodeFieldWidth, 60), keycodeString);
				
				if (showRegVerify) {
					emailFieldWidth = 350;
					if (GUI.Button (new Rect (maxwidth / 2 + 120, maxheight / 2 - 220, 120, 60), LanguageManager.GetText ("Verify"))) {
						// This check is looser than Update's: it needs 7 or more characters and an
						// "@", but no ".".
						if (emailString == "" || emailString.Length < 7 || !emailString.Contains ("@")) {
							messageString = LanguageManager.GetText ("AboutValidAddress");
						} else {
							StartCoroutine(VerifyPurchase ());
						}
					}
				} else {
					emailFieldWidth = 480;
				}
				// The Unlock button appears only when both fields have text, which shrinks the key
				// field to make room.
				if (emailString == "" || keycodeString == "") {
					keycodeFieldWidth = 480;
				} else {
					keycodeFieldWidth = 350;
					if (GUI.Button (new Rect (maxwidth / 2 + 120, maxheight / 2 - 120, 120, 60), LanguageManager.GetText ("Unlock"))) {
						messageString = "";
						// Strips spaces and newlines, for example from pasted text. Key codes
						// shorter than 30 characters are rejected without a server call.
						emailString = emailString.Trim ();
						emailString = emailString.Replace (" ", "");
						emailString = emailString.Replace ("\n", "");
						keycodeString = keycodeString.Trim ();
						keycodeString = keycodeString.Replace (" ", "");
						keycodeString = keycodeString.Replace ("\n", "");

						if (emailString.Length < 7 || !emailString.Contains ("@") || keycodeString.Length < 30) {
							messageString = LanguageManager.GetText ("AboutFillFields");
						} else {
							// Generates the three possible keys for this email locally and accepts
							// the typed key if it equals any of them. checkRegister then works out
							// which kind it is and binds it.
							string theemailsub = generatePassword (emailString, "Subscription");
							string theemailfull = generatePassword (emailString, gameNameKEY);
							string theemailppp = generatePassword (emailString, "PayPerPlay");

							if (theemailfull != keycodeString && theemailppp != keycodeString && theemailsub != keycodeString) {
								messageString = LanguageManager.GetText ("AboutInvalidCredentials");
								unlocked = false;
							} else {
								themacaddress = getMacAddresses () [0];
								StartCoroutine (checkRegister ());
							}
						}
					}
				}
			}
		}

		// Right-aligns text for Arabic; the alignment is reset at the end of the pass.
		if (LanguageManager.langNames[LanguageManager.loadedLang] == "Arabic") {
			CustomText.alignment = TextAnchor.UpperRight;
		}

		// The thank-you text shows only when no message is pending and the unlock did not come
		// from the Express Checkout path.
		if ((unlocked || koins > 0)) {
			if (XCverified == false && messageString == "") {
				GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 - 10, 460, 300), LanguageManager.GetText ("AboutThankYou"), CustomText);
			}
		}

		// While a message shows and the game is locked with no tokens, it replaces the purchase
		// buttons. Cancel and OK both reload the About scene, which runs Start again and resets
		// the state.
		if (messageString != "" && unlocked == false && koins < 1) {
			GUI.Label (new Rect (maxwidth / 2 - 400, maxheight / 2 + 100, 800, 60), messageString, TitleText);
			if (showCancel) {
				if (GUI.Button (new Rect (maxwidth / 2 - 60, maxheight / 2 + 240, 120, 60), LanguageManager.GetText ("Cancel"))) {
					SceneManager.LoadScene ("About");
				}
			}
			if (showOK) {
				if (GUI.Button (new Rect (maxwidth / 2 - 60, maxheight / 2 + 240, 120, 60), LanguageManager.GetText ("OK"))) {
					SceneManager.LoadScene ("About");
					return;
				}
			}
		} else {
			if (unlocked == false && koins == 0) {

				// Alignment is set on the shared skin itself, so it is reset further down to keep
				// it from carrying into later passes.
				GUI.skin = skincolor;
				if (LanguageManager.langNames [LanguageManager.loadedLang] == "Arabic") {
					GUI.skin.label.alignment = TextAnchor.UpperRight;
				}

				// Store path: the buttons start purchases through IAP.controller with the product
				// ids "License", "Tokens" and "Subscription", using prices from IAPManager.
				if (unibill && iapReady) {
					GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 - 140, 420, 60), LanguageManager.GetText ("AboutPurchaseLicense"));
					if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2 - 160, 160, 80), LanguageManager.GetText ("License") + "\n" + IAPManager.licensePrice)) {
						//unibill code
						messageString = LanguageManager.GetText ("IAPurchLicense");
						StartCoroutine (Analytiks.LogEvent ("Purchase License"));
						IAP.controller.InitiatePurchase ("License");
					}
					GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 - 40, 420, 60), LanguageManager.GetText ("AboutPurchaseTokens"));
					if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2 - 60, 160, 80), "10 " + LanguageManager.GetText ("Tokens") + "\n" + IAPManager.tokensPrice)) {
						//unibill code
						messageString = LanguageManager.GetText ("IAPurchTokens");
						StartCoroutine (Analytiks.LogEvent ("Purchase Tokens"));
						IAP.controller.InitiatePurchase ("Tokens");
					}

					if (disableSubscription == false || Application.platform != RuntimePlatform.IPhonePlayer) {
						GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 + 60, 420, 60), LanguageManager.GetText ("AboutPurchaseSubscription"));
						if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2 + 40, 160, 80), LanguageManager.GetText ("Subscription") + "\n" + IAPManager.subscriptionPrice)) {
							//unibill code
							messageString = LanguageManager.GetText ("IAPurchSubscription");
							StartCoroutine (Analytiks.LogEvent ("Purchase Subscription"));
							IAP.controller.InitiatePurchase ("Subscription");
						}
					}
					// Restore appears only for Apple stores. When the restore callback reports
					// false, it sets UIAbout.showOK and calls IAP.PreDirectRestore; other stores
					// show a notice instead.
					if (appStore == AppStore.iOSAppStore || appStore == AppStore.MacAppStore) {
						GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 + 170, 420, 60), LanguageManager.GetText ("AboutRestoreShort"));
						if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2 + 140, 160, 80), LanguageManager.GetText ("Restore"))) {
							//unibill code
							IAP.extensions.GetExtension<IAppleExtensions> ().RestoreTransactions (result => {
								if (!result) {
									UIAbout.showOK = true;
									IAP.PreDirectRestore ();
								}
							});
						}
					} else {
						GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 + 170, 580, 60), LanguageManager.GetText ("AboutRestoreOnRestart"));
					}


				} else {
					// PayPal path with fixed US price labels. Each button logs an analytics event
					// and starts the matching Buy coroutine.
					GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 + 20, 420, 60), LanguageManager.GetText ("AboutPurchaseLicense"));
					if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2, 160, 80), LanguageManager.GetText ("License") + "\nUS $4.95")) {
						StartCoroutine (Analytiks.LogEvent ("Purchase License"));
						StartCoroutine (BuyNow ());
					}
				
					GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 + 120, 420, 60), LanguageManager.GetText ("AboutPurchaseTokens"));
					if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2 + 100, 160, 80), "10 " + LanguageManager.GetText ("Tokens") + "\nUS $0.99")) {
						StartCoroutine (Analytiks.LogEvent ("Purchase Tokens"));
						StartCoroutine (BuyTokens ());
					}
			
					GUI.Label (new Rect (maxwidth / 2 - 300, maxheight / 2 + 220, 420, 60), LanguageManager.GetText ("AboutPurchaseSubscription"));
					if (GUI.Button (new Rect (maxwidth / 2 + 140, maxheight / 2 + 200, 160, 80), LanguageManager.GetText ("Subscription") + "\nUS $4.95")) {
						StartCoroutine (Analytiks.LogEvent ("Purchase Subscription"));
						StartCoroutine (BuySubscription ());
					}
				}

				GUI.skin.label.alignment = TextAnchor.UpperLeft;

			} else {
				// Language index 10 gets a taller label without the appended contact address.
				if (UISettings.defaultLanguage == 10) {
					GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 45, 340, 80), LanguageManager.GetText ("AboutSendEmail"), CustomText);
				} else {
					GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 60, 340, 60), LanguageManager.GetText ("AboutSendEmail") + " info@studio.example.", CustomText);
				}

				if (GUI.Button (new Rect (maxwidth / 2 + 120, maxheight / 2 + 40, 120, 60), LanguageManager.GetText ("Email"))) {
					// The subject is escaped so that spaces or symbols in the game name or
					// platform survive in the mailto URL.
					Application.OpenURL ("mailto:info@studio.example?subject=" + System.Uri.EscapeDataString (gameNameURL + "-" + theplatform));
				}

				if (appStore == AppStore.Steam) {

					if (UISettings.defaultLanguage == 10) {
						GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 115, 340, 80), LanguageManager.GetText ("AboutMoreGamesSteam"), CustomText);
					} else {
						GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 130, 340, 60), LanguageManager.GetText ("AboutMoreGamesSteam") + " www.studio.example.", CustomText);
					}

				} else {
					if (UISettings.defaultLanguage == 10) {
						GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 115, 340, 80), LanguageManager.GetText ("AboutMoreGames"), CustomText);
					} else {
						GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 130, 340, 60), LanguageManager.GetText ("AboutMoreGames") + " www.studio.example.", CustomText);
					}

				}

				if (GUI.Button (new Rect (maxwidth / 2 + 120, maxheight / 2 + 110, 120, 60), LanguageManager.GetText ("Website"))) {
					Application.OpenURL ("https://www.studio.example/");
				}

				GUI.Label (new Rect (maxwidth / 2 - 240, maxheight / 2 + 200, 340, 80), LanguageManager.GetText ("AboutSupport"), CustomText);

				if (GUI.Button (new Rect (maxwidth / 2 + 120, maxheight / 2 + 180, 120, 60), LanguageManager.GetText ("Support"))) {
					Application.OpenURL ("https://www.studio.example/Support/index.html");
				}
			}
			CustomText.alignment = TextAnchor.UpperLeft;
		}
	}

	/// <summary>
	/// Binds a full licence key to this device's address and stores the reply, or "Error", in
	/// theresult. The caller starts it without waiting, so theresult changes only once the request
	/// completes.
	/// </summary>
	private IEnumerator gameRegistration ()
	{
		WWWForm registration_post = new WWWForm ();
		registration_post.AddField ("id", "null");
		registration_post.AddField ("Game", gameNameKEY);
		registration_post.AddField ("OS", theplatform);
		registration_post.AddField ("Key", keycodeString);
		registration_post.AddField ("MAC", themacaddress);
		UnityWebRequest check_post = UnityWebRequest.Post ("https://www.studio.example/api/SQLMod.php", registration_post);
		yield return check_post.SendWebRequest ();
		if (check_post.result == UnityWebRequest.Result.ConnectionError || check_post.result == UnityWebRequest.Result.ProtocolError) {
			messageString = LanguageManager.GetText ("AboutInternetRegister");
			theresult = "Error";
		} else {
			theresult = check_post.downloadHandler.text;
		}
	}
	
	/// <summary>
	/// Binds a token key to this device; unlike gameRegistration, it sends no Game field.
	/// </summary>
	private IEnumerator PPPRegistration ()
	{
		WWWForm registration_post = new WWWForm ();
		registration_post.AddField ("id", "null");
		registration_post.AddField ("OS", theplatform);
		registration_post.AddField ("Key", keycodeString);
		registration_post.AddField ("MAC", themacaddress);
		UnityWebRequest check_post = UnityWebRequest.Post ("https://www.studio.example/api/PPPMod.php", registration_post);
		yield return check_post.SendWebRequest ();
		if (check_post.result == UnityWebRequest.Result.ConnectionError || check_post.result == UnityWebRequest.Result.ProtocolError) {
			messageString = LanguageManager.GetText ("AboutInternetFinish");
			theresult = "Error";
		} else {
			theresult = check_post.downloadHandler.text;
		}
	}
	
	/// <summary>
	/// Binds a subscription key to this device through the subscription endpoint.
	/// </summary>
	private IEnumerator MSSRegistration ()
	{
		WWWForm registration_post = new WWWForm ();
		registration_post.AddField ("id", "null");
		registration_post.AddField ("OS", theplatform);
		registration_post.AddField ("Key", keycodeString);
		registration_post.AddField ("MAC", themacaddress);
		UnityWebRequest check_post = UnityWebRequest.Post ("https://www.studio.example/api/MSSMod.php", registration_post);
		yield return check_post.SendWebRequest ();
		if (check_post.result == UnityWebRequest.Result.ConnectionError || check_post.result == UnityWebRequest.Result.ProtocolError) {
			messageString = LanguageManager.GetText ("AboutInternetFinish");
			theresult = "Error";
		} else {
			theresult = check_post.downloadHandler.text;
		}
	}
	
	/// <summary>
	/// Tries the key as a subscription key, then as a token key, and otherwise treats it as a full
	/// licence. Each branch asks the matching endpoint which device owns the key. It unlocks and
	/// saves the credentials when the key is "Unassigned" or already owned by this device, and
	/// otherwise reports another computer.
	/// </summary>
	private IEnumerator checkRegister ()
	{
		string theEmail = generatePassword (emailString, "Subscription");
		string theExpiration = "";
		string theState = "";
		string[] adds;
		WWWForm check_post;
		UnityWebRequest subs_post;

		// On mobile the array holds a single null entry, so only deviceUniqueIdentifier can match
		// the reply.
		if (PlayIntroSound.mobile) {
			adds = new string[1];
		} else {
			adds = MacFinder.GetMacAddress();
		}

		if (theEmail == keycodeString) {
			
			check_post = new WWWForm ();
			check_post.AddField ("id", "null");
			check_post.AddField ("Key", keycodeString);
			subs_post = UnityWebRequest.Post (thesaddress, check_post);
			yield return subs_post.SendWebRequest ();
			if (subs_post.result == UnityWebRequest.Result.ConnectionError || subs_post.result == UnityWebRequest.Result.ProtocolError) {
				messageString = LanguageManager.GetText ("AboutInternetRegister");
				theresult = "Error";
			} else {
				// The reply is split on '>' after "<br" is removed. For example,
				// "<br>OWNER>EXP>STATE" becomes "", "OWNER", "EXP", "STATE", so parts 1 to 3 are
				// the owner, the expiration and the state.
				theresult = subs_post.downloadHandler.text;
				if (theresult != null) {
					if (theresult != "") {
						theresult = theresult.Replace ("<br", "");
						string[] split = theresult.Split (">"[0]);
						theresult = split [1];
						theExpiration = split [2];
						theState = split [3];
					}
				}
			}
			// A null reply is retried once after 2 seconds; a failed request or an empty reply is
			// not.
			if (theresult == null) {
				yield return new WaitForSeconds (2f);
				subs_post = UnityWebRequest.Post (thesaddress, check_post);
				yield return subs_post.SendWebRequest ();
				if (subs_post.result == UnityWebRequest.Result.ConnectionError || subs_post.result == UnityWebRequest.Result.ProtocolError) {
					messageString = LanguageManager.GetText ("AboutInternetRegister");
					theresult = "Error";
				} else {
					theresult = subs_post.downloadHandler.text;
					if (theresult != null) {
						if (theresult != "") {
							theresult = theresult.Replace ("<br", "");
							string[] split = theresult.Split (">"[0]);
							theresult = split [1];
							theExpiration = split [2];
							theState = split [3];
						}
					}
				}
			}

			if (theresult == null) {
				messageString = LanguageManager.GetText ("AboutPleaseWait");
			}

			if (theresult == "") {
				messageString = LanguageManager.GetText ("AboutNotRegistered");
			}


			// An EXPIRED state overrides every other result for subscription keys.
			if (theState == "EXPIRED") {
				messageString = LanguageManager.GetText ("AboutSubExpired");
			} else {
				// An unassigned key is registered to this device in the background and unlocked at
				// once, keeping the server's expiration and saving the credentials.
				if (theresult == "Unassigned") {
					StartCoroutine (MSSRegistration ());
					if (theresult != "Error") {
						unlocked = true;
						expiration = theExpiration;
						PlayerPrefs.SetString ("Email", emailString);
						PlayerPrefs.SetString ("KeyCode", keycodeString);
						PlayerPrefs.Save ();
					}
				}
				// The reply is uppercased before comparison, so it matches only address entries
				// that are stored in uppercase. The device identifier is compared as is.
				if (Containss (adds, theresult.ToUpper ()) || theresult == SystemInfo.deviceUniqueIdentifier) {
					unlocked = true;
					expiration = theExpiration;
					PlayerPrefs.SetString ("Email", emailString);
					PlayerPrefs.SetString ("KeyCode", keycodeString);
					PlayerPrefs.Save ();
				}
			}



			// Any other real owner means the key is bound elsewhere.
			if (theresult != "Error" && theresult != null && !(Containss (adds, theresult.ToUpper ())) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned") {
				messageString = LanguageManager.GetText ("AboutAnotherComputer");
			}

			check_post = null;
			subs_post = null;
		} else {
			string theEmailCoins = generatePassword (emailString, "PayPerPlay");
			int naComputer = 0;
			// Token key: tokens are zeroed first and the game stays locked. The second reply field
			// is the remaining token count, parsed as an int.
			if (theEmailCoins == keycodeString) {
				koins = 0;

				check_post = new WWWForm ();
				check_post.AddField ("id", "null");
				check_post.AddField ("Key", keycodeString);
				subs_post = UnityWebRequest.Post (thepaddress, check_post);
				yield return subs_post.SendWebRequest ();
				if (subs_post.result == UnityWebRequest.Result.ConnectionError || subs_post.result == UnityWebRequest.Result.ProtocolError) {
					messageString = LanguageManager.GetText ("AboutInternetRegister");
					theresult = "Error";
				} else {
					theresult = subs_post.downloadHandler.text;
					if (theresult != null) {
						if (theresult != "") {
							theresult = theresult.Replace ("<br", "");
							string[] split = theresult.Split (">"[0]);
							theresult = split [1];
							naComputer = int.Parse (split [2]);
						}
					}
				}
			
				if (theresult == null) {
					yield return new WaitForSeconds (2f);
					subs_post = UnityWebRequest.Post (thepaddress, check_post);
					yield return subs_post.SendWebRequest ();
					if (subs_post.result == UnityWebRequest.Result.ConnectionError || subs_post.result == UnityWebRequest.Result.ProtocolError) {
						messageString = LanguageManager.GetText ("AboutInternetRegister");
						theresult = "Error";
					} else {
						theresult = subs_post.downloadHandler.text;
						if (theresult != null) {
							if (theresult != "") {
								theresult = theresult.Replace ("<br", "");
								string[] split = theresult.Split (">"[0]);
								theresult = split [1];
								naComputer = int.Parse (split [2]);
							}
						}
					}
				}

				if (theresult == null) {
					print (theresult);
					messageString = LanguageManager.GetText ("AboutPleaseWait");
				}
				
				if (theresult == "") {
					messageString = LanguageManager.GetText ("AboutNotRegistered");
				}


				if (theresult == "Unassigned") {
					StartCoroutine (PPPRegistration ());
					if (theresult != "Error") {
						unlocked = false;
						koins = naComputer;
						PlayerPrefs.SetString ("Email", emailString);
						PlayerPrefs.SetString ("KeyCode", keycodeString);
						PlayerPrefs.Save ();
						// A count of zero or less leaves no tokens and shows the finished message.
						if (naComputer < 1) {
							messageString = LanguageManager.GetText ("AboutCoinsFinished");
							koins = 0;
						}
					}
				}
				if (Containss (adds, theresult.ToUpper ()) || theresult == SystemInfo.deviceUniqueIdentifier) {
					unlocked = false;
					koins = naComputer;
					PlayerPrefs.SetString ("Email", emailString);
					PlayerPrefs.SetString ("KeyCode", keycodeString);
					PlayerPrefs.Save ();
					if (naComputer < 1) {
						messageString = LanguageManager.GetText ("AboutCoinsFinished");
						koins = 0;
					}
				}
				

				if (theresult != "Error" && theresult != null && !(Containss (adds, theresult.ToUpper ())) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned") {
					messageString = LanguageManager.GetText ("AboutAnotherComputer");
				}

				check_post = null;
				subs_post = null;
			} else {
				// Full licence key: the whole reply is the owner id, with no parsing, and
				// unlocking sets no expiration.
				check_post = new WWWForm ();
				check_post.AddField ("id", "null");
				check_post.AddField ("Game", gameNameKEY);
				check_post.AddField ("Key", keycodeString);
				subs_post = UnityWebRequest.Post (themaddress, check_post);
				yield return subs_post.SendWebRequest ();
				if (subs_post.result == UnityWebRequest.Result.ConnectionError || subs_post.result == UnityWebRequest.Result.ProtocolError) {
					messageString = LanguageManager.GetText ("AboutInternetRegister");
					theresult = "Error";
				} else {
					theresult = subs_post.downloadHandler.text;
				}

				if (theresult == null) {
					yield return new WaitForSeconds (2f);
					subs_post = UnityWebRequest.Post (themaddress, check_post);
					yield return subs_post.SendWebRequest ();
					if (subs_post.result == UnityWebRequest.Result.ConnectionError || subs_post.result == UnityWebRequest.Result.ProtocolError) {
						messageString = LanguageManager.GetText ("AboutInternetRegister");
						theresult = "Error";
					} else {
						theresult = subs_post.downloadHandler.text;
					}
				}

				if (theresult == null) {
					print (theresult);
					messageString = LanguageManager.GetText ("AboutPleaseWait");
				}

				if (theresult == "") {
					messageString = LanguageManager.GetText ("AboutNotRegistered");
				}


				if (theresult == "Unassigned") {
					StartCoroutine (gameRegistration ());
					if (theresult != "Error") {
						unlocked = true;
						PlayerPrefs.SetString ("Email", emailString);
						PlayerPrefs.SetString ("KeyCode", keycodeString);
						PlayerPrefs.Save ();
					}
				}
				if (Containss (adds, theresult.ToUpper ()) || theresult == SystemInfo.deviceUniqueIdentifier) {
					unlocked = true;
					PlayerPrefs.SetString ("Email", emailString);
					PlayerPrefs.SetString ("KeyCode", keycodeString);
					PlayerPrefs.Save ();
				}


				if (theresult != "Error" && theresult != null && !(Containss (adds, theresult.ToUpper ())) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned") {
					messageString = LanguageManager.GetText ("AboutAnotherComputer");
				}

				check_post = null;
				subs_post = null;

			}
		}
	}
	
	public static string generatePassword (string theName, string theKeyword)
	{//returns password
		return "";
	}
	
	/// <summary>
	/// On mobile, returns a single entry holding the device identifier; otherwise, returns
	/// MacFinder's address list. Only the first entry is sent as MAC.
	/// </summary>
	private static string[] getMacAddresses () {
		if (PlayIntroSound.mobile) {
			string[] adds = new string[1];
			adds[0] = SystemInfo.deviceUniqueIdentifier;
			return adds;
		} else {
		return MacFinder.GetMacAddress ();
		}
	}
	
	/// <summary>
	/// Exact, case-sensitive linear search that scans every entry without stopping early. It
	/// returns false for an empty array, and a null entry never equals a non-null word.
	/// </summary>
	private bool Containss(string[] arreglo, string palabra)
	{
		bool yesno = false;
		for(int i=0; i<arreglo.Length; i++)
		{
			if(arreglo[i] == palabra)
				yesno =  true;
		}
		
		return yesno;
	}
}
