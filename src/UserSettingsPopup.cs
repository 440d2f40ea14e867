using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user's settings, closed by its button; once moved out it calls onPopupFinished and
/// destroys itself.
/// Prefab "UserSettingsPopup": root with UserSettingsPopup and GAui (move-out finished ->
/// OnPopupFinished); child "CloseButton" (Button).
/// </summary>
public class UserSettingsPopup : MonoBehaviour
{
	public System.Action onPopupFinished;

	private Button mCloseButton;

	void Awake()
	{
		mCloseButton = transform.Find("CloseButton").GetComponent<Button>();
		mCloseButton.onClick.AddListener(OnCloseButtonClick);
	}

	public void StartPopup()
	{
		GUIAnimSystem.Instance.MoveIn(gameObject.transform, true);
	}

	public void OnPopupFinished()
	{
		if(onPopupFinished != null) {
			onPopupFinished();
		}

		Destroy(gameObject);
	}

	void OnCloseButtonClick()
	{
		GUIAnimSystem.Instance.MoveOut(gameObject.transform, true);
	}
}
