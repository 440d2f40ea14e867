/*
 * Fills a continue dialog's message with the coin count and shows either the Yes and No buttons or
 * the OK button alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinuePopup : MonoBehaviour
{
	public GameObject text;

	public GameObject yesButton;
	public GameObject noButton;
	public GameObject okButton;

	public void EnableContinue(int continuePoint){
		text.GetComponent<Text> ().text = "コンティニューしますか？\n３コインで1回コンティニューできます。\n所持コイン："+ continuePoint +"枚（30枚まで）";
		okButton.SetActive (false);
		yesButton.SetActive (true);
		noButton.SetActive (true);
	}

	/// <summary>
	/// Used when only a coin notice is shown, so Yes and No are hidden.
	/// </summary>
	public void DisableContinue(int continuePoint){
		text.GetComponent<Text> ().text = "１コイン取得しました！\n３コインで1回コンティニューできます。\n所持コイン："+ continuePoint +"枚（30枚まで）";
		okButton.SetActive (true);
		yesButton.SetActive (false);
		noButton.SetActive (false);
	}
}
