/*
 * Runs a multiple-answer quiz on up to eight toggles. The quiz answer holds entries separated by
 * ';', and up to MAX_MULT_ANSWER_NUM of them are picked at random as this round's answers, with
 * decoys from the quiz's group on the other toggles. OK is correct only when the toggled-on labels
 * equal the picked set exactly, and GetAnswerText reports that set. SetChoice fixes mShowButtonNum
 * and mUseAnswerList, which OpenUI, CheckChoice, ResetChoice and CloseUI then read, so StartChoice
 * runs it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

using System.Text.RegularExpressions;

public class TypeMultiImage8View : TypeBaseView
{
	const int BUTTON_NUM = 0;
	const int TOGGLE_BUTTON_NUM = 8;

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
		int[ , ] LEVELS = new int[ , ] {
			{4, 4, 100},
			{6, 6, 100},
			{8, 8, 100},
			{8, 8, 100},
			{8, 8, 100},
			{8, 8, 100}
		};
		
		// The table is not read: up to 8 toggles show, and no more than AppSettings.kMemberNames
		// has entries.
		mShowButtonNum = Math.Min(TOGGLE_BUTTON_NUM, AppSettings.kMemberNames.Length);
	}
	
	void SetChoice()
	{
		SetParamsForLevel (AppManager.GetQuizLevel());
		
		List<string> tmpGroupList = new List<string>(AppManager.GetGroup(mQuiz.choiceId));
		
		// A group smaller than the toggle count cuts the count to its size.
		if (tmpGroupList.Count < mShowButtonNum)
			mShowButtonNum = tmpGroupList.Count;
		
		string[] answerList = mQuiz.answer.Split(';');
		for (int i = 0; i < answerList.Length; i++) {
			tmpGroupList.Remove(answerList [i]);
		}
		
		List<string> tmpAnswerList = new List<string>(answerList);
		
		// The number of answers used is capped by MAX_MULT_ANSWER_NUM and then by the toggle
		// count.
		int useNum = Math.Min (MAX_MULT_ANSWER_NUM, tmpAnswerList.Count);
		int startNum = Math.Min (mShowButtonNum, useNum);
		// For example, a group of 8 holding 5 answers leaves 3 decoys, so with startNum k at most
		// k + 3 toggles show.
		mShowButtonNum = Math.Min (mShowButtonNum, startNum + tmpGroupList.Count);

		tmpAnswerList.Shuffle ();
		mUseAnswerList.Clear();
		for (int i = 0; i < startNum; i++) {
			mUseAnswerList.Add (tmpAnswerList[i]);
		}
		
		List<string> buttonList = new List<string> ();
		for (int i = 0; i < startNum; i++) {
			buttonList.Add (mUseAnswerList[i]);
			// Logs mark answers with "o:" and decoys with "x:".
			Debug.Log ("o:" + mUseAnswerList[i]);
		}
		// Decoys fill the remaining toggles; the shown count was capped above to what the group,
		// minus its answers, can fill.
		for (int i = startNum; i < mShowButtonNum; i++) {
			int n = UnityEngine.Random.Range (0, tmpGroupList.Count);
			string one = tmpGroupList[n];
			buttonList.Add (one);
			Debug.Log ("x:" + one);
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
		// Starts true, and any shown toggle can clear it: on but not a picked answer, or off but a
		// picked answer. Every shown toggle is checked.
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
		// Only toggles shown this round are turned off; FinishChoice runs this before CloseUI.
		for(int i = 0; i < mShowButtonNum; i++) {
			mToggleButtons [i].isOn = false;
		}
	}
}
