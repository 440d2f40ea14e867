using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with one Yes button, which closes it; once moved out it calls onPopupFinished and
/// destroys itself.
/// Prefab "YesPopup": root with YesPopup and GAui (move-out finished -> OnPopupFinished);
/// children "Text" (Text) and "YesButton" (Button).
/// </summary>
public class YesPopup : MonoBehaviour
{
	public System.Action onPopupFinished;

	private Text mTitleText;

	private Button mYesButton;

	void Awake()
	{
		mTitleText = transform.Find("Text").GetComponent<Text>();

		mYesButton = transform.Find("YesButton").GetComponent<Button>();
		mYesButton.onClick.AddListener(OnYesButtonClick);
	}

	public void SetTitle(string title)
	{
		mTitleText.text = title;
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

	void OnYesButtonClick()
	{
		GUIAnimSystem.Instance.MoveOut(gameObject.transform, true);
	}
}
