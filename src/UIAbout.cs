/*
 * Runs the game's About screen. It shows the version and the token count or subscription expiry,
 * and offers one of several panels: a manual email and key-code unlock, a PayPal purchase panel,
 * an in-app-purchase panel when IAP is ready, or a support panel once the game is unlocked or has
 * tokens. Purchase and check coroutines write shared static state (messageString, unlocked, koins,
 * expiration). Update reads that state every frame, shows the message panel and flips
 * switchUpdateInterface so that UpdateInterface rebuilds the panels. A PayPal Express Checkout
 * starts a polling coroutine that confirms payment and then asks the server for the key that
 * matches the payer's email. Unlocking checks the key locally with generatePassword, and
 * checkRegister then binds it to this device through the server.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

/// <summary>
/// MonoBehaviour for the About scene. Start must run first, because it creates the PayPal caller,
/// sets theplatform and decides useXC, and later handlers rely on all three.
/// </summary>
public class UIAbout : MonoBehaviour
{

    [Header("Interface general")]
    public Text textTitle;
    public Text textAppVersion;
    /// <summary>
    /// Shows either "N Tokens" or the subscription expiry. UpdateInterface activates it only when
    /// its text is non-empty and never hides it again.
    /// </summary>
    public Text textKoinsOrExpiration;

    [Header("Panel unlocked")]
    public GameObject panelUnlocked;
    public Text textEmail;
    public InputField inputEmail;
    public GameObject buttonVerify;
    public Text textKeyCode;
    public InputField inputKeyCode;
    public GameObject buttonUnlock;

    /// <summary>
    /// Mirrors of the two input fields, refreshed every frame in Update and normalised again in
    /// OnClickButtonUnlock before use.
    /// </summary>
    private string emailString = "";
    private string keycodeString = "";
    /// <summary>
    /// Email plus key code as seen on the previous frame; empty means both fields were empty.
    /// </summary>
    private string prevCredentials = "";
    /// <summary>
    /// When true, purchases go through PayPal Express Checkout with polling; when false they open a
    /// hosted PayPal button page. Start and UrlUseXC overwrite it.
    /// </summary>
    private bool useXC = true;
    /// <summary>
    /// Toggled rather than set. Update calls UpdateInterface whenever this differs from
    /// lastStateUpdateInterface, so any assignment that makes them differ schedules one rebuild.
    /// </summary>
    private bool switchUpdateInterface = true;

    private float widthMaxButton = 480f;
    private float widthMinButton = 350f;
    private float heightMaxButton = 61f;

    [Header("Panel purchase")]
    public GameObject panelPurchase;
    public GameObject buttonLicense;
    public GameObject buttonTokens;
    public GameObject buttonSubscription;
    public Text textAboutPurchaseLicense;
    public Text textAboutPurchaseTokens;
    public Text textAboutPurchaseSubscriptions;

    [Header("Panel purchase unibill")]
    public GameObject panelPurchaseUnibill;
    public GameObject buttonUnibillLicense;
    public GameObject buttonUnibillTokens;
    public GameObject buttonUnibillSubscription;
    public GameObject buttonUnibillRestore;
    public Text textAboutPurchaseUnibillLicense;
    public Text textAboutPurchaseUnibillTokens;
    public Text textAboutPurchaseUnibillSubscription;
    public Text textAboutPurchaseUnibillRestore;

    [Header("Panel support")]
    public GameObject panelSupport;
    public Text textAboutThankYou;
    public GameObject buttonEmail;
    public GameObject buttonWebsite;
    public GameObject buttonSupport;
    public Text textAboutSupportEmail;
    public Text textAboutSupportWebsite;
    public Text textAboutSupportSupport;

    [Header("Panel messages")]
    public GameObject panelMessages;
    public Text textMessages;
    public GameObject buttonMessageOption;

    /// <summary>
    /// Store manager used by the IAP buttons; it is assigned outside this class and must be set
    /// before any IAP button is pressed.
    /// </summary>
    public static IAPManager IAP;

    /// <summary>
    /// The IAP purchase panel is shown only when both unibill and iapReady are true; otherwise the
    /// manual unlock panel and the PayPal panel are used.
    /// </summary>
    public static bool unibill=false;
    public static bool iapReady=false;

    /// <summary>
    /// Reply from the last server call, shared between checkRegister and the three registration
    /// coroutines. Callers read it right after the yielded coroutine; "Error" marks a network
    /// failure.
    /// </summary>
    private string theresult;

    /// <summary>
    /// Readable platform name set in Start and sent to the server and in support emails. Platforms
    /// not listed in Start leave it unchanged.
    /// </summary>
    public static string theplatform;
    /// <summary>
    /// First device identifier from getMacAddresses, set in OnClickButtonUnlock before
    /// checkRegister and posted as the MAC field when a key is bound.
    /// </summary>
    public static string themacaddress;

    /// <summary>
    /// Message shown in the message panel. Any non-empty value makes Update hide the purchase and
    /// support panels; the empty string means no message.
    /// </summary>
    public static string messageString = "";


//***** Start of XC Variables*****

    public static string AsciiChars = @"                                 !""#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\]^_`" +
                        "abcdefghijklmnopqrstuvwxyz{|}~ ";
    /// <summary>
    /// Endpoints used by checkRegister: themaddress for license keys, thepaddress for token keys,
    /// thesaddress for subscription keys. datesaddress is queried by VerifyPurchase.
    /// </summary>
    public static string themaddress = "https://www.gamestudio.example/pppelmfhustyeurmnv/SQLCheck.php";
    public static string thepaddress = "https://www.gamestudio.example/pppelmfhustyeurmnv/PPPCheck.php";
    public static string theppaddress = "https://www.gamestudio.example/pppelmfhustyeurmnv/PPPSubs.php";
    public static string thesaddress = "https://www.gamestudio.example/pppelmfhustyeurmnv/MSSCheck.php";
    public static string datesaddress = "https://www.gamestudio.example/pppelmfhustyeurmnv/SQLCheckDates2.php";

    /// <summary>
    /// Created in Start; ExpressCheckout, GetShippingDetails and ConfirmPayment all report through
    /// its ReturnMessage and Address.
    /// </summary>
    private PayPalLibrary.PayPalAPICaller PayPalAPI;
    private string buyURL;
    /// <summary>
    /// True while an Express Checkout is pending. While it is set, Update does not show the Verify
    /// or Unlock buttons. It is cleared on checkout failure or confirmed payment.
    /// </summary>
    private bool XCstarted = false;
    private bool showXCVerify = false;
    /// <summary>
    /// Controls the Verify button; UpdateInterface reads it.
    /// </summary>
    private bool showRegVerify = false;
    /// <summary>
    /// Controls the Unlock button; UpdateInterface reads it.
    /// </summary>
    private bool showButtonLock = false;
    /// <summary>
    /// Counts server verifications. It is persisted under "VT", and VerifyPurchase refuses more
    /// requests once it is above 9.
    /// </summary>
    private int verifyTries = 0;
    /// <summary>
    /// Ends the polling loop in DelayedVerification; only VerifyXCPurchase sets it to true.
    /// </summary>
    private bool XCverified = false;

    /// <summary>
    /// Tracks whether the game window has focus, so the unfinished-purchase message appears only
    /// once the player is back in the game.
    /// </summary>
    private bool appFocus = false;
    /// <summary>
    /// Whether a license or subscription unlocked the game. Tokens keep this false and use koins
    /// instead.
    /// </summary>
    public static bool unlocked = false;
    public static AppStore appStore = AppStore.quabetix;
    public static string expiration = "";

    /// <summary>
    /// Remaining tokens reported by the server. Values below 1 are treated as no tokens.
    /// </summary>
    public static int koins = 0;
    public static bool coincharged = false;
    /// <summary>
    /// On iPhone, true skips filling the subscription text and price in the IAP panel.
    /// </summary>
    public bool disableSubscription = false;
    /// <summary>
    /// Static so the IAP restore callback can set it; UpdateInterface labels the message option
    /// button "OK" when it is true.
    /// </summary>
    public static bool showOK = false;
    /// <summary>
    /// Set by DelayedVerification so the message option button reads "Cancel" while a checkout is
    /// unfinished.
    /// </summary>
    private bool showCancel = false;

    public static string gameName = "Perspectrip";
    public static string gameNameKEY = "Perspectrip";
    public static string gameNameURL = "Perspectrip";
//***** End of XC Variables*****

    // Use this for initialization
    void Start()
    {
        showCancel = false;
        switchUpdateInterface = true;
        lastStateUpdateInterface = false;
        showOK = false;

        messageString = "";
        // The attempt counter is zeroed on every scene start, so the limit in VerifyPurchase
        // applies per visit to this screen.
        PlayerPrefs.SetInt("VT", 0);
        verifyTries = PlayerPrefs.GetInt("VT", 0);

        // The PayPal caller must exist before any Buy coroutine runs, because each of them uses it
        // without a null check.
        PayPalAPI = new PayPalLibrary.PayPalAPICaller();
        PayPalAPI.ReturnMessage = "";

        PayPalAPI.Sandbox = false;
        PayPalAPI.SetCredentials("PAYPAL_API_USERNAME", "PAYPAL_API_PASSWORD", "PAYPAL_API_SIGNATURE");
        // Runs in the background. Until it finishes, useXC keeps its current value, and the mobile
        // check below can still set it to false before the reply comes in.
        StartCoroutine(UrlUseXC());

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            theplatform = "Mac OS X - Editor";
        }
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            theplatform = "Mac OS X";
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            theplatform = "Windows";
        }
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            theplatform = "Linux";
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            theplatform = "Android";
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            theplatform = "iOS";
        }

        // theplatform is static and keeps its last value, so a platform not matched above reuses
        // an earlier name (initially null).
        if (theplatform == "iOS" || theplatform == "Android")
        {
            useXC = false; // default to iap on mobiles * disable xc *
        }

        // InitInterface hides every panel first, then UpdateInterface turns on the ones that fit
        // the current state.
        InitInterface();
        UpdateInterface();
    }

    /// <summary>
    /// Value of switchUpdateInterface at the last rebuild; Update compares against it to detect a
    /// toggle.
    /// </summary>
    private bool lastStateUpdateInterface = false;

    void Update()
    {
        // Edge detection: UpdateInterface runs only on the frame after the switch changes. The
        // assignments below then set the switch from whether a message is shown, so showing or
        // clearing a message causes exactly one rebuild.
        if (switchUpdateInterface != lastStateUpdateInterface)
        {
            UpdateInterface();
            lastStateUpdateInterface = switchUpdateInterface;
        }

        // While a message is showing, the purchase and support panels are forced off each frame,
        // since UpdateInterface may have turned them on.
        if (!string.IsNullOrEmpty(messageString))
        {
            textMessages.text = messageString;
            panelMessages.SetActive(true);

            switchUpdateInterface = true;

            panelPurchase.gameObject.SetActive(false);
            panelPurchaseUnibill.gameObject.SetActive(false);
            panelSupport.gameObject.SetActive(false);
        }
        else
        {
            textMessages.text = "";
            panelMessages.SetActive(false);

            switchUpdateInterface = false;
        }

        // Copied each frame so that the visibility checks below work on what is currently typed.
        emailString = inputEmail.text;
        keycodeString = inputKeyCode.text;

        // Cmd+L resets unlock and tokens in memory only; PlayerPrefs is not touched. The reset
        // does not apply when appStore is Unlocked.
        if (Input.GetKeyDown("l") && appStore != AppStore.Unlocked)
        {
            if (Input.GetKey("left cmd") || Input.GetKey("right cmd"))
            {
                UIAbout.unlocked = false;
                UIAbout.koins = 0;
                textKoinsOrExpiration.text = "";
                InitInterface();
                UpdateInterface();
            }
        }

        // Hides Verify when the email field is cleared and Unlock when the key field is cleared.
        // This happens only if a field had text on the previous frame and no checkout is running.
        if (prevCredentials != "")
        {
            if (!XCstarted)
            {
                if (showRegVerify && emailString == "")
                {
                    showRegVerify = false;
                    // Forces the switch to differ from the last state, so Update rebuilds the
                    // interface on the next frame.
                    switchUpdateInterface = !lastStateUpdateInterface;
                }
                if (showButtonLock && keycodeString == "")
                {
                    showButtonLock = false;
                    switchUpdateInterface = !lastStateUpdateInterface;
                }
            }
        }
        if (!showRegVerify)
        {
            if (emailString.Length > 6 && emailString.Contains("@") && emailString.Contains(".") && keycodeString == "" )
            {
                if (!XCstarted)
                {
                    showRegVerify = true;
                    switchUpdateInterface = !lastStateUpdateInterface;
                }
            }
        }

        if (showButtonLock == false)
        {
            // The same email check with a key code present offers the Unlock button instead. Both
            // buttons can end up visible, since neither branch clears the other flag.
            if (emailString.Length > 6 && emailString.Contains("@") && emailString.Contains(".") && keycodeString != "")
            {
                if (!XCstarted)
                {
                    showButtonLock = true;
                    switchUpdateInterface = !lastStateUpdateInterface;
                }
            }
        }


        // Saved after the checks above, so on the next frame the clearing branch sees whether the
        // fields held text on this frame.
        prevCredentials = emailString + keycodeString;
    }

    /// <summary>
    /// Hides every panel and the message option button. UpdateInterface only turns things on, so
    /// callers pair the two to start from a blank screen.
    /// </summary>
    void InitInterface()
    {
        panelUnlocked.SetActive(false);
        panelPurchase.SetActive(false);
        panelPurchaseUnibill.SetActive(false);
        panelMessages.SetActive(false);
        panelSupport.SetActive(false);
        buttonMessageOption.SetActive(false);
    }

    /// <summary>
    /// Builds the screen from shared state. The order is header text, then the unlock panel or the
    /// token/expiry line, then the support panel, then either the message option button or the
    /// purchase or support texts.
    /// </summary>
    void UpdateInterface()
    {

        // The title and version are written only when there is no expiry and no tokens. The aspect
        // limits are checked separately: at aspect 1.85 the title is set but the version is not.
        if (expiration == "" && koins < 1)
        {
            if (Camera.main.aspect < 1.9)
            {
                textTitle.text = gameName;
            }
            if (Camera.main.aspect < 1.8)
            {
                if (unlocked || appStore == AppStore.iOSAppStore)
                {
                    // A full "Version" label for unlocked players or the iOS store; every other
                    // locked case reads as a trial version.
                    textAppVersion.text = LanguageManager.GetText("Version") + " " + PlayIntroSound.gameversion;
                }
                else
                {
                    textAppVersion.text = LanguageManager.GetText("Trial Version") + " " + PlayIntroSound.gameversion;
                }
            }
        }
        // Tokens take precedence over the expiry. With koins 3 the line reads "3 Tokens" even if a
        // subscription expiry is stored.
        if (unlocked || koins > 0)
        {
            if (Camera.main.aspect < 2f)
            {
                if (koins > 0)
                {
                    textKoinsOrExpiration.text = koins.ToString() + " " + LanguageManager.GetText("Tokens");
                }
                if (koins == 0 && unlocked && expiration != "")
                {
                    textKoinsOrExpiration.text = LanguageManager.GetText("Subscription expires on") + " " + expiration;
                }

                if (textKoinsOrExpiration.text != "")
                {
                    textKoinsOrExpiration.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // The manual email and key-code panel is shown when the in-app-purchase route cannot
            // be used.
            if (!unibill || !iapReady) {
                panelUnlocked.SetActive(true);
                HelperUI.TextControl(textEmail, LanguageManager.GetText("Email"), TextAnchor.MiddleLeft, false);
                HelperUI.TextControl(textKeyCode, LanguageManager.GetText("Key Code"), TextAnchor.MiddleLeft, false);
                
                if (showRegVerify == true)
                {
                    buttonVerify.GetComponentInChildren<Text>().text = LanguageManager.GetText("Verify");
                    buttonVerify.gameObject.SetActive(true);
                }
                else
                {
                    buttonVerify.gameObject.SetActive(false);
                }

                if (showButtonLock == true)
                {
                    buttonUnlock.GetComponentInChildren<Text>().text = LanguageManager.GetText("Unlock");
                    buttonUnlock.gameObject.SetActive(true);
                }
                else
                {
                    buttonUnlock.gameObject.SetActive(false);
                }
            }
        }

        // The support panel needs no pending message, so a purchase or error message keeps it
        // hidden.
        if (unlocked || koins > 0) {
            if (messageString == "") {
                HelperUI.TextControl(textAboutThankYou, LanguageManager.GetText("AboutThankYou"), TextAnchor.MiddleLeft, true);
                panelSupport.SetActive(true);
            }
        }


        // A message for a locked player without tokens gets an option button. If both showCancel
        // and showOK are true the label ends as "OK", because it is written last.
        if (messageString != "" && !unlocked && koins < 1)
        {
            if (showCancel == true)
            {
                buttonMessageOption.GetComponentInChildren<Text>().text = LanguageManager.GetText("Cancel");
                buttonMessageOption.gameObject.SetActive(true);
            }
            if (showOK == true)
            {
                buttonMessageOption.GetComponentInChildren<Text>().text = LanguageManager.GetText("OK");
                buttonMessageOption.gameObject.SetActive(true);
            }
        }
        else
        {
            // A locked player without tokens sees the purchase offers; otherwise the support texts
            // are filled.
            if (!unlocked && koins == 0)
            {
                if (unibill && iapReady)
                {
                    panelPurchaseUnibill.SetActive(true);
                    HelperUI.TextControl(textAboutPurchaseUnibillLicense, LanguageManager.GetText("AboutPurchaseLicense"), TextAnchor.MiddleLeft, true);
                    // Prices come from the store through IAPManager, not from fixed strings as in
                    // the PayPal panel.
                    buttonUnibillLicense.GetComponentInChildren<Text>().text = LanguageManager.GetText("License") + "\n" + IAPManager.licensePrice;
                    HelperUI.TextControl(textAboutPurchaseUnibillTokens, LanguageManager.GetText("AboutPurchaseTokens"), TextAnchor.MiddleLeft, true);
                    buttonUnibillTokens.GetComponentInChildren<Text>().text = "10 " + LanguageManager.GetText("Tokens") + "\n" + IAPManager.tokensPrice;
                    // The subscription text is skipped only when disableSubscription is true on
                    // iPhone.
                    if (!disableSubscription || Application.platform != RuntimePlatform.IPhonePlayer) {
                        HelperUI.TextControl(textAboutPurchaseUnibillSubscription, LanguageManager.GetText("AboutPurchaseSubscription"), TextAnchor.MiddleLeft, true);
                        buttonUnibillSubscription.GetComponentInChildren<Text>().text = LanguageManager.GetText("Subscription") + "\n" + IAPManager.subscriptionPrice;
                    }
                    // Restore is a button only for the Apple stores; elsewhere the text explains
                    // that restoring happens on restart, and the button is hidden.
                    if (appStore == AppStore.iOSAppStore || appStore == AppStore.MacAppStore) {
                        HelperUI.TextControl(textAboutPurchaseUnibillRestore, LanguageManager.GetText("AboutRestoreShort"), TextAnchor.MiddleLeft, true);
                        buttonUnibillRestore.GetComponentInChildren<Text>().text = LanguageManager.GetText("Restore");
                        buttonUnibillRestore.gameObject.SetActive(true);
                    }
                    else {
                        HelperUI.TextControl(textAboutPurchaseUnibillRestore, LanguageManager.GetText("AboutRestoreOnRestart"), TextAnchor.MiddleLeft, true);
                        buttonUnibillRestore.gameObject.SetActive(false);
                    }
                }
                else {
                    panelPurchase.SetActive(true);

                    HelperUI.TextControl(textAboutPurchaseLicense, LanguageManager.GetText("AboutPurchaseLicense"), TextAnchor.MiddleLeft, true);
                    // These fixed prices match the amounts charged by BuyNow, BuyTokens and
                    // BuySubscription: 4.95, 0.99 and 4.95 USD.
                    buttonLicense.GetComponentInChildren<Text>().text = LanguageManager.GetText("License") + "\nUS $4.95";

                    HelperUI.TextControl(textAboutPurchaseTokens, LanguageManager.GetText("AboutPurchaseTokens"), TextAnchor.MiddleLeft, true);
                    buttonTokens.GetComponentInChildren<Text>().text = "10 " + LanguageManager.GetText("Tokens") + "\nUS $0.99";

                    HelperUI.TextControl(textAboutPurchaseSubscriptions, LanguageManager.GetText("AboutPurchaseSubscription"), TextAnchor.MiddleLeft, true);
                    buttonSubscription.GetComponentInChildren<Text>().text = LanguageManager.GetText("Subscription") + "\nUS $4.95";
                }
            }
            else
            {
                // Language index 10 uses the plain texts; every other language gets the contact
                // address appended.
                if (UISettings.defaultLanguage == 10)
                {
                    HelperUI.TextControl(textAboutSupportEmail, LanguageManager.GetText("AboutSendEmail"), TextAnchor.MiddleLeft, true);
                }
                else
                {
                    HelperUI.TextControl(textAboutSupportEmail, LanguageManager.GetText("AboutSendEmail") + " info@gamestudio.example.", TextAnchor.MiddleLeft, true);
                }
                buttonEmail.GetComponentInChildren<Text>().text = LanguageManager.GetText("Email");

                // Steam builds use a separate "more games" text key.
                if (appStore == AppStore.Steam)
                {
                    if (UISettings.defaultLanguage == 10)
                    {
                        HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGamesSteam"), TextAnchor.MiddleLeft, true);
                    }
                    else
                    {
                        HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGamesSteam" ) + " www.gamestudio.example.", TextAnchor.MiddleLeft, true);
                    }
                }
                else
                {
                    if (UISettings.defaultLanguage == 10)
                    {
                        HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGames"), TextAnchor.MiddleLeft, true);
                    }
                    else
                    {
                        HelperUI.TextControl(textAboutSupportWebsite, LanguageManager.GetText("AboutMoreGames") + " www.gamestudio.example.", TextAnchor.MiddleLeft, true);
                    }
                }
                buttonWebsite.GetComponentInChildren<Text>().text = LanguageManager.GetText("Website");

                HelperUI.TextControl(textAboutSupportSupport, LanguageManager.GetText("AboutSupport"), TextAnchor.MiddleLeft, true);
                buttonSupport.GetComponentInChildren<Text>().text = LanguageManager.GetText("Support");
            }
        }
    }

    public void OnClickButtonSupport()
    {
        Application.OpenURL("https://www.gamestudio.example/Support/index.html");
    }

    public void OnClickButtonWebsite()
    {
        Application.OpenURL("https://www.gamestudio.example/");
    }

    public void OnClickButtonEmail()
    {
        // The subject is game name plus platform, escaped so spaces and symbols survive in the
        // mailto link.
        Application.OpenURL("mailto:info@gamestudio.example?subject=" + Uri.EscapeDataString(gameNameURL + "-" + theplatform));
    }


    /// <summary>
    /// Analytics logging and the purchase run as separate coroutines, so the purchase does not wait
    /// for the log event.
    /// </summary>
    public void OnClickButtonSubscription()
    {
        StartCoroutine(Analytiks.LogEvent("Purchase Subscription"));
        StartCoroutine(BuySubscription());
    }

    public void OnClickButtonTokens()
    {
        StartCoroutine(Analytiks.LogEvent("Purchase Tokens"));
        StartCoroutine(BuyTokens());
    }

    public void OnClickButtonlicense()
    {
        StartCoroutine(Analytiks.LogEvent("Purchase License"));
        StartCoroutine(BuyNow());
    }

    /// <summary>
    /// Restore through the Apple store extension. On failure, showOK is set for the message button
    /// and IAP.PreDirectRestore takes over.
    /// </summary>
    public void OnClickButtonUnibillRestore()
    {
        UIAbout.IAP.extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            if (result) {
                Debug.Log("Restoration succeeded from Button");
            } else {
                // Restoration failed.
                UIAbout.showOK = true;
                UIAbout.IAP.PreDirectRestore();
            }
        });
    }

    public void OnClickButtonUnibillSubscription()
    {
        // Setting the message first makes Update show it and hide the purchase panels while the
        // store dialog runs. The product id passed below must match the store's configured id.
        UIAbout.messageString = LanguageManager.GetText("IAPurchSubscription");
        StartCoroutine(Analytiks.LogEvent("Purchase Subscription"));
        UIAbout.IAP.controller.InitiatePurchase("Subscription");
    }

    public void OnClickButtonUnibillToken()
    {
        UIAbout.messageString = LanguageManager.GetText("IAPurchTokens");
        StartCoroutine(Analytiks.LogEvent("Purchase Tokens"));
        UIAbout.IAP.controller.InitiatePurchase("Tokens");
    }

    public void OnClickButtonUnibillLicense()
    {
        UIAbout.messageString = LanguageManager.GetText("IAPurchLicense");
        StartCoroutine(Analytiks.LogEvent("Purchase License"));
        UIAbout.IAP.controller.InitiatePurchase("License");
    }

    /// <summary>
    /// Reloading the scene reruns Start, which clears messageString, showOK and the attempt
    /// counter.
    /// </summary>
    public void OnClickButtonMessageOption()
    {
        SceneManager.LoadScene("About");
    }

    /// <summary>
    /// Manual unlock. Both fields are normalised, the key is checked locally against the three keys
    /// that can be derived from the email, and only a match is sent on to checkRegister.
    /// </summary>
    public void OnClickButtonUnlock()
    {
        UIAbout.messageString = "";
        emailString = inputEmail.text;
        keycodeString = inputKeyCode.text;

        // Removes spaces and line breaks anywhere, not only at the ends, so keys pasted with
        // breaks still compare equal.
        emailString = emailString.Trim();
        emailString = emailString.Replace(" ","");
        emailString = emailString.Replace("\n","");
        emailString = emailString.Replace("\r","");
        keycodeString = keycodeString.Trim();
        keycodeString = keycodeString.Replace(" ", "");
        keycodeString = keycodeString.Replace("\n", "");
        keycodeString = keycodeString.Replace("\r", "");


        // Requires an email of at least 7 characters with "@" and a key of at least 30 characters.
        // This also ensures generatePassword gets a name long enough for its fixed Substring
        // offsets.
        if (emailString.Length < 7 || !emailString.Contains("@") || keycodeString.Length < 30)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutFillFields");
            return;
        }

        // Each product keyword yields a different key for the same email, so the keyword that
        // matches shows what was bought; checkRegister repeats the derivation to pick its branch.
        string theSubsPassword = generatePassword(emailString, "Subscription");
        string theLicensePassword = generatePassword(emailString, gameNameKEY);
        string thePPPPassword = generatePassword(emailString, "PayPerPlay");

        if (theLicensePassword != keycodeString && thePPPPassword != keycodeString && theSubsPassword != keycodeString)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutInvalidCredentials");
            UIAbout.unlocked = false;
            return;
        }

        // Only the first identifier is stored for binding the key; checkRegister compares against
        // the whole list.
        themacaddress = getMacAddresses()[0];

        StartCoroutine(checkRegister());
    }

//***** Start of Production XC Function *****

    IEnumerator UrlUseXC() {
        // Reads a remote switch. Only a body of exactly "true" or "false" changes useXC; network
        // or HTTP errors turn Express Checkout off.
        UnityWebRequest urlUseXC = UnityWebRequest.Get("https://www.gamestudio.example/Payment/UseExpressCheckout2.txt");
        yield return urlUseXC.SendWebRequest();

        if (urlUseXC.result == UnityWebRequest.Result.ConnectionError ||
               urlUseXC.result == UnityWebRequest.Result.ProtocolError) {
            useXC = false;
        } else {
            if (urlUseXC.downloadHandler.text == "true") { useXC = true;}
            if (urlUseXC.downloadHandler.text == "false") { useXC = false; }
        }

        urlUseXC.Dispose();
    }


    /// <summary>
    /// License purchase. With useXC it creates an Express Checkout and then polls for payment; if
    /// checkout fails or useXC is off, it opens the hosted button page with no polling.
    /// </summary>
    IEnumerator BuyNow()
    {
        if (useXC == true)
        {
            XCstarted = true;
            // Clears the typed credentials in memory, so the Verify and Unlock logic starts fresh
            // once the payer's address comes back.
            emailString = "";
            keycodeString = "";
            XCverified = false;
            UIAbout.messageString = LanguageManager.GetText("AboutPleaseReturn");

            // Lets one frame pass, so Update can show the message before ExpressCheckout runs on
            // this frame.
            yield return null;

            PayPalAPI.ReturnMessage = "";

            bool success;
            try {
                // The amount and currency must match what VerifyXCPurchase later passes to
                // ConfirmPayment, since DelayedVerification is given the same value.
                success = PayPalAPI.ExpressCheckout("https://www.gamestudio.example/ThankYou/XCthankyou.php", "https://www.gamestudio.example/ThankYou/cancel.html", gameName + " Game", "4.95", "USD", true);
            } catch (Exception e) {
                Debug.Log(e);
                success = false;
                UIAbout.messageString = LanguageManager.GetText("AboutConnectivityError");
            }
            
            if (success)
            {
                // On success ReturnMessage holds the PayPal redirect; the commit action is
                // appended to it before it is opened.
                buyURL = PayPalAPI.ReturnMessage  + "&useraction=commit";
            } else
            {
                // Multiplying by timeScale keeps the real wait near 2 seconds; at timeScale 0.5
                // this waits 1 scaled second, which is 2 real seconds.
                yield return new WaitForSeconds(2f * Time.timeScale);
                UIAbout.messageString = "";
                buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=LICENSE_BUTTON_ID";
                // After a failure, Express Checkout stays off until UrlUseXC or Start sets useXC
                // again, so later purchases go straight to the hosted page.
                useXC = false;
                XCstarted = false;
            }
        } else
        {
            buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=LICENSE_BUTTON_ID"; //Full
        }

        Application.OpenURL(buyURL);
        // Polling starts only on the Express Checkout path; the hosted page has no callback here.
        if (useXC == true) { StartCoroutine(DelayedVerification("4.95")); }
    }

    /// <summary>
    /// Token purchase. It follows BuyNow's flow with the 0.99 token package and its own hosted
    /// button.
    /// </summary>
    IEnumerator BuyTokens()
    {
        if (useXC == true)
        {
            XCstarted = true;
            emailString = "";
            keycodeString = "";
            XCverified = false;
            UIAbout.messageString = LanguageManager.GetText("AboutPleaseReturn");

            yield return null;

            PayPalAPI.ReturnMessage = "";

            bool success;
            try {
                success = PayPalAPI.ExpressCheckout("https://www.gamestudio.example/ThankYou/XCthankyou.php", "https://www.gamestudio.example/ThankYou/cancel.html", "10 Tokens Package", "0.99", "USD", true);
            } catch (Exception e) {
                Debug.Log(e);
                success = false;
                UIAbout.messageString = LanguageManager.GetText("AboutConnectivityError");
            }

            if (success)
            {
                buyURL = PayPalAPI.ReturnMessage + "&useraction=commit";
            }
            else
            {
                yield return new WaitForSeconds(2f * Time.timeScale);
                UIAbout.messageString = "";
                buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=TOKENS_BUTTON_ID";
                useXC = false;
                XCstarted = false;
            }
        }
        else
        {
            buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=TOKENS_BUTTON_ID";
        }
        Application.OpenURL(buyURL);
        if (useXC == true) { StartCoroutine(DelayedVerification("0.99")); }
        
    }

    /// <summary>
    /// Subscription purchase. It follows BuyNow's flow with a 4.95 monthly item and its own hosted
    /// button.
    /// </summary>
    IEnumerator BuySubscription()
    {
        if (useXC == true)
        {
            XCstarted = true;
            emailString = "";
            keycodeString = "";
            XCverified = false;
            UIAbout.messageString = LanguageManager.GetText("AboutPleaseReturn");

            yield return null;

            PayPalAPI.ReturnMessage = "";

            bool success;
            try {
                success = PayPalAPI.ExpressCheckout("https://www.gamestudio.example/ThankYou/XCthankyou.php", "https://www.gamestudio.example/ThankYou/cancel.html", "Monthly Subscription", "4.95", "USD", true);
            } catch (Exception e) {
                Debug.Log(e);
                success = false;
                UIAbout.messageString = LanguageManager.GetText("AboutConnectivityError");
            }

            if (success)
            {
                buyURL = PayPalAPI.ReturnMessage + "&useraction=commit";
            }
            else
            {
                yield return new WaitForSeconds(2f * Time.timeScale);
                UIAbout.messageString = "";
                buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=SUBSCRIPTION_BUTTON_ID"; 
                useXC = false;
                XCstarted = false;
            }
        }
        else
        {
            buyURL = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=SUBSCRIPTION_BUTTON_ID";
        }
        Application.OpenURL(buyURL);
        if (useXC == true) { StartCoroutine(DelayedVerification("4.95")); }
    }

    /// <summary>
    /// Records window focus for DelayedVerification.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        if (focus == true) {
            appFocus = true;
        } else {
            appFocus = false;
        }
    }

    /// <summary>
    /// Polls PayPal for the checkout started by a Buy coroutine. It waits 8 seconds, then calls
    /// VerifyXCPurchase every 2 seconds. The loop ends only when XCverified becomes true.
    /// </summary>
    private IEnumerator DelayedVerification(string value)
    {

        yield return new WaitForSeconds(8f * Time.timeScale);
        while (XCverified == false)
        {
            yield return new WaitForSeconds(2f * Time.timeScale);
            VerifyXCPurchase(value);
            // The unfinished-purchase message and Cancel option appear only while the game has
            // focus, meaning the player came back before finishing in the browser.
            if (appFocus == true) {
                UIAbout.messageString = LanguageManager.GetText("AboutUnfinishedPurchase");
                showCancel = true;
            }
        }
        if (XCverified == true)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutVerifyingEmail");

            yield return new WaitForSeconds(8f * Time.timeScale);
            // The payer's email from PayPal fills the field, and VerifyPurchase then asks the
            // server for the key that belongs to it.
            emailString = PayPalAPI.Address;
            inputEmail.text = PayPalAPI.Address;
            StartCoroutine(VerifyPurchase());
            showRegVerify = true;
        }
    }

    /// <summary>
    /// One polling step. If the payer's address is not available yet, it returns and waits for the
    /// next round. Otherwise it tries to confirm the payment for the given amount in USD, and only
    /// success marks the checkout verified.
    /// </summary>
    private void VerifyXCPurchase(string value)
    {
        PayPalAPI.ReturnMessage = "";
        if (PayPalAPI.GetShippingDetails() == true)
        {
            if (String.IsNullOrEmpty(PayPalAPI.Address)) { return; }
            PayPalAPI.ReturnMessage = "";
            if (PayPalAPI.ConfirmPayment(value, "USD") == true)
            {
                showXCVerify = false;
                XCstarted = false;
                XCverified = true;
            }
            else
            {
                // Update copies the input field back into emailString on the next frame, so this
                // clears it only until then.
                emailString = "";
            }
        }
    }
//***** End of Production XC Function *****



    public void OnClickVerifyPurchase()
    {
        StartCoroutine(VerifyPurchase());
    }

    /// <summary>
    /// Asks the server whether the email has a purchase. On success it puts the derived key into
    /// the key field, which makes Update offer the Unlock button.
    /// </summary>
    IEnumerator VerifyPurchase()
    {

        emailString = inputEmail.text;

        if (emailString == "" || emailString.Length < 7 || !emailString.Contains("@"))
        {
            UIAbout.messageString = LanguageManager.GetText("AboutValidAddress");
            yield break;
        }
        // More than 9 counted attempts in this visit are refused; the counter is persisted, and
        // Start resets it.
        if (verifyTries > 9)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutManyAttempts");
            yield break;
        }

        // "Verifying..." is appended only when a message is already showing; with no message
        // nothing is displayed during the request.
        if (UIAbout.messageString != "")
        {
            UIAbout.messageString = UIAbout.messageString + "\n" + LanguageManager.GetText("AboutVerifying") + "...";
        }
        verifyTries++;
        if (verifyTries < 0)
        {
            verifyTries = 1;
        }
        PlayerPrefs.SetInt("VT", verifyTries);



        WWWForm form = new WWWForm();

        form.AddField("id", "null");
        form.AddField("Game", UIAbout.gameNameKEY);
        form.AddField("Email", emailString);
        // The MD5 of the email joined with a fixed salt is sent alongside it, so the server can
        // check the request came from this client.
        form.AddField("Hash", Md5.Md5Sum(emailString + "YOUR_HASH_SALT"));

        UnityWebRequest check_post = UnityWebRequest.Post(datesaddress, form);
        yield return check_post.SendWebRequest();


        if (check_post.result == UnityWebRequest.Result.ConnectionError ||
               check_post.result == UnityWebRequest.Result.ProtocolError)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutInternetVerify");
        }
        else
        {
            // The body is expected to start with the 7-character "Error. " prefix, which
            // Substring(7) removes. The server's English reasons are then mapped to localized
            // text, and later matches overwrite earlier ones.
            if (check_post.downloadHandler.text.Contains("Error."))
            {
                UIAbout.messageString = check_post.downloadHandler.text.Substring(7);

                if (UIAbout.messageString.Contains("There is no purchase from this email address"))
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutEarlyVerification");
                    // The no-purchase-yet case does not use up an attempt.
                    verifyTries--;
                }
                if (UIAbout.messageString.Contains("A purchase from this email address was not made today"))
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutLateVerification");
                }
                if (UIAbout.messageString.Contains("Your subscription has expired"))
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutSubExpired");
                }
                if (UIAbout.messageString.Contains("Tokens for this email address were not added today"))
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutTokensLateVerification");
                }
                if (UIAbout.messageString.Contains("There is no purchase from this email address"))
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutNoPurchaseVerification");
                }
                if (UIAbout.messageString.Contains("There was an error verifying your purchase"))
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutError001");
                }

            }
            else if (check_post.downloadHandler.text.Contains("License Verified."))
            {
                string generatedPass = generatePassword(emailString, gameNameKEY);
                // "License Verified." is 17 characters; Substring(18) also skips one separator.
                // The rest must equal the MD5 of the key derived here, or the reply is rejected.
                if (check_post.downloadHandler.text.Substring(18) == Md5.Md5Sum(generatedPass))
                {
                    keycodeString = generatedPass;
                    inputKeyCode.text = generatedPass;
                    UIAbout.messageString = LanguageManager.GetText("AboutThanksUnlock");
                }
                else
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutError001");
                }

            }
            else if (check_post.downloadHandler.text.Contains("Subscription Verified."))
            {
                string generatedPass = generatePassword(emailString, "Subscription");
                // "Subscription Verified." is 22 characters, so Substring(23) skips it and one
                // separator before comparing the MD5 of the subscription key.
                if (check_post.downloadHandler.text.Substring(23) == Md5.Md5Sum(generatedPass))
                {
                    keycodeString = generatedPass;
                    inputKeyCode.text = generatedPass;
                    UIAbout.messageString = LanguageManager.GetText("AboutThanksUnlock");
                }
                else
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutError001");
                }

            }
            else if (check_post.downloadHandler.text.Contains("Tokens Verified."))
            {
                string generatedPass = generatePassword(emailString, "PayPerPlay");
                // "Tokens Verified." is 16 characters, so Substring(17) skips it and one separator
                // before comparing the MD5 of the token key.
                if (check_post.downloadHandler.text.Substring(17) == Md5.Md5Sum(generatedPass))
                {
                    keycodeString = generatedPass;
                    inputKeyCode.text = generatedPass;
                    UIAbout.messageString = LanguageManager.GetText("AboutThanksUnlock");
                }
                else
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutError001");
                }
            }
            else
            {
                // Any other body is reported as a generic error.
                UIAbout.messageString = LanguageManager.GetText("AboutError002");
            }
        }

        check_post.Dispose();
    }

//***** Start of Production Registration Functions *****
    
    IEnumerator gameRegistration()
    {



        WWWForm form = new WWWForm();
        form.AddField("id", "null");
        form.AddField("Game", UIAbout.gameNameKEY);
        form.AddField("OS", UIAbout.theplatform);
        form.AddField("Key", keycodeString);
        form.AddField("MAC", themacaddress);

        UnityWebRequest registration_post = UnityWebRequest.Post("https://www.gamestudio.example/pppelmfhustyeurmnv/SQLMod.php", form);
        yield return registration_post.SendWebRequest();


        if (registration_post.result == UnityWebRequest.Result.ConnectionError ||
               registration_post.result == UnityWebRequest.Result.ProtocolError)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");
            theresult = "Error";
        }
        else
        {
            theresult = registration_post.downloadHandler.text;

        }

        registration_post.Dispose();
    }

    /// <summary>
    /// Binds an unassigned token key to this device in the same way, without the game field; the
    /// outcome goes to theresult.
    /// </summary>
    IEnumerator PPPRegistration()
    {

        WWWForm form = new WWWForm();
        form.AddField("id", "null");
        form.AddField("OS", UIAbout.theplatform);
        form.AddField("Key", keycodeString);
        form.AddField("MAC", themacaddress);
        Debug.Log(UIAbout.theplatform + "  " + themacaddress);

        UnityWebRequest registration_post = UnityWebRequest.Post("https://www.gamestudio.example/pppelmfhustyeurmnv/PPPMod.php", form);
        yield return registration_post.SendWebRequest();


        if (registration_post.result == UnityWebRequest.Result.ConnectionError ||
               registration_post.result == UnityWebRequest.Result.ProtocolError)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutInternetFinish");
            theresult = "Error";
        }
        else
        {
            theresult = registration_post.downloadHandler.text;

        }

        registration_post.Dispose();
    }

    /// <summary>
    /// Binds an unassigned subscription key to this device in the same way; the outcome goes to
    /// theresult.
    /// </summary>
    IEnumerator MSSRegistration()
    {

        WWWForm form = new WWWForm();
        form.AddField("id", "null");
        form.AddField("OS", UIAbout.theplatform);
        form.AddField("Key", keycodeString);
        form.AddField("MAC", themacaddress);

        UnityWebRequest registration_post = UnityWebRequest.Post("https://www.gamestudio.example/pppelmfhustyeurmnv/MSSMod.php", form);
        yield return registration_post.SendWebRequest();


        if (registration_post.result == UnityWebRequest.Result.ConnectionError ||
               registration_post.result == UnityWebRequest.Result.ProtocolError)
        {
            UIAbout.messageString = LanguageManager.GetText("AboutInternetFinish");
            theresult = "Error";
        }
        else
        {
            theresult = registration_post.downloadHandler.text;

        }

        registration_post.Dispose();
    }

    
    /// <summary>
    /// Decides which product the key belongs to by comparing it with the derived subscription key,
    /// then the token key, and otherwise treats it as a license. It asks the matching server
    /// endpoint who owns the key. If the reply is "Unassigned" it binds the key here; if the reply
    /// matches this device it grants access; any other owner produces a message instead.
    /// </summary>
    IEnumerator checkRegister()
    {
        string theSubsPassword = generatePassword(emailString, "Subscription");
        string thePPPPassword;


        string thesubs = "";
        string thestart = "";
        // All identifiers of this device, because the server may return any one of them as the
        // owner.
        string[] deviceInfo = getMacAddresses();

        if (theSubsPassword == keycodeString)
        {

            WWWForm form = new WWWForm();
            form.AddField("id", "null");
            form.AddField("Key", keycodeString);
            UnityWebRequest sub_registration_post = UnityWebRequest.Post(thesaddress, form);
            yield return sub_registration_post.SendWebRequest();
            if (sub_registration_post.result == UnityWebRequest.Result.ConnectionError || 
                   sub_registration_post.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(sub_registration_post.error);
                UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");

                theresult = "Error";
            }
            else
            {
                Debug.Log(sub_registration_post.downloadHandler.text);
                theresult = sub_registration_post.downloadHandler.text;
                if (theresult != null && theresult != "") {
                    // Removing "<br" turns "<br>" separators into ">". For example
                    // "OK<br>Unassigned<br>X<br>Y" becomes "OK>Unassigned>X>Y" and splits into
                    // four parts: part 1 is the owner, part 2 the expiry text, part 3 the start
                    // marker.
                    theresult = theresult.Replace("<br", "");
                    string[] theSplitsubs = theresult.Split('>');
                    theresult = theSplitsubs[1];
                    thesubs = theSplitsubs[2];
                    thestart = theSplitsubs[3];
                }
            }
            sub_registration_post.Dispose();

            // If no reply text was obtained, the same form is posted once more after 2 seconds,
            // parsed the same way.
            if (theresult == null) {
                yield return new WaitForSeconds(2f);
                sub_registration_post = UnityWebRequest.Post(thesaddress, form);
                yield return sub_registration_post.SendWebRequest();
                if (sub_registration_post.result == UnityWebRequest.Result.ConnectionError ||
                        sub_registration_post.result == UnityWebRequest.Result.ProtocolError) {
                    UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");

                    theresult = "Error";
                }
                else {
                    theresult = sub_registration_post.downloadHandler.text;
                    if (theresult != null && theresult != "") {
                        theresult = theresult.Replace("<br", "");
                        string[] theSplitsubs = theresult.Split('>');
                        theresult = theSplitsubs[1];
                        thesubs = theSplitsubs[2];
                        thestart = theSplitsubs[3];
                    }
                    
                }
                sub_registration_post.Dispose();
            }

            // A null result asks the player to wait; an empty one means the key is unknown to the
            // server.
            if (theresult == null) { UIAbout.messageString = LanguageManager.GetText("AboutPleaseWait"); }
            if (theresult == "") { UIAbout.messageString = LanguageManager.GetText("AboutNotRegistered"); }

            // An "EXPIRED" marker stops the unlock and only shows the expiry message.
            if (thestart == "EXPIRED")
            {
                UIAbout.messageString = LanguageManager.GetText("AboutSubExpired");
            }
            else
            {
                // The key is not bound yet, so it is bound here. If that succeeds the game
                // unlocks, the expiry text is kept, and the credentials are saved so they can be
                // found again later.
                if (theresult == "Unassigned")
                {
                    yield return StartCoroutine(MSSRegistration());
                    if (theresult != "Error")
                    {
                        UIAbout.unlocked = true;
                        UIAbout.expiration = thesubs;
                        PlayerPrefs.SetString("Email", emailString);
                        PlayerPrefs.SetString("KeyCode", keycodeString);
                        PlayerPrefs.Save();
                    }
                }
                // The owner is compared upper-cased against this device's identifiers, or exactly
                // against the unique identifier. A match means the key is already bound here.
                if (Containss(deviceInfo, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                {
                    UIAbout.unlocked = true;
                    UIAbout.expiration = thesubs;
                    PlayerPrefs.SetString("Email", emailString);
                    PlayerPrefs.SetString("KeyCode", keycodeString);
                    PlayerPrefs.Save();
                }
            }
            

            // Any other non-empty owner means the key is bound to a different device.
            if (theresult != "Error" && theresult != null && !Containss(deviceInfo, theresult.ToUpper()) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
            {
                UIAbout.messageString = LanguageManager.GetText("AboutAnotherComputer");
            }

            form = null;
            sub_registration_post = null;
        }
        else
        {
            thePPPPassword = generatePassword(emailString, "PayPerPlay");
            int thecoins = 0;
            if (thePPPPassword == keycodeString)
            {
                // Tokens are reset before the lookup, so a failed lookup leaves the player with
                // none.
                UIAbout.koins = 0;

                WWWForm form = new WWWForm();
                form.AddField("id", "null");
                form.AddField("Key", keycodeString);
                UnityWebRequest pay_registration_post = UnityWebRequest.Post(thepaddress, form);
                yield return pay_registration_post.SendWebRequest();
                if (pay_registration_post.result == UnityWebRequest.Result.ConnectionError ||
                       pay_registration_post.result == UnityWebRequest.Result.ProtocolError) {
                    Debug.Log(pay_registration_post.error);
                    UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");
                    theresult = "Error";
                }
                else {
                    Debug.Log(pay_registration_post.downloadHandler.text);
                    theresult = pay_registration_post.downloadHandler.text;
                    if (theresult != null && theresult != "") {
                        theresult = theresult.Replace("<br", "");
                        string[] theSplit = theresult.Split('>');
                        theresult = theSplit[1];
                        // The token count is the third '>'-separated part; for "OK>Unassigned>7"
                        // this gives owner "Unassigned" and 7 tokens.
                        thecoins = int.Parse(theSplit[2]);
                    }
                    
                }
                pay_registration_post.Dispose();

                if (theresult == null) {
                    yield return new WaitForSeconds(2f);
                    pay_registration_post = UnityWebRequest.Post(thepaddress, form);
                    yield return pay_registration_post.SendWebRequest();
                    if (pay_registration_post.result == UnityWebRequest.Result.ConnectionError ||
                            pay_registration_post.result == UnityWebRequest.Result.ProtocolError) {
                        Debug.Log(pay_registration_post.error);
                        UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");
                        theresult = "Error";
                    }
                    else {
                        theresult = pay_registration_post.downloadHandler.text;
                        if (theresult != null && theresult != "") {
                            theresult = theresult.Replace("<br", "");
                            string[] theSplit = theresult.Split('>');
                            theresult = theSplit[1];
                            thecoins = int.Parse(theSplit[2]);
                        }
                    }
                    pay_registration_post.Dispose();
                }

                if (theresult == null) { UIAbout.messageString = LanguageManager.GetText("AboutPleaseWait"); }
                if (theresult == "") { UIAbout.messageString = LanguageManager.GetText("AboutNotRegistered"); }

                if (theresult == "Unassigned")
                {
                    yield return StartCoroutine(PPPRegistration());
                    if (theresult != "Error")
                    {
                        // Tokens never set unlocked; access comes from koins. A count below 1
                        // shows the used-up message and keeps koins at 0.
                        UIAbout.unlocked = false;
                        UIAbout.koins = thecoins;
                        PlayerPrefs.SetString("Email", emailString);
                        PlayerPrefs.SetString("KeyCode", keycodeString);
                        PlayerPrefs.Save();
                        if (thecoins < 1)
                        {
                            UIAbout.messageString = LanguageManager.GetText("AboutCoinsFinished");
                            UIAbout.koins = 0;
                        }
                    }
                }
                if (Containss(deviceInfo, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                {
                    Debug.Log("6");
                    UIAbout.unlocked = false;
                    UIAbout.koins = thecoins;
                    PlayerPrefs.SetString("Email", emailString);
                    PlayerPrefs.SetString("KeyCode", keycodeString);
                    PlayerPrefs.Save();
                    if (thecoins < 1) {
                        UIAbout.messageString = LanguageManager.GetText("AboutCoinsFinished");
                        UIAbout.koins = 0;
                    }
                }

                if (theresult != "Error" && theresult != null && !Containss(deviceInfo, theresult.ToUpper()) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutAnotherComputer");
                }

                form = null;
                pay_registration_post = null;
            }
            else
            {
                // License lookup; the owner is the whole reply body with no splitting.
                WWWForm form = new WWWForm();
                form.AddField("id", "null");
                form.AddField("Game", UIAbout.gameNameKEY);
                form.AddField("Key", keycodeString);
                UnityWebRequest lic_registration_post = UnityWebRequest.Post(themaddress, form);
                yield return lic_registration_post.SendWebRequest();
                if (lic_registration_post.result == UnityWebRequest.Result.ConnectionError ||
                       lic_registration_post.result == UnityWebRequest.Result.ProtocolError)
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");
                    theresult = "Error";
                }
                else
                {
                    theresult = lic_registration_post.downloadHandler.text;
                }
                lic_registration_post.Dispose();

                if (theresult == null) {
                    yield return new WaitForSeconds(2f);
                    lic_registration_post = UnityWebRequest.Post(themaddress, form);
                    yield return lic_registration_post.SendWebRequest();
                    if (lic_registration_post.result == UnityWebRequest.Result.ConnectionError ||
                            lic_registration_post.result == UnityWebRequest.Result.ProtocolError)
                    {
                        UIAbout.messageString = LanguageManager.GetText("AboutInternetRegister");
                        theresult = "Error";
                    }
                    else
                    {
                        theresult = lic_registration_post.downloadHandler.text;
                    }
                    lic_registration_post.Dispose();
                }


                if (theresult == null) {
                    print(theresult);
                    UIAbout.messageString = LanguageManager.GetText("AboutPleaseWait");
                }
                if (theresult == "") { UIAbout.messageString = LanguageManager.GetText("AboutNotRegistered"); }

                if (theresult == "Unassigned")
                {
                    yield return StartCoroutine(gameRegistration());
                    if (theresult != "Error")
                    {
                        UIAbout.unlocked = true;
                        PlayerPrefs.SetString("Email", emailString);
                        PlayerPrefs.SetString("KeyCode", keycodeString);
                        PlayerPrefs.Save();
                    }
                }
                if (Containss(deviceInfo, theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
                {
                    UIAbout.unlocked = true;
                    PlayerPrefs.SetString("Email", emailString);
                    PlayerPrefs.SetString("KeyCode", keycodeString);
                    PlayerPrefs.Save();
                }

                if (theresult != "Error" && theresult != null && !Containss(deviceInfo, theresult.ToUpper()) && theresult != SystemInfo.deviceUniqueIdentifier && theresult != "" && theresult != "Unassigned")
                {
                    UIAbout.messageString = LanguageManager.GetText("AboutAnotherComputer");
                }


                form = null;
                lic_registration_post = null;
            }
        }
        Debug.Log("1");
        // Rebuilds the screen from the new unlocked, koins and messageString values.
        InitInterface();
        UpdateInterface();
    }

    //========== Start mac, UUID and Key code functions ==========

    private static string[] getMacAddresses()
    {
        string[] macAddressResult;
        if (PlayIntroSound.mobile == true)
        {
            string[] macAddresses = { SystemInfo.deviceUniqueIdentifier };
            macAddressResult = macAddresses;
        }
        else
        {
            int startpoint = 9;
            if (Application.platform == RuntimePlatform.WindowsPlayer) { startpoint = 8; }
            if (Int32.Parse(SystemInfo.operatingSystem.Substring(startpoint, 2)) > 11)
            {
                string[] macAddresses = { SystemInfo.deviceUniqueIdentifier };
                macAddressResult = macAddresses;
            }
            else
            {
                macAddressResult = MacFinder.GetMacAddress();
            }
        }
        return macAddressResult;
    }

    /// <summary>
    /// Builds the key for an email and a product keyword. It must give the same output for the same
    /// inputs, because OnClickButtonUnlock, VerifyPurchase and checkRegister all derive the key
    /// again and compare. After whitespace removal, theName needs at least 7 characters and
    /// theKeyword at least 3, or Substring throws.
    /// </summary>
    public static string generatePassword(string theName, string theKeyword)
    {
        string result = "";

        theKeyword = theKeyword.Replace(" ", "");
        theKeyword = theKeyword.Replace("\n", "");
        theKeyword = theKeyword.Replace("\t", "");
        theName = theName.Replace(" ", "");
        theName = theName.Replace("\n", "");
        theName = theName.Replace("\t", "");

        // Takes six keyword characters, alternating from the end and the start. For "Subscription"
        // this gives n, S, o, u, i, b.
        for (int i = 0; i < 3; i++)
        {
            result = result + theKeyword.Substring(theKeyword.Length - i - 1, 1);
            result = result + theKeyword.Substring(i, 1);
        }
        // Adds six email characters at fixed positions (1, 0, 2, then the 6th-, 5th- and
        // 7th-last), for 12 characters in total.
        result = result + theName.Substring(1, 1);
        result = result + theName.Substring(0, 1);
        result = result + theName.Substring(2, 1);
        result = result + theName.Substring(theName.Length - 6, 1);
        result = result + theName.Substring(theName.Length - 5, 1);
        result = result + theName.Substring(theName.Length - 7, 1);

        int thecounter = 0;
        string newResult = "";

        // Each of the 12 characters is rewritten using its table index and its 1-based position.
        // Low indexes become numbers, and others become a shifted character followed by a number.
        // Dashes are added after positions 2 and 3.
        foreach (char c in result)
        {
            thecounter++;

            if (AsciiChars.IndexOf(c) > 99)
            {
                if (((AsciiChars.IndexOf(c) - thecounter) > 97) && ((AsciiChars.IndexOf(c) - thecounter) < 123))
                {
                    newResult = newResult + AsciiChars[AsciiChars.IndexOf(c) - thecounter].ToString();
                }
                else
                {
                    // 3×counter+80 is above 95 only from position 6 on, so earlier characters with
                    // high indexes add nothing in this branch.
                    if ((thecounter + 2 * thecounter + 80) > 95)
                    {
                        newResult = newResult + AsciiChars[thecounter + 2 * thecounter + 80].ToString();
                    }
                }
            }
            
            if (AsciiChars.IndexOf(c) < 82)
            {
                // Index plus 24 per position. For example, a character at index 40 in position 1
                // adds "64".
                newResult = newResult + (AsciiChars.IndexOf(c) + thecounter * 24).ToString();

                if (thecounter == 2 || thecounter == 3)
                {
                    newResult = newResult + "-";
                }
            }
            else if ((AsciiChars.IndexOf(c) + thecounter * 2 + 6) < 123)
            {
                newResult = newResult + AsciiChars[AsciiChars.IndexOf(c) + thecounter * 2 + 6].ToString() + (thecounter * (39 - thecounter)).ToString();
            }
            else
            {
                newResult = newResult + (thecounter * (35 - thecounter) + AsciiChars.IndexOf(c)).ToString();
            }
        }

        // Drops one trailing dash or space so the cuts below start from a known end.
        if (newResult[newResult.Length - 1] == "-"[0] || newResult[newResult.Length - 1] == " "[0])
        {
            newResult = newResult.Substring(0, newResult.Length - 1);
        }

        // Cuts the 5 characters just before the last 7. A 50-character string keeps positions 0–37
        // and 43–49, which gives 45 characters.
        newResult = newResult.Substring(0, newResult.Length - 12) + newResult.Substring(newResult.Length - 7, 7);
        // Then removes positions 6 to 12, seven characters in all.
        newResult = newResult.Substring(0, 6) + newResult.Substring(13, newResult.Length - 13);
        newResult = newResult.Replace(" ", "H");
        newResult = newResult.Replace("5", "W");

        // The sum of the email's table indexes replaces the first character. A sum of 812 turns
        // "abcdef…" into "812bcdef…".
        int sum = 0;
        foreach (char c in theName)
        {
            sum = sum + AsciiChars.IndexOf(c);
        }
        newResult = sum.ToString() + newResult.Substring(1, newResult.Length - 1);

        // The sum of the keyword's table indexes replaces the last character, so each product
        // keyword changes the ending.
        sum = 0;
        foreach (char c in theKeyword)
        {
            sum = sum + AsciiChars.IndexOf(c);
        }
        newResult = newResult.Substring(0, newResult.Length - 1) + sum.ToString();
        // Puts dashes in place of the characters at positions 6, 13, 20, 27 and 34, giving
        // six-character groups. The string needs at least 35 characters here.
        newResult = newResult.Substring(0, 6) + "-" + newResult.Substring(7, 6) + "-" + newResult.Substring(14, 6) + "-" + newResult.Substring(21, 6)
                        + "-" + newResult.Substring(28, 6) + "-" + newResult.Substring(35, newResult.Length - 35);
        // Keys are capped at 41 characters, including the dashes.
        if (newResult.Length > 41)
        {
            newResult = newResult.Substring(0, 41);
        }

        return newResult;
    }

    /// <summary>
    /// Exact, case-sensitive membership test across the whole array. It returns false for an empty
    /// array; checkRegister upper-cases the server's owner value before calling it.
    /// </summary>
    private bool Containss(string[] arreglo, string palabra)
    {
        bool yesmac = false;
        for (int j = 0; j < arreglo.Length; j++)
        {
            if (arreglo[j] == palabra)
            {
                yesmac = true;
            }
        }
        return yesmac;
    }



        //========== End mac, UUID and Key code functions ==========

    }
