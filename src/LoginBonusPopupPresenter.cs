using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The daily bonus notice, with the subscriber's or the plain bonus image; its close button moves
/// it out, and it destroys itself once out.
/// Prefab "LoginBonusPopup": root with LoginBonusPopupPresenter (baseImage: a RawImage,
/// closeButton: a Button, both in the prefab) and GAui (move-out finished -> OnPopupFinished).
/// </summary>
public class LoginBonusPopupPresenter : MonoBehaviour
{
    [SerializeField] RawImage baseImage;
    [SerializeField] Button closeButton;

    void Start()
    {
        closeButton.OnClickAsObservable().Subscribe (_ => {
            GUIAnimSystem.Instance.MoveOut(transform, true);
        });
    }
    public void SetBaseImage(bool isSubscribing)
    {
        baseImage.texture = Resources.Load<Texture2D>(isSubscribing ? "login_bonus_subscriber" : "login_bonus");
        GUIAnimSystem.Instance.MoveIn(transform, true);
    }
    public void OnPopupFinished()
    {
        Destroy(gameObject);
    }
}
