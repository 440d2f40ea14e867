/*
 * Runs the profile screen. It restores the sound toggles from SoundModel, shows the member icon,
 * wires the navigation and settings buttons, and drives a subscription purchase through
 * IAPManager. The purchase goes from the throttled subscription button to OpenSubscriptionPopup,
 * then to the popup's done callback, which opens the purchasing indicator and calls Buy.
 * IAPManager reports results through static callbacks that SetupEvents assigns. Ad banners are
 * removed whenever IAPModel reports a subscription; this is checked at Start, on resume and when
 * the popup closes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UniRx;

public class ProfileViewController : MonoBehaviour
{
    [SerializeField]
    GameObject canvas;
    [SerializeField]
    Button backButton;
    [SerializeField]
    Button userMemberButton;
    [SerializeField]
    Button userSettingsButton;
    [SerializeField]
    Button subscriptionPopupButton;
    [SerializeField]
    Button restoreButton;
    [SerializeField]
    Toggle seToggleButton;
    [SerializeField]
    Toggle bgmToggleButton;
    [SerializeField]
    RawImage memberIconImage;
    [SerializeField]
    SubscriptionPopupPresenter subscriptionPopup;
    [SerializeField]
    PurchasingPopup purchasingIndicator;
    [SerializeField]
    RestoringPopup restoringIndicator;

    IAPModel iapModel = new IAPModel();
    SoundModel soundModel = new SoundModel();
    ContinuePointModel continuePointModel = new ContinuePointModel();

    /// <summary>
    /// Unity passes false when the app resumes, so banners are removed again on resume if IAPModel
    /// reports a subscription.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            this.DeleteAdsWhenSubscribing();
        }
    }
    
    void Awake()
    {

    }

    void Start()
    {
        this.UpdateMemberIcon();

        this.seToggleButton.isOn = this.soundModel.IsSeOn();
        this.bgmToggleButton.isOn = this.soundModel.IsBgmOn();

        this.SetupUIButtons();
        // Purchase and restore results reach this screen only through the callbacks that
        // SetupEvents assigns to IAPManager.
        this.SetupEvents();
        this.DeleteAdsWhenSubscribing();
   }

    void UpdateMemberIcon() 
    {
        Texture2D texture = AppManager.GetUserMemberIconImage();
        // The Unity object check skips a null or destroyed texture, which leaves the image as it
        // was set in the scene.
        if (texture)
        {
            this.memberIconImage.texture = texture;
        }
    }

    void SetupUIButtons()
    {
        this.backButton.OnClickAsObservable().Subscribe(_ => {
            SceneManager.LoadScene("Top");
        });

        this.userSettingsButton.OnClickAsObservable().Subscribe(_ => {
            SoundManager.Instance.PlayClickSound();
            // Settings require a chosen member; with an empty name, only a notice popup opens. The
            // callback refreshes the icon after the settings popup is done.
            if (AppManager.userMemberName == string.Empty)
            {
                Popup.OpenYesPopup(this.canvas, "推しメンを設定してください。", null);
                return;
            }
            
            Popup.OpenUserSettings(this.canvas, () => {
                this.UpdateMemberIcon();
            });
        });

        this.userMemberButton.OnClickAsObservable().Subscribe(_ => {
            SoundManager.Instance.PlayClickSound();
            AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);
            SceneManager.LoadScene("Member");
        });

        // Both buttons are disabled only here at setup. A purchase that succeeds later disables
        // the subscription button in its own callback.
        if (this.iapModel.IsSubscribing()) 
        {
            this.subscriptionPopupButton.interactable = false;
            this.restoreButton.interactable = false;
        }

        // ThrottleFirst lets the first click through and drops further clicks within
        // AppConfig.buttonThrottleTime, so rapid taps open the popup once.
        this.subscriptionPopupButton.OnClickAsObservable()
            .ThrottleFirst(AppConfig.buttonThrottleTime)
            .Subscribe(_ => 
            {
                this.OpenSubscriptionPopup();
            });

        // The restore button is hidden after its interactable state has been set, so it cannot be
        // tapped on this screen.
        this.restoreButton.gameObject.SetActive(false);
    }

    void OpenSubscriptionPopup()
    {
        // This ID must match the one passed to Buy in SetupEvents; otherwise the popup shows the
        // availability and price of a different product than the one bought.
        var productId = "sub_no_ad_and_gift_week";
        var isProductAvailable = this.iapModel.IsValidProduct(productId);
        var price = this.iapModel.GetProductPrice(productId);
        this.subscriptionPopup.Open(isProductAvailable, price);
    }

    void SetupEvents()
    {
        this.subscriptionPopup.onDoneButtonTapped = () => {
            this.purchasingIndicator.Open();
            IAPManager.Instance.Buy("sub_no_ad_and_gift_week");
        };

        // A closed popup is one of the three points where banners are removed if a subscription is
        // active.
        this.subscriptionPopup.onClosed = () => {
            this.DeleteAdsWhenSubscribing();
        };

        // These static callbacks are assigned with =, which replaces any earlier handler, so
        // results go to whichever code assigned them last.
        IAPManager.onPurchaseSucceeded = (Product product) => {
            Debug.Log("========== IAP: ProfileViewController:onPurchaseSucceeded");
            this.iapModel.SetSubscribing(true);
            this.purchasingIndicator.Close();
            this.subscriptionPopupButton.interactable = false;
            this.subscriptionPopup.Close();

            // A successful purchase marks the subscription, grants 10 continue points, and after a
            // one-second UniRx delay shows the login bonus popup.
            int point = 10;
            this.continuePointModel.AddPoint(point);
            Observable.ReturnUnit()
                      .Delay(TimeSpan.FromMilliseconds(1000))
                      .Subscribe(_ => 
                      {
                        Popup.ShowLoginBonusPopup(this.canvas, true);
                      });
        };

        IAPManager.onPurchaseFailed = (Product product, PurchaseFailureReason reason) => {
            Debug.Log("========== IAP: ProfileViewController:onPurchaseFailed");
            this.purchasingIndicator.Close();
            IAPManager.Instance.ShowErrorPopup(reason);
            // The popup's UI is turned back on so the user can try again after the error popup.
            this.subscriptionPopup.EnableUI(true);
        };

        IAPManager.onRestoreSucceeded = () => {
            Debug.Log("========== IAP: ProfileViewController:onRestoreSucceeded");
            this.restoringIndicator.Close();
            // Both restore outcomes close the indicator and turn the button back on; they differ
            // only in the message.
            this.restoreButton.interactable = true;
            Popup.OpenYesPopup(this.canvas, "復元処理が完了しました。", null);
        };

        IAPManager.onRestoreFailed = () => {
            Debug.Log("========== IAP: ProfileViewController:onRestoreFailed");
            this.restoringIndicator.Close();
            this.restoreButton.interactable = true;
            Popup.OpenYesPopup(this.canvas, "復元処理は失敗しました。", null);
        };
    }
    
    private void DeleteAdsWhenSubscribing()
    {
        // When there is no subscription, nothing happens, so this method never adds banners back.
        if (this.iapModel.IsSubscribing())
        {
            AdZucks.DeleteBanners();
        }
    }

    /// <summary>
    /// Public and not wired in this class. It applies the SE setting to SoundManager at once and
    /// stores it in SoundModel.
    /// </summary>
    public void OnSeToggleValueChanged()
    {
        SoundManager.Instance.SetPlaySe(this.seToggleButton.isOn);
        this.soundModel.SetSeOn(this.seToggleButton.isOn);
    }

    public void OnBgmToggleValueChanged()
    {
        SoundManager.Instance.SetPlayBgm(this.bgmToggleButton.isOn);
        this.soundModel.SetBgmOn(this.bgmToggleButton.isOn);

        // Unlike SE, BGM is also started or stopped right away rather than only flagged.
        if (this.bgmToggleButton.isOn)
        {
            SoundManager.Instance.StartBgm();
        }
        else
        {
            SoundManager.Instance.StopBgm();
        }
    }
}
