using System;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests
{
    const string Id = "sub_no_ad_and_gift_week";

    static string J(object o)
    {
        // Compact JSON through System.Text.Json, with property names as written in the anonymous
        // objects.
        return JsonSerializer.Serialize(o);
    }

    // A Google Play receipt with every field the game reads, a week's subscription running now.
    static string GoogleReceipt(object json)
    {
        // Three layers: the purchase is serialized into a "json" field, that object into the
        // Payload string, and that string into the outer receipt.
        return J(new { Store = "GooglePlay", Payload = J(new { json = J(json) }) });
    }

    static object Bought()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        string developerPayload = J(new { is_free_trial = false, has_introductory_price_trial = false });
        // Expiry is 7 × 86,400,000 ms = 604,800,000 ms after the purchase time, one week.
        return new { productId = Id, purchaseTime = now, expiryTimeMillis = now + 7 * 86400000L, developerPayload };
    }

    // Top starts the store; Profile shows its price. The stand-in store declines every payment.
    [Fact]
    public void ProfileBuyIsDeclinedAndPopupComesBack()
    {
        using var game = new TestGame();
        game.Open("Top");
        game.Wait(1);
        game.Run("open Profile");
        game.Wait(0.1);
        game.Run("tap SubscriptionPopupButton");
        Button done = TestGame.Find<Button>("SubscriptionPopup/DoneButton");
        Assert.True(done.interactable);
        Assert.Equal("¥240", game.Text("SubscriptionPopup/PriceText"));
        // Invoked directly rather than tapped, so only the click listeners run.
        done.onClick.Invoke();
        Assert.Equal("処理中", game.Text("PurchasingPopup/Text"));
        // The button stays disabled while the purchase runs, so a second payment cannot start
        // meanwhile.
        Assert.False(done.interactable);
        game.Wait(0.5);
        Assert.Equal(AppConfig.PAYMENT_DECLINED, game.Text("YesPopup(Clone)/Text"));
        Assert.Null(GameObject.Find("PurchasingPopup"));
        Assert.True(done.interactable);
        Assert.True(TestGame.Find<Button>("SubscriptionPopup/CloseButton").interactable);
    }

    [Fact]
    public void DeliveredPurchaseFailingValidationUnlocksNothing()
    {
        using var game = new TestGame();
        game.Open("Top");
        // Right after opening Top the store is not yet initialized; one second later it is.
        Assert.Equal(SubscribingState.NotIAPInitialized, IAPManager.Instance.IsSubscribingWith(Id));
        game.Wait(1);
        Assert.Equal(SubscribingState.NotSubscribing, IAPManager.Instance.IsSubscribingWith(Id));
        game.Run("open Profile");
        game.Wait(0.1);
        // The store still reports Complete, even though the receipt fails validation afterwards.
        Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.DeliverPurchaseForTest(Id, GoogleReceipt(Bought())));
        game.Wait(1.5);
        Assert.Equal("0", game.Stored("subscribing"));
        // An empty value shows that no login bonus coins were granted.
        Assert.Equal("", game.Stored("continue_point"));
        Assert.True(TestGame.Find<Button>("SubscriptionPopupButton").interactable);
        Assert.Null(GameObject.Find("LoginBonusPopup(Clone)"));
        Assert.Contains("!!! INVALID RECEIPT !!!", game.Log.ToString());
        // The product now holds the receipt, which is still refused.
        Assert.Equal(SubscribingState.NotSubscribing, IAPManager.Instance.IsSubscribingWith(Id));
    }
}
