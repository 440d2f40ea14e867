// Stand-in for the Zucks ad SDK's banner ad component (also used by the double banner object). It
// shows itself on Start, as the scenes show banners without asking, and keeps and prints what is shown.
using UnityEngine;

public class ZucksBanner : MonoBehaviour
{
    public bool isShown { get; private set; }

    void Start()
    {
        Show();
    }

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
