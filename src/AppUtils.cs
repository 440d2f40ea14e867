using UnityEngine;
using UnityEngine.UI;

public static class AppUtils
{
    /// <summary>
    /// Sets interactable on every Selectable of the object and its children, inactive ones too.
    /// </summary>
    public static void EnableUIWithChildren(GameObject root, bool enable)
    {
        foreach (Selectable selectable in root.GetComponentsInChildren<Selectable>(true))
        {
            selectable.interactable = enable;
        }
    }

    /// <summary>
    /// A 640x1136 screen (4-inch phone), which has no room for the rectangle ad.
    /// </summary>
    public static bool IsDeviceScreen4Inch()
    {
        return Screen.width == 640 && Screen.height == 1136;
    }
}
