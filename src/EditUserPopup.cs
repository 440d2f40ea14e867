/*
 * Drives a nickname-edit popup: Awake hooks the Yes and No buttons and finds the title text and
 * input field among its children. Yes with an empty field only shows a message; otherwise the name
 * goes to ApiManager, and on success it is saved in AppManager and local storage before the popup
 * moves out. OnPopupFinished calls the Yes or No delegate chosen by isPressedYes, then destroys
 * the object. Failure codes and connection errors keep the popup open with a message in the title.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class EditUserPopup : MonoBehaviour
{		
	public delegate void PopupDelegate();

	public PopupDelegate onPopupStarted;
	
	public PopupDelegate onPopupYesFinished;

	public PopupDelegate onPopupNoFinished;
	
	private Text mTitleText;

	private InputField mUserNameInput;
	
	/// <summary>
	/// Set by each button before closing; defaults to true, so a finish without any press reports
	/// Yes.
	/// </summary>
	public bool isPressedYes = true;
	
	void Awake()
	{
		GameObject yesButton = transform.Find("YesButton").gameObject;
	
		yesButton.GetComponent<Button>().onClick.AddListener(() => { OnYesButtonClick(yesButton); });
		
		GameObject noButton = transform.Find("NoButton").gameObject;

		noButton.GetComponent<Button>().onClick.AddListener(() => { OnNoButtonClick(noButton); });

		mTitleText = transform.Find("Text").GetComponent<Text>();
		
		mUserNameInput = transform.Find("InputField").GetComponent<InputField>();
	}
	
	public string GetUserName()
	{
		return mUserNameInput.text;
	}
	
	public void SetTitle(string title)
	{
		mTitleText.text = title;
	}

	public void SetForm(string nickname)
	{
		mUserNameInput.text = nickname;
	}
	
	public void StartPopup(string title)
	{
		mTitleText.text = title;

		GUIAnimSystem.Instance.MoveIn(gameObject.transform, true);	
	}
	
	public void OnPopupStarted()
	{		
		if(onPopupStarted != null) {
			onPopupStarted();
		}
	}
	
	public void FinishPopup()
	{
		GUIAnimSystem.Instance.MoveOut(gameObject.transform, true);
	}
	
	public void OnPopupFinished()
	{				
		if(isPressedYes) {
			if(onPopupYesFinished != null) {
				onPopupYesFinished();
			}			
		} else {
			if(onPopupNoFinished != null) {
				onPopupNoFinished();
			}
		}
		
		Destroy(gameObject);
	}
	
	void OnYesButtonClick(GameObject button)
	{
		isPressedYes = true;
		
		if(mUserNameInput.text == string.Empty) {
			mTitleText.text = "ニックネームが入力されていません";
		}
		else {
			EditUserName();
		}
	}
	
	void OnNoButtonClick(GameObject button)
	{
		isPressedYes = false;
		
		FinishPopup();
	}
	
	void EditUserName()
	{
		Debug.Log(mUserNameInput.text);
		
		// Needs ApiManager and LocalStorage components on this same object; a failed call goes to
		// OnEditUserNameError.
		GetComponent<ApiManager>().GetEditUserName(AppManager.userId, mUserNameInput.text)
			.Subscribe(
				x => { OnEditUserNameSuccess(x); },
				ex => { OnEditUserNameError(ex); }
			);
	}
	
	// インターネットに接続できた時
	void OnEditUserNameSuccess(UserResponseData userData)
	{
		// Only ret 1 saves and closes; 110, 111 and 112 show a message, and any other code leaves
		// the popup unchanged.
		if(userData.ret == 1) {
			Debug.Log("OnAddUserSuccess");

			AppManager.userName = mUserNameInput.text;

			GetComponent<LocalStorage>().Save("user_name", AppManager.userName);

			FinishPopup();
		}
		else if(userData.ret == 110) {
			Debug.Log("Failed.");
			mTitleText.text = "登録できませんでした";
		}
		else if(userData.ret == 111) {
			Debug.Log("The user exits.");
			mTitleText.text = "そのニックネームは利用されています";
		}
		else if(userData.ret == 112) {
			Debug.Log("Over 40 letters.");
			mTitleText.text = "ニックネームは40文字まで";
		}
	}
	
	// インターネットに接続できなかった時
	void OnEditUserNameError(System.Exception error)
	{
		Debug.LogException(error);

		mTitleText.text = "インターネットに接続してください";
	}
}
