/*
 * Gathers app-wide helpers for a Unity app: shared timing values and purchase messages, forced
 * quitting, a subscription store wrapper built on Unity IAP, reachability checks, prefab popups,
 * quiz image downloads, a scene-lookup singleton base, sound control, a subscription popup and a
 * typewriter text effect. IAPManager keeps the store controller in static fields once
 * OnInitialized runs, checks receipts locally, decides subscription status through
 * SubscriptionManager and reports results through static callbacks. Buying, restoring and status
 * checks return early until Initialize has led to OnInitialized. QuizImages fetches all requested
 * images at once with UniRx and keeps them in a static dictionary for lookup by key.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Shared constants; the string fields are the user-facing messages that IAPManager.ShowErrorPopup
/// picks by failure reason.
/// </summary>
public static class AppConfig {
    public static readonly float fadeTime = 0.8f;
    /// <summary>
    /// Window passed to ThrottleFirst, so a second tap within one second of an accepted tap is
    /// dropped.
    /// </summary>
    public static readonly TimeSpan buttonThrottleTime = TimeSpan.FromSeconds(1f);
    public static readonly TimeSpan minLoadingTime = TimeSpan.FromSeconds(2f);
    public static readonly string PURCHASING_UNAVAILABLE = "購入できませんでした。\nデバイスの機能制限で「App内課金」がオフになっている可能性があります。";
    public static readonly string PRODUCT_UNAVAILABLE = "購入できませんでした。\nこの商品は存在しません。";
    public static readonly string USER_CANCELLED = "購入はキャンセルされました。";
    public static readonly string PAYMENT_DECLINED = "購入できませんでした。\n支払いが拒否されました。";
    public static readonly string NO_NETWORK = "インターネットに接続していません。";
}
/// <summary>
/// Wraps app exit for two cases: quitting from the background while an IAP subscription is active
/// and the model reports the IAP instance as expired, and quitting on the Escape key.
/// </summary>
public class ForceAppQuit
{
    AppQuitModel appQuitModel = new AppQuitModel();

    public ForceAppQuit() {}

    /// <summary>
    /// Returns true only when all three conditions hold, and then the quit happens on a 100 ms
    /// UniRx timer rather than at once, so the caller gets its result before the app closes. In
    /// every other case nothing is scheduled and false is returned.
    /// </summary>
    public bool Run(bool isAppBackground, bool isIAPSubscribing)
    {
        if (isAppBackground && isIAPSubscribing && appQuitModel.IsIAPInstanceExipred()) {
            Observable.Timer(TimeSpan.FromMilliseconds(100)).Subscribe (_ => {
                Quit();
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Records the IAP init date in the model; Run later compares against this through
    /// IsIAPInstanceExipred.
    /// </summary>
    public void UpdateDate() {
        appQuitModel.SetIAPInitDate();
    }

    /// <summary>
    /// GetKeyDown is true only on the frame the key goes down, so this must be polled every frame,
    /// for example from Update; on Android the back button reports as Escape.
    /// </summary>
    public void QuitWhenPressingBackButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Quit();
        }
    }
    void Quit()
    {
        // Background running is switched off before Application.Quit so the app does not keep
        // working in the background while quitting.
        Application.runInBackground = false;
        Application.Quit();
    }
}
/// <summary>
/// Store listener that owns purchasing for the single subscription product. Unity IAP calls
/// OnInitialized, OnInitializeFailed, ProcessPurchase and OnPurchaseFailed; results reach the rest
/// of the app only through the static Action fields, so those must be assigned before the matching
/// event or it is silently dropped.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so the initialized state outlives any one IAPManager object; null means not
    /// initialized, and Reset puts it back to that.
    /// </summary>
    static IStoreController storeController = null;
    static IExtensionProvider storeExtensionProvider;
    /// <summary>
    /// Apple introductory-price JSON keyed by store-specific product id, filled in OnInitialized
    /// and read by IsSubscribing; stays null without the Apple extension.
    /// </summary>
    Dictionary<string, string> introductoryInfo;
    static IAPManager instance;
    public static Action<Dictionary<string, Product>> onInitialized;
    public static Action<Product> onPurchaseSucceeded;
    public static Action<Product, PurchaseFailureReason> onPurchaseFailed;
    public static Action onRestoreSucceeded;
    public static Action onRestoreFailed;
    /// <summary>
    /// Gate so onPurchaseSucceeded fires at most once per Buy, restore or initialization: each of
    /// those sets it true and ProcessPurchase clears it after the first unlock.
    /// </summary>
    bool isUnlockable = true;

    /// <summary>
    /// Lazily finds the first IAPManager in the loaded scenes and caches it; returns null if none
    /// exists.
    /// </summary>
    public static IAPManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<IAPManager>();
            }
            return instance;
        }
    }

    public void Initialize()
    {
        if (!IsInitialized()) {
            Debug.Log("IAP IAP IAP IAP IAP IAP IAP IAP IAP IAP IAP IAP IAP ");
            InitializePurchasing();
        }
    }

    public bool IsInitialized()
    {
        return storeController != null;
    }

    /// <summary>
    /// Clearing the controller makes IsInitialized false, so the next Initialize call builds a new
    /// store configuration.
    /// </summary>
    public void Reset()
    {
        storeController = null;
    }
    /// <summary>
    /// Returns without any callback when the store is not ready or there is no network; otherwise
    /// the outcome arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void Buy(string productId)
    {
        Debug.Log(String.Format("========== IAP: Buy - (productId = {0})", productId));
        if (!IsInitialized()) {
            return;
        }
        if (InternetAccess.NotActive()) {
            return;
        }
        isUnlockable = true;
        storeController.InitiatePurchase(productId);
    }
    void InitializePurchasing()
    {
        if (IsInitialized()) {
            return;
        }
        Debug.Log("========== IAP: InitializePurchasing");
        // Only one product, the weekly subscription, is registered, so products.all holds just
        // that entry after initialization.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        builder.AddProduct("sub_no_ad_and_gift_week", ProductType.Subscription);
        isUnlockable = true;
        UnityPurchasing.Initialize(this, builder);
    }

    //--------------------------------------------------------------
    // Callback
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensionProvider)
    {
        Debug.Log("========== IAP: OnInitialized");
        // Stored before the Apple check, so IsInitialized becomes true even on stores without the
        // Apple extension, but onInitialized is invoked only when that extension is present.
        storeController = controller;
        storeExtensionProvider = extensionProvider;
        var appleExtensions = storeExtensionProvider.GetExtension<IAppleExtensions>();
        if (appleExtensions == null) {
            Debug.Log("!!! NO APPLE STORE EXTENSION !!!");
            return;
        }
        appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
        // Needed so SubscriptionManager can report introductory-price details for App Store
        // subscriptions.
        introductoryInfo = appleExtensions.GetIntroductoryPriceDictionary();
        if (onInitialized != null) {
            Dictionary<string, Product> productsInfo = GetInfoOfProducts();
            onInitialized(productsInfo);
        }
    }
    /// <summary>
    /// Maps each product id to its Product; Dictionary.Add would throw if two products shared an
    /// id.
    /// </summary>
    Dictionary<string, Product> GetInfoOfProducts()
    {
        Dictionary<string, Product> d = new Dictionary<string, Product>();
        foreach (Product item in storeController.products.all) {
            d.Add(item.definition.id, item);
        }
        return d;
    }

    /// <summary>
    /// Passes when any registered product has a receipt that both validates locally and shows an
    /// active subscription whose id equals productId; NotIAPInitialized is kept apart so callers
    /// can tell a store that is not ready from a user who is not subscribed.
    /// </summary>
    public SubscribingState IsSubscribingWith(string productId)
    {
        if (!IsInitialized()) {
            return SubscribingState.NotIAPInitialized;
        }
        foreach (Product item in storeController.products.all) {
            Debug.Log("========== IAP IsSubscribingWith: " + item.definition.id);
            Debug.Log("========== IAP IsSubscribingWith: " + item.metadata.localizedTitle);
            Debug.Log("========== IAP IsSubscribingWith: " + item.metadata.localizedDescription);
            Debug.Log("========== IAP IsSubscribingWith: " + item.metadata.localizedPriceString);
            if (IsReceiptValid(item) && IsSubscribing(item, productId)) {
                Debug.Log("========== IAP IsSubscribing Succeeded: " + productId);
                return SubscribingState.Subscribing;
            }
        }
        return SubscribingState.NotSubscribing;
    }

    /// <summary>
    /// A missing receipt counts as invalid without running the validator; a receipt the validator
    /// rejects is also false, reported through IAPSecurityException.
    /// </summary>
    private bool IsReceiptValid(Product product)
    {
        if (product.receipt == null) {
            return false;
        }
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try {
            validator.Validate(product.receipt);
            return true;
        } catch (IAPSecurityException) {
            Debug.Log("!!! INVALID RECEIPT !!!");
            return false;
        }
    }

    private void DebugLogSubscriptionInfo(SubscriptionInfo info)
    {
        Debug.Log("product id is: " + info.getProductId());
        Debug.Log("purchase date is: " + info.getPurchaseDate());
        Debug.Log("subscription next billing date is: " + info.getExpireDate());
        Debug.Log("is subscribed? " + info.isSubscribed().ToString());
        Debug.Log("is expired? " + info.isExpired().ToString());
        Debug.Log("is cancelled? " + info.isCancelled());
        Debug.Log("product is in free trial peroid? " + info.isFreeTrial());
        Debug.Log("product is auto renewing? " + info.isAutoRenewing());
        Debug.Log("subscription remaining valid time until next billing date is: " + info.getRemainingTime());
        Debug.Log("is this product in introductory price period? " + info.isIntroductoryPricePeriod());
        Debug.Log("the product introductory localized price is: " + info.getIntroductoryPrice());
        Debug.Log("the product introductory price period is: " + info.getIntroductoryPricePeriod());
        Debug.Log("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles());
    }

    /// <summary>
    /// Reads the Unity IAP receipt wrapper, a JSON object with Store and Payload strings, and
    /// decides whether SubscriptionManager can parse it. Google Play receipts need nested JSON down
    /// to a developerPayload that itself holds is_free_trial and has_introductory_price_trial; the
    /// Apple, Amazon and Mac stores are accepted on the wrapper alone.
    /// </summary>
    private bool checkIfProductIsAvailableForSubscriptionManager(String receipt)
    {
        var receipt_wrapper = (Dictionary<string, object>) MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload")) {
            Debug.Log("The product receipt does not contain enough information"); 
            return false;
        }
        var store = (string)receipt_wrapper["Store"];
        var payload = (string)receipt_wrapper["Payload"];

        // A null payload, or a store name not listed below, gives false.
        if (payload != null) {
            switch (store) {
            case "GooglePlay":
                {
                    var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                    if (!payload_wrapper.ContainsKey("json")) {
                        Debug.Log("The product receipt does not contain enough information, the 'json' field is missing"); 
                        return false;
                    }
                    // The Google payload's json field is itself a JSON string, so it is decoded a
                    // second time to reach developerPayload.
                    var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                    if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload")) {
                        Debug.Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                        return false;
                    }
                    var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                    var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                    if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial")) {
                        Debug.Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                        return false;
                    }
                    return true;
                }
            // These three store names share one branch; no payload fields are inspected for them.
            case "AppleAppStore":
            case "AmazonApps":
            case "MacAppStore":
                {
                    return true;
                }
            default:
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Asks the App Store to replay past transactions; each restored one arrives through
    /// ProcessPurchase, while this callback reports only whether the restore request itself
    /// succeeded.
    /// </summary>
    public void AppleStoreRestore()
    {
        if (!IsInitialized()) {
            return;
        }
        var appleExtensions = storeExtensionProvider.GetExtension<IAppleExtensions>();
        if (appleExtensions == null) {
            Debug.Log("!!! NO APPLE STORE EXTENSION !!!");
            return;
        }
        // Re-armed so a restored subscription can unlock once through ProcessPurchase.
        isUnlockable = true;
        appleExtensions.RestoreTransactions((result) => {
            if (result) {
                Debug.Log("========== IAP: RestoreTransactions - Restore Success.");
                if (onRestoreSucceeded != null) {
                    onRestoreSucceeded();
                }
            }
            else {
                Debug.Log("========== IAP: RestoreTransactions- Restore Failed.");
                if (onRestoreFailed != null) {
                    onRestoreFailed();
                }
            }
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("========== IAP: OnInitializeFailed");
    }

    void OnDeferred(Product item)
    {
        Debug.Log(String.Format("========== IAP: OnDeferred - (item.definition.id = {0})", item.definition.id));
    }

    /// <summary>
    /// Called by Unity IAP for new and restored purchases. Unlocking needs a validated receipt, the
    /// isUnlockable gate still open and an active weekly subscription according to IsSubscribing.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArgs)
    {
        Debug.Log("========== IAP: ProcessPurchase");
        var product = eventArgs.purchasedProduct;
        var isReceiptValid = true;
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(product.receipt);
            Debug.Log("*** VALID RECEIPT ***");
        } catch (IAPSecurityException)
        {
            Debug.Log("!!! INVALID RECEIPT !!!");
            isReceiptValid = false;
        }
        if (isReceiptValid && isUnlockable && IsSubscribing(product, "sub_no_ad_and_gift_week")) {
            if (onPurchaseSucceeded != null) {
                Debug.Log("*** UNLOCKED ***");
                onPurchaseSucceeded(product);
                // Cleared only when a success handler actually ran, so with no handler assigned a
                // later purchase event can still unlock.
                isUnlockable = false;
            }
        }
        // Complete is returned on every path, including invalid receipts, so the store marks the
        // transaction finished and does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason p)
    {
        Debug.Log("========== IAP: OnPurchaseFailed");
        if (onPurchaseFailed != null) {
            onPurchaseFailed(product, p);
        }
    }

    /// <summary>
    /// Checks run from cheapest to most costly: receipt presence, product type, then receipt
    /// format, before SubscriptionManager parses anything. The id match means a valid receipt for
    /// another product still gives false.
    /// </summary>
    bool IsSubscribing(Product product, string productId)
    {
        if (product.receipt == null) {
            Debug.Log("the product should have a valid receipt");
            return false;
        }
        if (product.definition.type != ProductType.Subscription) {
            Debug.Log("the product is not a subscription product");
            return false;
        }
        if (!checkIfProductIsAvailableForSubscriptionManager(product.receipt)) {
            Debug.Log("This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class."); 
            return false;
        }
        // Without Apple intro data, or without an entry for this product's store id,
        // SubscriptionManager gets null.
        string intro_json = (introductoryInfo == null || !introductoryInfo.ContainsKey(product.definition.storeSpecificId)) ? null : introductoryInfo[product.definition.storeSpecificId];
        SubscriptionManager p = new SubscriptionManager(product, intro_json);
        SubscriptionInfo info = p.getSubscriptionInfo();
        DebugLogSubscriptionInfo(info);
        if (!info.getProductId().Equals(productId)) {
            return false;
        }
        // Each check must be exactly True or False; a Result.Unsupported from any of them falls
        // through to false.
        if (info.isSubscribed() == Result.True && info.isExpired() == Result.False && info.isCancelled() == Result.False) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens a one-button popup under this object: the four listed reasons use their AppConfig
    /// message, and any other reason shows a generic failure line followed by the enum name, such
    /// as DuplicateTransaction.
    /// </summary>
    public void ShowErrorPopup(PurchaseFailureReason reason)
    {
        if (reason == PurchaseFailureReason.PurchasingUnavailable) {
            Popup.OpenYesPopup(gameObject, AppConfig.PURCHASING_UNAVAILABLE);
        } else if (reason == PurchaseFailureReason.ProductUnavailable) {
            Popup.OpenYesPopup(gameObject, AppConfig.PRODUCT_UNAVAILABLE);
        } else if (reason == PurchaseFailureReason.UserCancelled) {
            Popup.OpenYesPopup(gameObject, AppConfig.USER_CANCELLED);
        } else if (reason == PurchaseFailureReason.PaymentDeclined) {
            Popup.OpenYesPopup(gameObject, AppConfig.PAYMENT_DECLINED);
        } else {
            Popup.OpenYesPopup(gameObject, "購入できませんでした。\n" + reason.ToString());
        }
    }
}
/// <summary>
/// Any reachability other than NotReachable, whether carrier data or local network, counts as
/// active; this reflects the network state only, not whether a server can be reached.
/// </summary>
public static class InternetAccess
{
    public static bool Active()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
    public static bool NotActive()
    {
        return Application.internetReachability == NetworkReachability.NotReachable;
    }
}
/// <summary>
/// Factory for popup prefabs loaded from Resources by name; each method creates a new instance and
/// returns it, so the caller owns it and must destroy it when done.
/// </summary>
public class Popup
{
    public static string DataFetchError = "データの取得に失敗しました。\n通信状態を確認してお試しください。";
    public static string NoUserMemberMessage = "推しメンを設定してください。";
    public static string NotRequiredLevelMessage = "必要レベルに達していません。";
    public static string AppReviewMessage = "アプリのレビューをすると遊べるようになります。\nレビューしますか？";
    public static string ExistNewAppMessage = "アプリのアップデートがあります。\nストアから最新版をダウンロードしてください。";
    public static string QuizDebugModeMessage = "クイズデバッグモードでビルドされています。\nこのままリリースしないでください。";

    public Popup() {}

    /// <summary>
    /// The title is set and onPopupFinished is assigned before StartPopup, so both are in place
    /// when the popup starts; with no callback given, the component's field is left as it was.
    /// </summary>
    public static GameObject OpenYesPopup(GameObject parent, string title, System.Action onFinished = null)
    {
        var yesPopupResource = (GameObject)Resources.Load("YesPopup");
        var popup = UnityEngine.Object.Instantiate(yesPopupResource);
        // worldPositionStays false keeps the prefab's local layout relative to the new parent
        // instead of keeping its world position.
        popup.transform.SetParent(parent.transform, false);
        popup.GetComponent<YesPopup>().SetTitle(title);
        if (onFinished != null) {
            popup.GetComponent<YesPopup>().onPopupFinished = onFinished;
        }
        popup.GetComponent<YesPopup>().StartPopup();
        return popup;
    }

    public static GameObject OpenUserSettings(GameObject parent, System.Action onFinished)
    {
        var popupResource = (GameObject)Resources.Load("UserSettingsPopup");
        var popup = UnityEngine.Object.Instantiate(popupResource);
        popup.transform.SetParent(parent.transform, false);
        popup.GetComponent<UserSettingsPopup>().onPopupFinished = onFinished;
        popup.GetComponent<UserSettingsPopup>().StartPopup();
        return popup;
    }

    public static GameObject ShowLoginBonusPopup(GameObject parent, bool isSubscribing)
    {
        var popupResource = (GameObject)Resources.Load("LoginBonusPopup");
        var popup = UnityEngine.Object.Instantiate(popupResource);
        popup.transform.SetParent(parent.transform, false);
        popup.GetComponent<LoginBonusPopupPresenter>().SetBaseImage(isSubscribing);
        return popup;
    }

    /// <summary>
    /// Returns the spinner with no callback; it stays until the caller destroys it.
    /// </summary>
    public static GameObject CreateLoadingIndicator(GameObject parent)
    {
        var loadingResource = (GameObject)Resources.Load("LoadingPopup");
        var popup = UnityEngine.Object.Instantiate(loadingResource);
        popup.transform.SetParent(parent.transform, false);
        return popup;
    }
} 
/// <summary>
/// Downloads quiz images and serves them by key; textures is static, so every instance shares one
/// set and each Load replaces the last.
/// </summary>
public class QuizImages
{
    static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
    public Action onLoaded;
    public Action onFailed;
    /// <summary>
    /// Seconds allowed for each download; it applies to every request separately, not to the batch.
    /// </summary>
    readonly int timeOut = 20;

    public QuizImages() {}

    /// <summary>
    /// Cleared first, so after a failed batch no textures remain from earlier loads. An empty key
    /// list reports success at once without any request.
    /// </summary>
    public void Load(List<string> imageKeys)
    {
        textures.Clear();
        if (imageKeys.Count == 0) {
            Debug.Log("=== NO IMAGES IN GAME ===");
            if (onLoaded != null) {
                onLoaded();
            }
            return;
        }
        List<IObservable<Texture2D>> observables = new List<IObservable<Texture2D>>();
        for (int i = 0; i < imageKeys.Count; i++) {
            observables.Add(GetTextureWWW(imageKeys[i]));
        }
        // WhenAll yields results in input order, so xs[i] belongs to imageKeys[i]; a repeated key
        // keeps the later texture. If any single download fails or times out, the whole batch goes
        // to onFailed and nothing is stored.
        Observable.WhenAll (observables).Subscribe(xs => {
            Debug.Log("=== COMPLETE IMAGES SUCEEDED ===");
            for (int i = 0; i < imageKeys.Count; i++) {
                var key = imageKeys[i];
                if (!textures.ContainsKey(key)) {
                    textures.Add(key, xs[i]);
                } else {
                    textures[key] = xs[i];
                }
            }
            Debug.Log("=== COMPLETE IMAGES SUCEEDED ===");
            if (onLoaded != null) {
                onLoaded();
            }
        },
        error => {
            Debug.Log("!!! COMPLETE IMAGES FAILED !!!");
            if (onFailed != null) {
                onFailed();
            }
        });
    }
    public IObservable<Texture2D> GetTextureWWW(string imageKey)
    {
        // For example, key "q12" fetches photoBaseUrl followed by "q12.jpg". textureNonReadable
        // yields a texture whose pixels cannot be read back on the CPU.
        var imageURL = AppSettings.photoBaseUrl + imageKey + ".jpg";
        Debug.Log("imageURL = " + imageURL);
        return ObservableWWW.GetWWW(imageURL).Select(
            www => www.textureNonReadable).Timeout(TimeSpan.FromSeconds(timeOut));
    }
    /// <summary>
    /// Throws KeyNotFoundException for a key that was not in the last successful Load.
    /// </summary>
    public Texture2D GetTexture(string imageKey)
    {
        return textures[imageKey];
    }
}
/// <summary>
/// Base for scene singletons: Instance finds the first active object of type T once and caches it.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

    private static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = (T)FindObjectOfType (typeof(T));
                // When no object exists an error is logged and null is returned, and the search
                // runs again on the next access.
                if (instance == null) {
                    Debug.LogError (typeof(T) + "is nothing");
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// Static in a generic class, so each T gets its own flag.
    /// </summary>
    public static bool isInstanceInitialized = false;
}
/// <summary>
/// Persistent audio singleton: one AudioSource plays both the background music and the click
/// effect, and the static flags keep playback settings across scene loads.
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager> {

    public AudioClip click;
    /// <summary>
    /// Tracks whether music was started, so StartBgm does not restart a track already playing.
    /// </summary>
    public static bool isPlaying = false;
    static bool mIsPlayBgm = true;
    static bool mIsPlaySe = true;

    public void Awake ()
    {
        // A copy that is not the cached instance, such as one in a scene loaded later, removes
        // itself, so a single SoundManager survives scene changes.
        if (this != SoundManager.Instance) {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public void StartBgm()
    {
        // Turning music off with SetPlayBgm does not stop a running track; it only blocks later
        // StartBgm calls.
        if (!mIsPlayBgm) {
            return;
        }
        if (!SoundManager.isPlaying) {
            GetComponent<AudioSource>().Play(0);
            SoundManager.isPlaying = true;
        }
    }

    public void StopBgm()
    {
        if (SoundManager.isPlaying) {
            GetComponent<AudioSource>().Stop();
            SoundManager.isPlaying = false;
        }
    }

    public void PlayClickSound()
    {
        if (!mIsPlaySe) {
            return;
        }
        // PlayOneShot plays over the current clip, so clicks do not interrupt the music.
        GetComponent<AudioSource>().PlayOneShot(this.click);
    }

    public void SetPlayBgm(bool isPlayBgm)
    {
        mIsPlayBgm = isPlayBgm;
    }

    public void SetPlaySe(bool isPlaySe)
    {
        mIsPlaySe = isPlaySe;
    }

    public bool IsPlaySe()
    {
        return mIsPlaySe;
    }
}
/// <summary>
/// Subscription purchase popup: Open shows it with a price and animates it in, the done button
/// hands control to onDoneButtonTapped, and CloseAnimFinished fires onClosed and hides the object.
/// </summary>
public class SubscriptionPopupPresenter : MonoBehaviour
{
    [SerializeField] Button doneButton;
    [SerializeField] Button closeButton;
    [SerializeField] Button privacyPolicyButton;
    [SerializeField] Text priceText;
    [SerializeField] RawImage baseImage;
    public Action onDoneButtonTapped;
    public Action onClosed;

    /// <summary>
    /// Hidden on start until Open shows it.
    /// </summary>
    void Start()
    {
        gameObject.SetActive(false);
        baseImage.texture = Resources.Load<Texture2D>("main_base_android");
        SetupUIButtons();
    }
    void SetupUIButtons()
    {
        EnableUI(true);

        // ThrottleFirst ignores taps within one second of the last, and the UI is disabled before
        // the callback so the purchase cannot be started twice. The caller must call EnableUI(true)
        // to re-enable it.
        doneButton.OnClickAsObservable().ThrottleFirst(AppConfig.buttonThrottleTime).Subscribe (_ => {
            EnableUI(false);
            if (onDoneButtonTapped != null) {
                onDoneButtonTapped();
            }
        });

        closeButton.OnClickAsObservable().Subscribe (_ => {
            Close();
        });

        privacyPolicyButton.OnClickAsObservable().Subscribe (_ => {
            Application.OpenURL("https://app.example/privacyandlegal.html");
        });
    }
    public void Open(bool isIAPPrepared, string productPrice)
    {
        gameObject.SetActive(true);
        // With IAP not ready the popup still opens, but the done button cannot be pressed.
        doneButton.interactable = isIAPPrepared;
        priceText.text = productPrice;
        GUIAnimSystem.Instance.MoveIn(transform, true);
    }
    public void Close()
    {
        GUIAnimSystem.Instance.MoveOut(transform, true);
    }
    /// <summary>
    /// onClosed runs before the object is deactivated, so handlers still see it active.
    /// </summary>
    void CloseAnimFinished()
    {
        if (onClosed != null) {
            onClosed();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Besides switching the child UI, the price text is dimmed to 0.2 alpha while disabled and
    /// restored to full alpha when enabled.
    /// </summary>
    public void EnableUI(bool enable)
    {
        AppUtils.EnableUIWithChildren(gameObject, enable);
        if (enable) {
            var textColor = priceText.color;
            textColor.a = 1.0f;
            priceText.color = textColor;
        } else {
            var textColor = priceText.color;
            textColor.a = 0.2f;
            priceText.color = textColor;
        }
    }
}
/// <summary>
/// Typewriter effect: shows a string one character at a time on the Text component of the same
/// object.
/// </summary>
public class TextAnim : MonoBehaviour {
    public delegate void funcDelegate();
    public funcDelegate onAnimFinished;

    /// <summary>
    /// Emptying the remaining text ends the loop at its next check, and onAnimFinished still fires.
    /// </summary>
    public void ClearAnim()
    {
        mRemainingText = string.Empty;
    }

    /// <summary>
    /// The target text is cleared first, then filled step by step; for example "abc" at 0.05 s
    /// intervals shows one more character every 0.05 s, about 0.15 s in total.
    /// </summary>
    public void StartAnim(string text)
    {
        mRemainingText = text;
        base.gameObject.GetComponent<Text>().text = string.Empty;
        StartCoroutine(AnimCoroutine());
    }

    private IEnumerator AnimCoroutine()
    {
        while (0 < mRemainingText.Length){
            // Moves one UTF-16 character from the remaining text to the display each step.
            this.gameObject.GetComponent<Text>().text += mRemainingText.Substring(0, 1);
            mRemainingText = mRemainingText.Remove(0, 1);
            yield return new WaitForSeconds(textAnimInterval);
        }
        if (onAnimFinished != null) {
            onAnimFinished();
        }
        yield break;
    }

    private string mRemainingText;   //残りの表示文字列
    public float textAnimInterval = 0.05f;   //アニメーションの間隔
}
