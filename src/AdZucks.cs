/*
 * Shows, hides, loads and destroys ad objects in the current scene. Each method looks up a fixed
 * name ("ZucksBanner", "ZucksDoubleBanner", "ZucksRectangle" or "ZucksInterstitial") with
 * GameObject.Find and then acts on the component attached to that object. Every method does
 * nothing when its object is not found, and GameObject.Find only returns active objects, so an
 * inactive ad object is skipped too. The grouped methods just call the single-object methods in
 * turn.
 */
using UnityEngine;

public static class AdZucks
{
    public static void HideBanners()
    {
        HideBanner();
        HideDoubleBanner();
        HideRectangle();
    }

    public static void ShowBanners()
    {
        ShowBanner();
        ShowDoubleBanner();
        ShowRectangle();
    }

    /// <summary>
    /// Also destroys the interstitial object, not just the three banner kinds, so a later
    /// RequestInterstitial does nothing unless a new "ZucksInterstitial" object exists.
    /// </summary>
    public static void DeleteBanners()
    {
        DeleteBanner();
        DeleteDoubleBanner();
        DeleteRectangle();
        DeleteInterstitial();
    }

    public static void HideBanner()
    {
        GameObject ad = GameObject.Find("ZucksBanner");

        if (ad)
        {
            ZucksBanner zucks = ad.GetComponent<ZucksBanner>();
            zucks.Hide();
        }
    }

    public static void ShowBanner()
    {
        GameObject ad = GameObject.Find("ZucksBanner");

        if (ad)
        {
            ZucksBanner zucks = ad.GetComponent<ZucksBanner>();
            zucks.Show();
        }
    }

    public static void HideDoubleBanner()
    {
        GameObject ad = GameObject.Find("ZucksDoubleBanner");

        if (ad)
        {
            // The double banner is driven through the same ZucksBanner component type as the
            // single banner; only the object name differs.
            ZucksBanner zucks = ad.GetComponent<ZucksBanner>();
            zucks.Hide();
        }
    }

    public static void ShowDoubleBanner()
    {
        GameObject ad = GameObject.Find("ZucksDoubleBanner");

        if (ad)
        {
            ZucksBanner zucks = ad.GetComponent<ZucksBanner>();
            zucks.Show();
        }
    }

    public static void HideRectangle()
    {
        GameObject ad = GameObject.Find("ZucksRectangle");

        if (ad)
        {
            ZucksRectangle zucks = ad.GetComponent<ZucksRectangle>();
            zucks.Hide();
        }
    }

    public static void ShowRectangle()
    {
        GameObject ad = GameObject.Find("ZucksRectangle");

        if (ad)
        {
            ZucksRectangle zucks = ad.GetComponent<ZucksRectangle>();
            zucks.Show();
        }
    }

    public static void RequestInterstitial()
    {
        GameObject ad = GameObject.Find("ZucksInterstitial");

        if (ad)
        {
            ZucksInterstitial zucks = ad.GetComponent<ZucksInterstitial>();
            zucks.RequestLoad();
        }
    }

    public static void DeleteBanner()
    {
        GameObject ad = GameObject.Find("ZucksBanner");

        if (ad)
        {
            // Object.Destroy takes effect after the current frame's update, so a Find for the same
            // name later in this frame can still return the object.
            Object.Destroy(ad);
        }
    }

    public static void DeleteDoubleBanner()
    {
        GameObject ad = GameObject.Find("ZucksDoubleBanner");

        if (ad)
        {
            Object.Destroy(ad);
        }
    }

    public static void DeleteRectangle()
    {
        GameObject ad = GameObject.Find("ZucksRectangle");

        if (ad)
        {
            Object.Destroy(ad);
        }
    }

    public static void DeleteInterstitial()
    {
        GameObject ad = GameObject.Find("ZucksInterstitial");

        if (ad)
        {
            Object.Destroy(ad);
        }
    }
}
