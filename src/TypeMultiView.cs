/*
 * Runs a multi-select quiz. It builds toggles from the quiz's correct answers and other items of
 * the same group, checks whether the player switched on exactly the correct ones, and reports the
 * result through onCorrect or onWrong. StartChoice calls SetChoice, which sets mShowButtonNum and
 * mUseAnswerList and fills and hides toggles. OpenUI then animates in just that many toggles. The
 * OK button disables input and calls CheckChoice. CloseUI, ResetChoice and GetAnswerText all read
 * the same two fields, so they reflect the choices made by the latest SetChoice.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class TypeMultiView : TypeBaseView
{
	private const int BUTTON_NUM = 0;
	private const int TOGGLE_BUTTON_NUM = 8;

	private int mShowButtonNum;
	private List<string> mUseAnswerList = new List<string>();
	private List<Toggle> mToggleButtons = new List<Toggle>();

	public TypeMultiView()
	{
	}

    private void Awake()
    {
		// The count passed here is zero, so the layout uses toggles rather than regular answer
		// buttons.
		InitButtons(BUTTON_NUM);

		// トグル用のボタンを取得
        for (int i = 0; i < TOGGLE_BUTTON_NUM; ++i)
        {
            // Toggles are found by the child names Toggle1 to Toggle8; a missing child makes Find
            // return null, and GetComponent then throws.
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

		// 選択肢の準備
		SetChoice();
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
		for (int i = 0, num = mShowButtonNum; i < num; ++i)
		{
            // Only the first mShowButtonNum toggles are animated; SetChoice has already
            // deactivated the rest.
            GUIAnimSystem.Instance.MoveIn(mToggleButtons[i].gameObject.transform, true);
        }
	}

	/**
	 * UIを閉じる
	 */
	protected override void CloseUI()
	{
		CloseButtons();

		for (int i = 0, num = mShowButtonNum; i < num; ++i)
		{
			GUIAnimSystem.Instance.MoveOut(mToggleButtons[i].gameObject.transform, true);
		}
	}

	/**
	 * 答えの文章を得る
	 */
	public override string GetAnswerText()
	{
		string res = String.Empty;

		// Builds one bracketed segment per correct answer that was shown, not per answer in the
		// quiz data.
		for (int i = 0; i < mUseAnswerList.Count; ++i)
		{
			res += "「";

			string ansText = mUseAnswerList[i];
			// Every whitespace character becomes a full-width space.
			ansText = Regex.Replace(ansText, @"\s", "　");
			res += ansText;

			res += "」";
		}

		return res;
	}

	/**
	 * レベルに入る数字を入れる
	 */
	private void SetParamsForLevel(int levelId)
	{
		int[,] paramArray = new int[,] {
			//0:表示する解答の数
			{ 4, 4, 100 },
			{ 6, 6, 100 },
			{ 8, 8, 100 },
			{ 8, 8, 100 },
			{ 8, 8, 100 },
			{ 8, 8, 100 },
		};

		// Only column 0 is read. A levelId outside 0 to 5 throws IndexOutOfRangeException.
		mShowButtonNum = paramArray[levelId, 0];
	}

	/**
	 * 選択肢を作る
	 */
	private void SetChoice()
	{
		int levelId = AppManager.GetQuizLevel();
		SetParamsForLevel(levelId);

		// グループ
		List<string> grouped = new List<string>(AppManager.GetGroup(mQuiz.choiceId));

		// Caps the shown count at the group size; the cap below keeps enough wrong items.
		mShowButtonNum = Math.Min(mShowButtonNum, grouped.Count); // 選択肢が足りない場合を防ぐ
		// 問題の作成
		string[] splitedArray = mQuiz.answer.Split(';');

		for (int i = 0, max_i = splitedArray.Length; i < max_i; ++i)
		{
			// Remove drops only the first match, so the group keeps nothing that equals an answer
			// unless it held duplicates.
			grouped.Remove(splitedArray[i]);
		}

		// 表示するボタンの数

		List<string> sourceAnswer = new List<string>(splitedArray);

		// At most half the shown toggles are correct items, e.g. 8 shown with 5 answers gives 4
		// correct and as many of 4 wrong as the group holds; fewer answers than half shrinks the
		// correct share.
		int printNum = Math.Min(mShowButtonNum / 2, sourceAnswer.Count); // 正解の答えが足りない場合を防ぐ
		// For example, a group of 5 with 3 answers at level 2 caps the shown count at 5, then
		// printNum is 2, the group keeps 2 wrong items, and the shown count becomes 4.
		mShowButtonNum = Math.Min(mShowButtonNum, printNum + grouped.Count); // 不正解が足りない場合を防ぐ
		sourceAnswer.Shuffle();

		mUseAnswerList.Clear();

		// 必要な答え
		for (int i = 0; i < printNum; ++i)
		{
			mUseAnswerList.Add(sourceAnswer[i]);
		}

		// 問題作成
		List<string> choiceValues = new List<string>();

		// 正解
		for (int i = 0; i < printNum; ++i)
		{
			choiceValues.Add(mUseAnswerList[i]);
			Debug.Log("o:" + mUseAnswerList[i]);
		}

		// 不正解
		for (int i = printNum; i < mShowButtonNum; ++i)
		{
			// Each picked item is removed below, so wrong choices never repeat.
			int randId = UnityEngine.Random.Range(0, grouped.Count);
			string randomValue = grouped[randId];
			choiceValues.Add(randomValue);

			Debug.Log("x:" + randomValue);
			grouped.Remove(randomValue);
		}

		choiceValues.Shuffle();

		// 表示
		for (int i = 0; i < mShowButtonNum; ++i)
		{
			Transform textTransform = mToggleButtons[i].transform.Find("Text");
			Text text = textTransform.GetComponent<Text>();
			text.text = choiceValues[i];
		}

		// Toggles past the shown count are deactivated so they neither display nor count in
		// CheckChoice.
		for (int i = 0; i < TOGGLE_BUTTON_NUM; ++i)
		{
			mToggleButtons[i].gameObject.SetActive(i < mShowButtonNum);
		}
	}

	/**
	 * 選択した答えをチェック
	 */
	private void CheckChoice()
	{
		bool isCorrect = true;

		// The answer is correct only if every switched-on toggle shows a listed answer and every
		// switched-off toggle does not; one mismatch is enough to fail.
		for (int i = 0; i < mShowButtonNum; ++i)
		{
			Transform textTransform = mToggleButtons[i].transform.Find("Text");
			string text = textTransform.GetComponent<Text>().text;
			Debug.Log(text);
			if (mToggleButtons[i].isOn == true)
			{
				Debug.Log("choicedText" + text);
				if (mUseAnswerList.Contains(text) == false)
				{
					isCorrect = false;
				}
			}
			else
			{
				if (mUseAnswerList.Contains(text) == true)
				{
					isCorrect = false;
				}
			}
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

	/**
	 * 選択のリセット
	 */
	private void ResetChoice()
	{
		// Only shown toggles are cleared; hidden ones were already turned off in Awake or by an
		// earlier reset.
		for (int i = 0; i < mShowButtonNum; ++i)
		{
			mToggleButtons[i].isOn = false;
		}
	}

}
