/*
 * Runs a true/false quiz. The question text shows either the real answer or another random item of
 * its group, and the player switches on the first toggle for true or the second for false. The
 * choice is made inside GetQuestionText through GetChoiceText, which sets isTrueQuestion.
 * CheckChoice reads that flag, so the question text must be fetched before the check, and each
 * fetch rolls again.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class TypeYesNoView : TypeBaseView
{
	private const int BUTTON_NUM = 0;
	private const int TOGGLE_BUTTON_NUM = 2;

	private List<Toggle> mToggleButtons = new List<Toggle>();
	/// <summary>
	/// Written only by GetChoiceText and read by CheckChoice.
	/// </summary>
	private bool isTrueQuestion = true;

	public TypeYesNoView()
	{
	}

    private void Awake()
    {
		InitButtons(BUTTON_NUM);

		// トグル用のボタンを取得
        for (int i = 0; i < TOGGLE_BUTTON_NUM; ++i)
        {
            string key = "Toggle" + (i + 1).ToString();
            Toggle tg = transform.Find(key).GetComponent<Toggle>();
            tg.isOn = false;
            mToggleButtons.Add(tg);
        }

	    // マスク部分のイベント
		mOkButton .OnClickAsObservable().Subscribe(_ => { EnableButtons(false); CheckChoice(); });
		mClearButton.OnClickAsObservable().Subscribe(_ => ResetChoice());

		mPassButton.OnClickAsObservable().Subscribe(_ => Pass());
	}


	/**
	 * クイズ開始
	 */
	public override void StartChoice()
	{
		gameObject.SetActive(true);

		EnableButtons(true);

		OpenUI();
	}

	/**
	 * クイズ終了
	 */
    public override void FinishChoice()
    {
		ResetUI();
		CloseUI();
	}

	/**
	 * UIを戻す
	 */
	protected override void ResetUI()
	{
		ResetButtons();
		ResetChoice();
	}

	/**
	 * UIを開く
	 */
	protected override void OpenUI()
	{
		OpenButtons();

		// ここでトグルボタンを開く処理
		for (int i = 0; i < TOGGLE_BUTTON_NUM; ++i)
		{
            GUIAnimSystem.Instance.MoveIn(mToggleButtons[i].gameObject.transform, true);
		}

    }

	/**
	 * UIを閉じる
	 */
	protected override void CloseUI()
	{
		CloseButtons();
		for (int i = 0; i < TOGGLE_BUTTON_NUM; ++i)
		{
			GUIAnimSystem.Instance.MoveOut(mToggleButtons[i].gameObject.transform, true);
		}
}

	/**
	 * 質問文
	 */
	public override string GetQuestionText()
	{
		string res = mQuiz.question;

		// 選択肢
		res += GetChoiceText(mQuiz);

		res += mQuiz.questionExt;

		// Whitespace becomes full-width spaces after the choice and the extra text are joined, so
		// the inserted item is converted too.
		res = Regex.Replace(res, @"\s", "　");

		return res;
	}


	/**
	 * 選択した答えをチェック
	 */
	private void CheckChoice()
	{
		bool isCorrect = false;

		//問題の答えがそもそも○だった場合
		if (isTrueQuestion && mToggleButtons[0].isOn == true && mToggleButtons[1].isOn == false)
		{
			isCorrect = true;
		}
		//○が答えじゃないときに×を押したとき
		else if (isTrueQuestion == false && mToggleButtons[1].isOn == true && mToggleButtons[0].isOn == false)
		{
			isCorrect = true;
		}

		if (isCorrect == true)
		{
			if (onCorrect != null)
			{
				onCorrect();
            }
		}
		else
		{
			if (onWrong != null)
			{
				onWrong();
			}
		}
	}

	private string GetChoiceText(AppManager.Quiz quiz)
	{
		// Random.Range with integers excludes the upper bound, so this is an even split between 0
		// and 1.
		isTrueQuestion = UnityEngine.Random.Range(0, 2) == 0;

		if (isTrueQuestion)
		{
			return quiz.answer;
		}
		else
		{
			List<string> grouped = new List<string>(AppManager.GetGroup(quiz.choiceId));

			// Removing the real answer keeps a false question from showing the correct item,
			// unless the group holds it twice.
			grouped.Remove(quiz.answer);
			int randomId = UnityEngine.Random.Range(0, grouped.Count);
			return grouped[randomId];
		}
	}

	/**
	 * 選択のリセット
	 */
	private void ResetChoice()
	{
		for (int i = 0; i < TOGGLE_BUTTON_NUM; ++i)
		{
			mToggleButtons[i].isOn = false;
		}
	}

}
