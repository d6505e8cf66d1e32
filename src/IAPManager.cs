/*
 * Sets up in-app purchases for three products through Unity IAP when the object starts, and hands
 * the results to the About page's static fields. A successful initialization stores each product's
 * localized price in static strings and marks UIAbout.iapReady. A failed one clears that flag.
 * Purchases set UIAbout.unlocked, add to UIAbout.koins or set UIAbout.showOK, and
 * DontDestroyOnLoad keeps the object across scene loads.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    public IStoreController controller;
    public IExtensionProvider extensions;

    public static string licensePrice = "";
    public static string tokensPrice = "";
    public static string subscriptionPrice = "";

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct("License", ProductType.NonConsumable);
        builder.AddProduct("Tokens", ProductType.Consumable);
        builder.AddProduct("Subscription", ProductType.Subscription);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        // The price strings stay empty until initialization succeeds.
        licensePrice = controller.products.WithID("License").metadata.localizedPriceString;
        tokensPrice = controller.products.WithID("Tokens").metadata.localizedPriceString;
        subscriptionPrice = controller.products.WithID("Subscription").metadata.localizedPriceString;
        UIAbout.iapReady = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP not initialized: " + error);
        UIAbout.iapReady = false;
    }

    // Licencia y suscripcion desbloquean; el paquete de fichas suma 10
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // An id that matches no branch changes nothing but the message, and the purchase is still
        // reported as complete.
        string id = e.purchasedProduct.definition.id;
        if (id == "License" || id == "Subscription")
        {
            UIAbout.unlocked = true;
        }
        if (id == "Tokens")
        {
            // Each completed Tokens purchase adds 10, so two purchases add 20.
            UIAbout.koins += 10;
        }
        UIAbout.messageString = "";
        return PurchaseProcessingResult.Complete;
    }

    // Compra rechazada: el jugador puede volver con OK
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + reason);
        UIAbout.showOK = true;
    }

    // La tienda devuelve las compras hechas en el siguiente inicio
    public void PreDirectRestore()
    {
        UIAbout.messageString = LanguageManager.GetText("AboutRestoreOnRestart");
    }
}
