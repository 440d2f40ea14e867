using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// The stored subscription flag, the day it was last checked, and the store's products, which
/// every IAPModel shares once the store has started.
/// </summary>
public class IAPModel
{
    static Dictionary<string, Product> products;

    IAPRepository repository = new IAPRepository();
    DateRepository dateRepository = new DateRepository();

    public bool IsSubscribing()
    {
        return repository.Get() == "1";
    }

    /// <summary>
    /// Also records today as the day the subscription was checked.
    /// </summary>
    public void SetSubscribing(bool isSubscribing)
    {
        repository.Update(isSubscribing ? "1" : "0");
        dateRepository.Update(Today());
    }

    public bool IsNewDateForChecking()
    {
        return dateRepository.Get() != Today();
    }

    public void SetProducts(Dictionary<string, Product> infoOfProducts)
    {
        products = infoOfProducts;
    }

    public bool IsValidProduct(string productId)
    {
        return products != null && products.ContainsKey(productId);
    }

    /// <summary>
    /// Empty when the store has not given the product.
    /// </summary>
    public string GetProductPrice(string productId)
    {
        if (!IsValidProduct(productId))
        {
            return string.Empty;
        }
        return products[productId].metadata.localizedPriceString;
    }

    static string Today()
    {
        return DateTime.Now.ToString("yyyy/MM/dd");
    }
}
