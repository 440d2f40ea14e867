// Stand-in for the Zucks ad SDK's interstitial ad component. It keeps and prints the load request.
using UnityEngine;

public class ZucksInterstitial : MonoBehaviour
{
    public bool isLoadRequested { get; private set; }

    public void RequestLoad()
    {
        isLoadRequested = true;
        Engine.Out.WriteLine("[ad] " + name + " load requested");
    }
}
