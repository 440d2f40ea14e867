/*
 * Runs a single-answer quiz on up to four toggles. SetChoice labels the shown toggles with the
 * answer and distinct decoys from the quiz's group, shuffled, and hides the rest. OK grades the
 * toggle states against the answer, and Clear turns the shown toggles off. mShowButtonNum, set in
 * SetChoice, decides how many toggles are labelled, graded, reset and animated, so StartChoice
 * sets it before OpenUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

using UnityEngine.UI;


public class TypeChoice4View : TypeBaseView
{
	/// <summary>
	/// No plain letter buttons are created; the toggles carry every choice.
	/// </summary>
	const int BUTTON_NUM = 0;
	const int TOGGLE_BUTTON_NUM = 4;

	int mShowButtonNum;

	List<Toggle> mToggleButtons = new List<Toggle>();

	void Awake()
	{
		InitButtons (BUTTON_NUM);

		for (int i = 0; i < TOGGLE_BUTTON_NUM; i++) {
			string path = "Toggle" + (i + 1).ToString ();
			Toggle toggle = transform.Find (path) . GetComponent<Toggle>();
			// Toggles start off so that no choice is pre-selected.
			toggle.isOn = false;
			mToggleButtons.Add (toggle);
		}

		mOkButton.OnClickAsObservable().Subscribe(_ =>
			{
				EnableButtons(false);
				CheckChoice();
			});

		mClearButton.OnClickAsObservable().Subscribe(_ =>
			{
				ResetChoice();
			});

		mPassButton.OnClickAsObservable().Subscribe(_ =>
			{
				Pass();
			});
	}

	public override void StartChoice()
	{
		gameObject.SetActive(true);
		SetChoice();

		EnableButtons(true);
		
		OpenUI();
	}

	public override void FinishChoice()
	{
		ResetUI();
		CloseUI();
	}

	protected override void ResetUI()
	{
		ResetButtons();
		ResetChoice();
	}
	
	protected override void OpenUI()
	{
		OpenButtons();
		// Only toggles shown this round animate in, which depends on SetChoice having set
		// mShowButtonNum first.
		for (int i = 0; i < mShowButtonNum; i++) {
			GUIAnimSystem.Instance.MoveIn(mToggleButtons[i].gameObject.transform, true);
		}
	}
	
	protected override void CloseUI()
	{
		CloseButtons();
		for (int i = 0; i < mShowButtonNum; i++) {
			GUIAnimSystem.Instance.MoveOut(mToggleButtons[i].gameObject.transform, true);
		}
	}

	void SetParamsForLevel(int levelId)
	{
		// Only column 0 is read: 2, then 3, then 4 toggles as the level rises, cut to the group
		// size when the group is smaller.
		int[ , ] LEVELS = new int[ , ] {
			{2, 2, 100},
			{3, 3, 100},
			{4, 4, 100},
			{4, 4, 100},
			{4, 4, 100},
			{4, 4, 100}
		};
		
		mShowButtonNum = LEVELS [levelId, 0];
		
		List<string> tmpGroupList = new List<string>(AppManager.GetGroup(mQuiz.choiceId));
		
		if (tmpGroupList.Count < mShowButtonNum)
			mShowButtonNum = tmpGroupList.Count;
	}

	void SetChoice()
	{
		SetParamsForLevel (AppManager.GetQuizLevel());

		List<string> tmpGroupList = new List<string>(AppManager.GetGroup(mQuiz.choiceId));
		
		// Removes one occurrence of the answer so that no decoy repeats it.
		tmpGroupList.Remove(mQuiz.answer);
		
		List<string> buttonList = new List<string> ();
		
		buttonList.Add (mQuiz.answer);
		
		// Starts at 1 because the answer already fills the first entry; each pick leaves the pool,
		// so decoys are distinct.
		for (int i = 1; i < mShowButtonNum; i++) {
			int n = UnityEngine.Random.Range (0, tmpGroupList.Count);
			string one = tmpGroupList[n];
			buttonList.Add (one);
			tmpGroupList.Remove (one);
		}
		
		buttonList.Shuffle ();
		
		for (int i = 0; i < mShowButtonNum; i++) {
			mToggleButtons[i].transform.Find("Text"). GetComponent<Text>() .text = buttonList[i];
		}
		for (int i = 0; i < TOGGLE_BUTTON_NUM; i++) {
			mToggleButtons[i].gameObject.SetActive (i < mShowButtonNum);
		}
	}

	/// <summary>
	/// Counts as correct if a toggled-on button shows the answer and no other button is toggled on.
	/// </summary>
	void CheckChoice()
	{
		// Starts false, so a round with no toggle on counts as wrong. The loop breaks at the first
		// toggled-on label that is not the answer.
		bool isCorrect = false;

		for (int i = 0; i < mShowButtonNum; i++) {
			string text = mToggleButtons [i].transform.Find("Text"). GetComponent<Text>() .text;

			Debug.Log (text);
			if (mToggleButtons [i].isOn) {
				Debug.Log ("choicedText"+ text);
				if (text == mQuiz.answer) {
					isCorrect = true;
				} else {
					isCorrect = false;
					break;
				}
			}
		}

		if (isCorrect) {
			if (onCorrect != null) {
				onCorrect ();
			}
		} else {
			if (onWrong != null) {
				onWrong ();
			}
		}
	}

	void ResetChoice()
	{
		// Only toggles shown this round are turned off.
		for(int i = 0; i < mShowButtonNum; i++) {
			mToggleButtons [i].isOn = false;
		}
	}
}
