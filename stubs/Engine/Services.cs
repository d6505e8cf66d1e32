// Stand-ins for outside services that can't be had here, answering unpaid:
// Steamworks (Steam is not running), PayPalLibrary (every call answers false), and the
// namespaces TMPro and ArabicSupport (nothing in them is called).
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public static class SteamAPI
    {
        /// <summary>Steam is not running on this machine.</summary>
        public static bool Init() => false;
    }

    public static class SteamApps
    {
        public static bool BIsSubscribedApp(AppId_t appId) => false;
    }
}

namespace PayPalLibrary
{
    /// <summary>PayPal's API caller; the stand-in takes no payment, so every call answers false.</summary>
    public class PayPalAPICaller
    {
        public string ReturnMessage { get; set; } = "";
        public string Address { get; set; } = "";
        public bool Sandbox { get; set; }
        public void SetCredentials(string user, string password, string signature) { }
        public bool ExpressCheckout(string returnURL, string cancelURL, string description, string amount, string currency, bool noShipping) => false;
        public bool GetShippingDetails() => false;
        public bool ConfirmPayment(string amount, string currency) => false;
    }
}

namespace TMPro { public class TMP_Text : UnityEngine.Behaviour { } }

namespace ArabicSupport { public static class ArabicFixer { } }
