// Stand-in for the Zucks ad SDK's rectangle ad component. It keeps and prints what is shown.
using UnityEngine;

public class ZucksRectangle : MonoBehaviour
{
    public bool isShown { get; private set; }

    public void Show()
    {
        isShown = true;
        Engine.Out.WriteLine("[ad] " + name + " shown");
    }

    public void Hide()
    {
        isShown = false;
        Engine.Out.WriteLine("[ad] " + name + " hidden");
    }
}
