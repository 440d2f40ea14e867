/*
 * Runs a multiple-answer quiz on four toggles. The quiz answer holds several entries separated by
 * ';', and up to the shown toggle count of them are picked at random as this round's answers. The
 * remaining toggles get decoys from the quiz's group. OK counts as correct only when the set of
 * toggled-on labels equals the picked set, and GetAnswerText reports that set. mUseAnswerList
 * links SetChoice to CheckChoice and GetAnswerText, so both read the round set up by the latest
 * StartChoice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

using System.Text.RegularExpressions;

public class TypeMultiImage4View : TypeBaseView
{
	const int BUTTON_NUM = 0;
	const int TOGGLE_BUTTON_NUM = 4;

	int mShowButtonNum;

	/// <summary>
	/// This round's picked answers, which are the labels that must be on.
	/// </summary>
	List<string> mUseAnswerList = new List<string> ();
	List<Toggle> mToggleButtons = new List<Toggle>();

	void Awake()
	{
		InitButtons (BUTTON_NUM);

		for (int i = 0; i < TOGGLE_BUTTON_NUM; i++) {
			string path = "Toggle" + (i + 1).ToString ();
			Toggle toggle = transform.Find (path) . GetComponent<Toggle>();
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

	public override string GetAnswerText()
	{
		string tmpStr = string.Empty;
		// Wraps each picked answer, in shuffled order, in corner brackets; for example, two
		// answers give 「x」「y」.
		for (int i = 0; i < mUseAnswerList.Count; i++) {
			tmpStr += "「";
			string text = mUseAnswerList[i];			
			text = Regex.Replace(text, @"\s", "　");//半角文字は全角にして表現
			
			tmpStr += text;
			tmpStr += "」";
		}
		return tmpStr;
	}
	
	void SetParamsForLevel(int levelId)
	{
		// The table is not read: four toggles show, or fewer when the group is smaller.
		int[ , ] LEVELS = new int[ , ] {
			{2, 2, 100},
			{3, 3, 100},
			{4, 4, 100},
			{4, 4, 100},
			{4, 4, 100},
			{4, 4, 100}
		};
		
		mShowButtonNum = TOGGLE_BUTTON_NUM;
	}
	
	void SetChoice()
	{
		SetParamsForLevel (AppManager.GetQuizLevel());

		List<string> tmpGroupList = new List<string>(AppManager.GetGroup(mQuiz.choiceId));
		
		if (tmpGroupList.Count < mShowButtonNum)
			mShowButtonNum = tmpGroupList.Count;
		
		string[] answerList = mQuiz.answer.Split(';');
		for (int i = 0; i < answerList.Length; i++) {
			// Removes every answer from the decoy pool.
			tmpGroupList.Remove(answerList [i]);
		}

		List<string> tmpAnswerList = new List<string>(answerList);

		// For example, answer "a;b" with a group of 6 holding both gives 4 toggles and startNum 2,
		// so two answers and two decoys. With five answers, startNum is 4, every toggle holds an
		// answer, and one answer is left out of mUseAnswerList.
		int useNum = Math.Min (TOGGLE_BUTTON_NUM, tmpAnswerList.Count);
		int startNum = Math.Min (mShowButtonNum, useNum);

		tmpAnswerList.Shuffle ();
		mUseAnswerList.Clear();
		for (int i = 0; i < startNum; i++) {
			mUseAnswerList.Add (tmpAnswerList[i]);
		}

		List<string> buttonList = new List<string> ();
		for (int i = 0; i < startNum; i++) {
			buttonList.Add (mUseAnswerList[i]);
		}

		// Decoys fill the toggles after the answers, and each pick leaves the pool so none
		// repeats.
		for (int i = startNum; i < mShowButtonNum; i++) {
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

	void CheckChoice()
	{
		// Starts true, and any shown toggle can clear it: on but not an answer, or off but an
		// answer. Every toggle is checked, with no early exit.
		bool isCorrect = true;

		for (int i = 0; i < mShowButtonNum; i++) {
			string text = mToggleButtons [i].transform.Find("Text"). GetComponent<Text>() .text;

			Debug.Log (text);
			if (mToggleButtons [i].isOn) {
				Debug.Log ("choicedText"+ text);
				if (!mUseAnswerList.Contains(text)) {
					isCorrect = false;
				}
			}
			else {
				if (mUseAnswerList.Contains(text))
				{
					isCorrect = false;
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
