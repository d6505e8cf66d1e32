using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AboutTests
{
    /// <summary>
    /// Waits eight seconds for the splash to pass, presses About and lets three frames run for the
    /// scene switch. The assertion on Sim.Scene stops the test here if navigation did not finish,
    /// so the returned show output belongs to About.
    /// </summary>
    static string OpenAbout(AppStore store = AppStore.None, bool web = true)
    {
        Sim.Start(store, web);
        Sim.Run("seconds 8", "press ButtonAbout", "frames 3");
        Assert.Equal("About", Sim.Scene);
        return Sim.Run("show");
    }

    [Fact]
    public void AboutShowsTheTrialAndTheOffersAndVerifyShowsTheLicenceServersAnswer()
    {
        string screen = OpenAbout();
        Assert.Contains("text TextTitle [UpperLeft]: Perspectrip", screen);
        Assert.Contains("text TextAppVersion [UpperLeft]: Trial Version 2.0.0.0", screen);
        Assert.Contains("input InputEmail = ", screen);
        Assert.Contains("button ButtonLicense: License | US $4.95", screen);
        Assert.Contains("button ButtonTokens: 10 Tokens | US $0.99", screen);
        Assert.Contains("button ButtonSubscription: Subscription | US $4.95", screen);
        // The Verify button is absent while the email field is empty; the next step types an
        // address, waits two frames and expects the button to appear.
        Assert.DoesNotContain("ButtonVerify", screen);

        Assert.Contains("button ButtonVerify: Verify", Sim.Run("type InputEmail someone@mail.example", "frames 2", "show"));
        screen = Sim.Run("press ButtonVerify", "frames 3", "show");
        Assert.Contains("POST www.gamestudio.example /pppelmfhustyeurmnv/SQLCheckDates2.php", WebStandIn.LogHaving("SQLCheckDates2"));
        Assert.Contains("text TextMessages [UpperLeft]: No purchase has been found for this email yet.", screen);
        Assert.False(UIAbout.unlocked);
    }

    [Fact]
    public void UnlockAsksToFillTheFieldsOrSaysTheCredentialsAreInvalid()
    {
        // With web: false, the first key code fails the form check. The second has the shape of
        // five six-digit groups and two digits, so it passes the form check and gets the mismatch
        // message instead.
        OpenAbout(web: false);
        Sim.Run("type InputEmail someone@mail.example", "type InputKeyCode 123-456", "frames 2", "press ButtonUnlock", "frames 2");
        Assert.Contains("text TextMessages [UpperLeft]: Please enter a valid email address and key code.", Sim.Run("show"));
        Sim.Run("type InputKeyCode 123456-123456-123456-123456-123456-12", "press ButtonUnlock", "frames 2");
        Assert.Contains("text TextMessages [UpperLeft]: The email address and key code do not match.", Sim.Run("show"));
        Assert.False(UIAbout.unlocked);
    }

    [Fact]
    public void EachOfferLogsItsEventAndOpensThePayPalPage()
    {
        OpenAbout();
        Assert.Contains("text TextMessages [UpperLeft]: Complete your purchase", Sim.Run("press ButtonLicense", "frames 2", "show"));
        Assert.Contains("event=Purchase License", WebStandIn.LogHaving("Purchase License"));
        Assert.Contains("opened https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=LICENSE_BUTTON_ID", Sim.Run("seconds 2.1", "show"));
        Assert.Contains("hosted_button_id=TOKENS_BUTTON_ID", Sim.Run("press ButtonTokens", "frames 2", "show"));
        Assert.Contains("event=Purchase Tokens", WebStandIn.LogHaving("Purchase Tokens"));
        Assert.Contains("hosted_button_id=SUBSCRIPTION_BUTTON_ID", Sim.Run("press ButtonSubscription", "frames 2", "show"));
        Assert.False(UIAbout.unlocked);
    }

    [Fact]
    public void AnUnlockedGameShowsItsTokensAndTheSupportPanelAndCmdLLocksItAgain()
    {
        Sim.Start();
        Sim.Run("seconds 8");
        // Tokens are set after the splash and before About opens, so the screen takes the unlocked
        // layout: the token count, the thank-you panel and no license offer.
        UIAbout.koins = 5;
        string screen = Sim.Run("press ButtonAbout", "frames 3", "show");
        Assert.Contains("text TextKoinsOrExpiration [UpperLeft]: 5 Tokens", screen);
        Assert.Contains("text TextAboutThankYou [MiddleLeft]: Thank you for your purchase!", screen);
        Assert.DoesNotContain("ButtonLicense", screen);
        screen = Sim.Run("press ButtonEmail", "press ButtonWebsite", "press ButtonSupport", "show");
        Assert.Contains("opened mailto:info@gamestudio.example?subject=Perspectrip-Linux", screen);
        Assert.Contains("opened https://www.gamestudio.example/\n", screen);
        Assert.Contains("opened https://www.gamestudio.example/Support/index.html", screen);

        // Left cmd held while l is pressed is the lock shortcut; afterwards the tokens are zero
        // and the license offer is back on screen.
        Sim.Run("keydown left cmd", "key l", "keyup left cmd", "frames 2");
        Assert.Equal(0, UIAbout.koins);
        Assert.Contains("button ButtonLicense", Sim.Run("show"));
    }

    [Fact]
    public void TheSplashChecksTheSavedEmailAndKeyCodeAndTheGameStaysLocked()
    {
        Sim.Start(web: true);
        // The saved credentials are written after Sim.Start and before any time runs. The
        // two-second wait then shows the splash's verdict, and the further 14 seconds let it move
        // on into the game.
        PlayerPrefs.SetString("Email", "someone@mail.example");
        PlayerPrefs.SetString("KeyCode", "123456-123456-123456-123456-123456-12");
        Assert.Contains("text TextMessage [UpperLeft]: The saved email and key code are not valid.", Sim.Run("seconds 2", "show"));
        Sim.Run("seconds 14");
        Assert.Equal("Game", Sim.Scene);
        Assert.False(UIAbout.unlocked);
        Assert.Equal(0, UIAbout.koins);
    }

    [Fact]
    public void AStoreBuildOffersTheStoresProductsAndARefusedPurchaseLeavesTheGameLocked()
    {
        // A MacAppStore build lists the store's products with their own price format and a Restore
        // button in place of the email form.
        string screen = OpenAbout(AppStore.MacAppStore, web: false);
        Assert.Contains("button ButtonStoreLicense: License | US$4.99", screen);
        Assert.Contains("button ButtonStoreTokens: 10 Tokens | US$0.99", screen);
        Assert.Contains("button ButtonStoreRestore: Restore", screen);
        Assert.DoesNotContain("InputEmail", screen);

        // UnityPurchasing.paid is not set here, unlike in the next test, so the purchase ends
        // refused. The wait message gets an OK option, and pressing it returns to the offers.
        screen = Sim.Run("press ButtonStoreLicense", "seconds 1.1", "show");
        Assert.Contains("text TextMessages [UpperLeft]: Purchasing the license, please wait...", screen);
        Assert.Contains("button ButtonMessageOption: OK", screen);
        Assert.False(UIAbout.unlocked);
        Assert.Contains("button ButtonStoreLicense", Sim.Run("press ButtonMessageOption", "frames 3", "show"));

        screen = Sim.Run("press ButtonStoreRestore", "seconds 1.1", "show");
        Assert.Contains("text TextMessages [UpperLeft]: Purchases you already own are restored the next time the game starts.", screen);
        Assert.Contains("button ButtonMessageOption: OK", screen);
    }

    [Fact]
    public void AStorePaidByTheTestUnlocksWithLicenseOrSubscriptionAndAddsTenTokens()
    {
        // OpenAbout starts a new session for each row. paid is set once the screen is open, so the
        // store purchase succeeds: license and subscription unlock without tokens, while tokens
        // add ten and leave the game locked.
        foreach (var (button, unlocked, koins) in new[] { ("ButtonStoreLicense", true, 0), ("ButtonStoreSubscription", true, 0), ("ButtonStoreTokens", false, 10) })
        {
            OpenAbout(AppStore.iOSAppStore, web: false);
            UnityPurchasing.paid = true;
            Sim.Run("press " + button, "seconds 1.1");
            Assert.Equal((unlocked, koins), (UIAbout.unlocked, UIAbout.koins));
            Assert.Contains("text TextAboutThankYou", Sim.Run("show"));
        }
    }

    [Fact]
    public void TheSteamBuildStaysLockedWithSteamNotRunning()
    {
        // With Steam not running, the Steam build still reaches the game after the splash and
        // records Steam as its store, but it stays locked.
        Sim.Start(AppStore.Steam);
        Sim.Run("seconds 8");
        Assert.Equal("Game", Sim.Scene);
        Assert.False(UIAbout.unlocked);
        Assert.Equal(AppStore.Steam, UIAbout.appStore);
    }
}
