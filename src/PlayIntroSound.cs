/*
 * Runs the intro scene: it plays the intro sound, loads saved settings from PlayerPrefs, decides
 * whether the game is unlocked and then loads the "Game" scene. Awake and Start set shared static
 * flags on UIAbout and UISettings. Start launches the InitializeGame coroutine, which unlocks the
 * game by store (Steam or an unlocked build) or by checking a stored email and key code against a
 * server, and which fetches the published version for builds with no store. Update waits for the
 * coroutine to set allchecks, and UpdateInterface shows any message the coroutine left in
 * messageString and, once, a download button when a newer major version is published.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PlayIntroSound : MonoBehaviour
{
    [Header("Controls interface")]
    public Text textMessage;
    public GameObject buttonDownload;
    
    [Header("Parameters")]
    public IAPManager IAP;
    
    public AppStore appStore;

    /// <summary>
    /// Set by InitializeGame from LanguageManager keys, and later checks overwrite earlier ones.
    /// UpdateInterface shows the label only while this text is not empty.
    /// </summary>
    string messageString = "";

    /// <summary>
    /// Stored email and key code, read from PlayerPrefs in InitializeGame and read again by Update
    /// for the late unlock at the 15 second mark.
    /// </summary>
    public static string theemail = "";

    public static string thecode = "";

    /// <summary>
    /// Local version strings. Start resets them, and InitializeGame copies them into the published
    /// fields, which the server fetch may then replace.
    /// </summary>
    public static string gameversion = "2.0.0.0";
    public static string publishedversion;

    public static string mayorversion;
    public static string publmayorversion;

    public static bool mobile = false;

    /// <summary>
    /// Set true when InitializeGame finishes, and earlier for Steam and unlocked builds. Update
    /// will not load the Game scene until it is set, except through the 15 second timeout.
    /// </summary>
    public static bool allchecks;

    private string theresult;

    /// <summary>
    /// One-shot flag set at the end of InitializeGame, so that UpdateInterface decides on the
    /// download button a single time and then clears it.
    /// </summary>
    private bool checkDownload;

    /// <summary>
    /// Used as the password salt for freebie codes and sent as the Game field; the URL and ZIP
    /// names build the download links.
    /// </summary>
    public static string gameNameKEY = "Perspectrip";

    public static string gameNameURL = "Perspectrip";

    public static string gameNameZIP = "Perspectrip";

    void Awake()
    {
        // Any store other than None, Oculus, Steam or Unlocked marks the build as using in-app
        // purchases. When unibill is set, a missing valid code shows no email/key prompt.
        if (appStore != AppStore.None && appStore != AppStore.Oculus && appStore != AppStore.Steam && appStore != AppStore.Unlocked)
        {
            UIAbout.unibill = true;
        } else {
            UIAbout.unibill = false ;
        }

        UIAbout.appStore = appStore;
    }

    void Start()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mobile = true;
        }

        gameversion = "2.0.0.0"; 
        mayorversion = "3";

        allchecks = false;

        UISettings.gamePad = InputManager.SetPad();

        // StartCoroutine runs InitializeGame up to its first yield right away, so the PlayerPrefs
        // loads happen before UIAbout.IAP is assigned and before InitInterface hides the controls.
        StartCoroutine(InitializeGame());

        UIAbout.IAP = IAP;

        InitInterface();
    }

    //Try to find the link between device and Email

    IEnumerator InitializeGame()
    {
        // Update waits for this sound to stop before loading the Game scene.
        if(!GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }
        
        // The published versions start equal to the local ones, so if the version fetch fails or
        // is skipped, the download button stays hidden.
        publishedversion = gameversion;
        publmayorversion = mayorversion;

		UIAbout.coincharged =false;
		
		theemail = "";
		thecode = "";

		UISettings.volumeFX = PlayerPrefs.GetFloat("VolumeFX",	1.0f);
		UISettings.volumeBG = PlayerPrefs.GetFloat("VolumeBG",	0.5f);
		UISettings.selectionLevel = PlayerPrefs.GetInt("Level",	0);
		// Booleans are stored as ints, with 1 meaning true.
		UISettings.showInstructions = PlayerPrefs.GetInt("ShowInstructions", 1) == 1 ? true : false;
		UISettings.relaxMode = PlayerPrefs.GetInt("RelaxMode", 0) == 1 ? true : false;
        UISettings.username = PlayerPrefs.GetString("Username","");

        UISettings.alignHelp = PlayerPrefs.GetInt("AlignHelp", 0) == 1 ? true : false;
        UISettings.fasterRender = PlayerPrefs.GetInt("FasterRender", 0) == 1 ? true : false;

		Analytiks.runs = PlayerPrefs.GetInt("Runs",0);
		// The run counter is incremented and saved on every launch.
		Analytiks.runs++ ;
		PlayerPrefs.SetInt("Runs",Analytiks.runs);

		Analytiks.totalsessions = PlayerPrefs.GetInt("TotalSessions",0);

		// Finds the index of the system language in LanguageManager.langNames, keeping the last
		// match, or 0 when none matches. It is only used when no Language preference is saved.
		int defL = 0;
		string systemLanguage = Application.systemLanguage.ToString();
		for (int i =0; i<LanguageManager.langNames.Length; i++) {
			if (LanguageManager.langNames[i]== systemLanguage) {
				defL = i;
			}
		}

		UISettings.defaultLanguage = PlayerPrefs.GetInt("Language", defL);  
		
		string fillvalues = "Arabic,1\nChinese,1\nEnglish,1\nFrench,1\nGerman,1\nHindi,1\nItalian,1\nJapanese,1\nKorean,1\nPortuguese,1\nRussian,1\nSpanish,1";
		UISettings.langsVersions = PlayerPrefs.GetString("LangVersions",fillvalues);
		// A stored value shorter than 50 characters is replaced by the twelve default entries.
		if (UISettings.langsVersions.Length<50){
			UISettings.langsVersions = fillvalues;
		}
		if (UISettings.langsVersions == null){
			UISettings.langsVersions = fillvalues;
		}

	    // Unlocked builds are marked unlocked and ready, but execution continues past the yield
	    // into the email and version checks.
	    if(appStore == AppStore.Unlocked)
		{
			UIAbout.unlocked = true;
			allchecks = true;
			yield return null;
		}
			
			if(appStore == AppStore.Steam)
			{
	            // With the API up, the unlock follows BIsSubscribedApp for the app id built here;
	            // otherwise the game stays locked. Two frames pass before the query.
	            bool steam = SteamAPI.Init();
	            yield return null;
	            yield return null;

	            if (steam)
	            {
		            Debug.Log("Steam API Initialized");
		            var appIdNumber = 0;
		            var appId = Convert.ToUInt32(appIdNumber);
		            UIAbout.unlocked = SteamApps.BIsSubscribedApp(new AppId_t(appId));

	            } else {
		            Debug.Log("Steam API not Initialized");
		            UIAbout.unlocked = false;
	            }
	            allchecks = true;
				yield return null;
			}
			
			theemail = PlayerPrefs.GetString("Email", "");
		    
		    thecode = PlayerPrefs.GetString("KeyCode", "");


			// Waits one second, scaled by Time.timeScale.
			yield return new WaitForSeconds(1.0f * Time.timeScale);

		    // Key checks run only for emails longer than 6 characters.
		    if (theemail.Length > 6) {
				string genpass = UIAbout.generatePassword(theemail,"Subscription");
				string[] expiration = new string[] { "", "" };
				string[] macAddress;

				// Device identifiers to match against the server reply. On mobile, and where the
				// OS number parsed from two characters of SystemInfo.operatingSystem (from index
				// 9, or 8 on the Windows player) is above 11, this is a one-entry array holding
				// null, so only deviceUniqueIdentifier can match. Elsewhere the MAC addresses come
				// from MacFinder.
				if( mobile ) {
								macAddress = new string[1];
							} else {
								int n = 9;
								if(Application.platform == RuntimePlatform.WindowsPlayer) { n = 8;}
								int osVersion;
								if(int.TryParse(SystemInfo.operatingSystem.Substring(n, 2), out osVersion) && osVersion > 11 ) {
									macAddress = new string[1];
								} else {
									macAddress = MacFinder.GetMacAddress();
								}				
				}

				// The stored code is compared with passwords generated from the email for three
				// kinds in turn: Subscription, PayPerPlay, then the game key (freebie). The first
				// match picks which server to ask.
				if (genpass == thecode) { //->  Suscription Code
					
					WWWForm form;
					form = new WWWForm();
					form.AddField("id","null");
					form.AddField("Key", thecode);
				
					UnityWebRequest www = UnityWebRequest.Post(UIAbout.thesaddress,form);
					yield return www.SendWebRequest();

					if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError) {
						theresult ="Error";
						} else {
						theresult =www.downloadHandler.text;
						// Removes every "<br" and splits on '>'. For example, "a<br>ID>D>VALID"
						// becomes "a>ID>D>VALID", which puts "ID" (the registered device) in
						// theresult and ["D", "VALID"] in expiration.
						if (theresult != null) { if (theresult != "") {theresult = theresult.Replace("<br",""); string[] aux = theresult.Split(">"[0]);theresult = aux[1];expiration[0] = aux[2];expiration[1] = aux[3]; }}
						}
					www.Dispose();
	                //Only if check ould not connect -> try again after 2 seconds. 
	                if (theresult == null) { 
						// The request is rebuilt because the first one was disposed, and the 2
						// second wait comes before it is sent.
						www = UnityWebRequest.Post(UIAbout.thesaddress,form);
						yield return new WaitForSeconds(2.0f * Time.timeScale);
						yield return www.SendWebRequest();
	     
	     				if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError) {
								theresult ="Error";
							} else {
								theresult =www.downloadHandler.text;
								
								if (theresult != null) { 
									if (theresult != "") {
										theresult = theresult.Replace("<br",""); 
										string[] aux = theresult.Split(">"[0]);
										theresult = aux[1]; 
										expiration[0] = aux[2];
										expiration[1] = aux[3]; 
									}
								}
							}
						www.Dispose();
					}
	                
		            //Message to user

		            if (theresult == "") {
						messageString = LanguageManager.GetText("IntroNotRegistered");
		            }

		            if (theresult == "Error") {
		               messageString = LanguageManager.GetText("IntroValidate");
		            }
		
		            // A reply naming this device unlocks the game when the status is VALID and
		            // stores the expiration text; EXPIRED shows the expired message. An empty
		            // reply means not registered, and "Error" means the server could not be
		            // reached.
		            if (Containss(macAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier) {
		              if (expiration[1] == "EXPIRED") {
		                     messageString = LanguageManager.GetText("IntroExpired");
		              }
		            }

		            if (Containss(macAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier) {
		            	if (expiration[1] == "VALID") {
		                   UIAbout.unlocked = true;
		                   UIAbout.expiration = expiration[0];
		            	}
		            }

		            // A reply naming another device, meaning anything except empty, "Error",
		            // "Unassigned" or this device, reports that the key is in use on another
		            // computer.
		            if (theresult != null) { 
						if (theresult != "Error") { 
							if (!Containss(macAddress,theresult.ToUpper())) {
								if (theresult != SystemInfo.deviceUniqueIdentifier) {
									if (theresult != "") {
										if (theresult != "Unassigned") {
											messageString = LanguageManager.GetText("IntroComputer" );
										}
									}
								}
							}
						}
					}	
					
					Debug.Log("Subscription Unlocked: " + UIAbout.unlocked);

				}else{ // PayPerPlay Code ->  Coins
					// Coins are reset first, so a failed check leaves zero coins.
					UIAbout.koins = 0;

					string genpass2 = UIAbout.generatePassword(theemail,"PayPerPlay");
					int koins2 = 0;

					if (genpass2 == thecode) { // If PayPerPlay code
						Debug.Log("1");
						WWWForm form;
						form = new WWWForm();
						form.AddField("id","null");
						form.AddField("Key", thecode);
						
						UnityWebRequest www = UnityWebRequest.Post(UIAbout.thepaddress,form);
						yield return www.SendWebRequest();

						if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError) {
							theresult ="Error";
							} else {
							theresult =www.downloadHandler.text;
							// Same parsing as the subscription reply, but the third field is read
							// as the coin count with int.Parse.
							if (theresult != null) { if (theresult != "") {Debug.Log("2");theresult = theresult.Replace("<br",""); string[] aux = theresult.Split(">"[0]);theresult = aux[1];koins2 = int.Parse(aux[2]); }}
							}
						www.Dispose();

		                //Only if check ould not connect -> try again after 2 seconds. 
		                if (theresult == null) { 
							www = UnityWebRequest.Post(UIAbout.thepaddress,form);
							yield return new WaitForSeconds(2.0f * Time.timeScale);
							yield return www.SendWebRequest();
		     
		     				if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError) {
									theresult ="Error";
								} else {
									theresult =www.downloadHandler.text;
								
									if (theresult != null) { 
										if (theresult != "") {
											theresult = theresult.Replace("<br",""); 
											string[] aux = theresult.Split(">"[0]);
											theresult = aux[1]; 
											koins2 = int.Parse(aux[2]); 
										}
									}
								}
							www.Dispose();
						}

		                //Message to user

			            if (theresult == "") {
							messageString = LanguageManager.GetText("IntroNotRegistered");
			            }

			            if (theresult == "Error") {
			               messageString = LanguageManager.GetText("IntroValidate");
			            }

                        Debug.Log(expiration[1]);
			            if (Containss(macAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier) {
                            Debug.Log("3");
							
                            // For this device the coin count is published. Below 1, the
                            // coins-finished message is shown and the count stays zero.
                            UIAbout.koins = koins2;
			                if (koins2 < 1) {
                 				messageString = LanguageManager.GetText("IntroCoinsFinished"); 
                 				UIAbout.koins = 0;
			                }
			            }

			            if (theresult != null) { 
							if (theresult != "Error") { 
								if (!Containss(macAddress,theresult.ToUpper())) {
									if (theresult != SystemInfo.deviceUniqueIdentifier) {
										if (theresult != "") {
											if (theresult != "Unassigned") {
												messageString = LanguageManager.GetText("IntroComputer" );
											}
										}
									}
								}
							}
						}

					Debug.Log("Koins Unlocked: " + UIAbout.koins);

					//Freebies

					}else{
						// Freebie codes also post the game key, and the reply is used whole,
						// without splitting.
						if (UIAbout.generatePassword(theemail, gameNameKEY) == thecode) { // -> Freebie Code
								WWWForm form;
								form = new WWWForm();
								form.AddField("id","null");
								form.AddField("Game", gameNameKEY);
								form.AddField("Key", thecode);
					
								UnityWebRequest www = UnityWebRequest.Post(UIAbout.themaddress,form);
								yield return www.SendWebRequest();
							
								if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError) {
									theresult ="Error";
								} else {
									theresult =www.downloadHandler.text;
								}
								www.Dispose();

				                //Only if check ould not connect -> try again. 
				                if (theresult == null) { 
									// Retried once, with no wait, if the first reply was null.
									www = UnityWebRequest.Post(UIAbout.themaddress,form);
									yield return www.SendWebRequest();
				     
				     				if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError) {
											theresult ="Error";
										} else {
											theresult =www.downloadHandler.text;
										}
									www.Dispose();
								}

				                //Message to user
					            if (theresult == "") {
									messageString = LanguageManager.GetText("IntroNotRegistered");
									UIAbout.unlocked = false;
					            }

					            // For a freebie code, an unreachable server unlocks the game,
					            // while an empty reply or another device's ID locks it.
					            if (theresult == "Error") {
					
					               UIAbout.unlocked = true;
					
					            }

					            if (Containss(macAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier) {
					
					               UIAbout.unlocked = true;
					
					            }


					            if (theresult != null) { 
									if (theresult != "Error") { 
										if (!Containss(macAddress,theresult.ToUpper())) {
											if (theresult != SystemInfo.deviceUniqueIdentifier) {
												if (theresult != "") {
													if (theresult != "Unassigned") {
														messageString = LanguageManager.GetText("IntroComputer" );
														UIAbout.unlocked = false;
													}
												}
											}
										}
									}
								} 

						}else{ // No valid code
							// No code matched, so the game is locked. The email/key prompt is
							// shown only for builds without in-app purchases.
							UIAbout.unlocked = false;
							if (!UIAbout.unibill) {
								messageString = LanguageManager.GetText("IntroEmailKeyCode");
							}
						}
					}
				}
				genpass = null;
				expiration = null;
				macAddress = null;
		    }else{
		        
		         GUIAbout.unlocked = false;
		    }


		// GET VERSION
	        if(appStore == AppStore.None)
	        {
	            // Only builds with no store fetch the published version and major version; a
	            // failed request keeps the local values.
	            UnityWebRequest www;
	            www = UnityWebRequest.Get("https://www.game-downloads.example/"+gameNameURL + "/downloads/version.txt");
	            yield return www.SendWebRequest();
	                            
	            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError) {
	                publishedversion = www.downloadHandler.text;
	            }
					www.Dispose();

	            www = UnityWebRequest.Get("https://www.game-downloads.example/" + gameNameURL + "/downloads/mayorversion.txt");
	            yield return www.SendWebRequest();
	                            
	            if (www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.ProtocolError) {
	                publmayorversion = www.downloadHandler.text;
	            }
	            www.Dispose();
	        }		
       		

		// Marks all checks done and asks UpdateInterface for its single download-button decision.
		allchecks = true;
		checkDownload = true;

	}

	void Update()
	{
        // Loads the Game scene once the intro sound has ended, the checks and language loading are
        // done, and more than 7 seconds times timeScale have passed.
        if(!GetComponent<AudioSource>().isPlaying && allchecks && LanguageManager.allDone	&& Time.time > 7 * Time.timeScale)
		{
			SceneManager.LoadScene("Game");

		}

		// After 15 seconds times timeScale the scene loads regardless. A still-locked game with a
		// matching freebie code is unlocked first, without the server check.
		if(Time.time > 15 * Time.timeScale)
		{
			if (UIAbout.unlocked == false) {//Unlock if paypal payment came after 15sec witout unlocking
				if (theemail.Length > 6) {
					if (UIAbout.generatePassword(theemail, gameNameKEY) == thecode) {
						UIAbout.unlocked = true;
					}
				}
			}
			SceneManager.LoadScene("Game");
		}

        UpdateInterface();
	}
    
    public void InitInterface()
    {
        // Both controls start hidden until UpdateInterface decides on them.
        textMessage.gameObject.SetActive(false);
        buttonDownload.gameObject.SetActive(false);
    }
    
    public void UpdateInterface()
    {
        
        // Called every frame from Update, so the label follows messageString as the coroutine
        // changes it.
        if(!string.IsNullOrEmpty(messageString))
        {
            textMessage.text = messageString;
            textMessage.gameObject.SetActive(true);
        } else {
            textMessage.gameObject.SetActive(false);
        }

        // For example, with mayorversion "3" and a fetched "4", the button appears with the
        // localized label. A failed fetch leaves publmayorversion at "3" and hides it. Store
        // builds never show it.
        if (checkDownload)
		{
		    if(appStore == AppStore.None)
		    {

                if(publmayorversion != mayorversion) 
               	{
                	
                	buttonDownload.GetComponentInChildren<Text>().text = LanguageManager.GetText("Download New Version");
               		buttonDownload.gameObject.SetActive(true);
		            
                }else{
                   buttonDownload.gameObject.SetActive(false);
                }

		    }else{
                buttonDownload.gameObject.SetActive(false);
            }
            checkDownload = false;
        }
	}
    
   public void OnClickButtonDownload()
   {
       
       // Opens the ZIP for the running platform. The Windows editor uses the Windows link, Linux
       // goes through Shell.shell with xdg-open, and other platforms do nothing.
       if(Application.platform == RuntimePlatform.OSXPlayer)
       {
		   Application.OpenURL("https://www.game-downloads.example/"+gameNameURL + "/downloads/MacOSX/"+ gameNameZIP+".zip");
       }
       
       if(Application.platform == RuntimePlatform.WindowsPlayer)
       {
		   Application.OpenURL("https://www.game-downloads.example/"+gameNameURL + "/downloads/Windows/"+ gameNameZIP+".zip");

       }

	   if(Application.platform == RuntimePlatform.WindowsEditor)
	   {
		  Application.OpenURL("https://www.game-downloads.example/"+gameNameURL + "/downloads/Windows/"+ gameNameZIP+".zip");

	   }
       
       if(Application.platform == RuntimePlatform.LinuxPlayer)
       {
		   Shell.shell("xdg-open", "https://www.game-downloads.example/"+gameNameURL + "/downloads/Linux/"+ gameNameZIP+".zip");
       }
   }

   /// <summary>
   /// Linear scan that returns true if any entry equals the word exactly (case-sensitive); an empty
   /// array gives false. Callers pass the upper-cased reply.
   /// </summary>
   bool Containss(string[] arreglo, string palabra) {
        bool retorno = false;
        for (int i = 0; i < arreglo.Length; i++) {
            if (arreglo[i] == palabra) {
                retorno = true;
            }
        }
        return retorno;
    }
}
