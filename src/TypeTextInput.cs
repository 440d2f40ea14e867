/*
 * Runs a free-text quiz. The player types through the touch-screen keyboard, and CheckChoice
 * accepts the text only if it exactly equals one of the answers SetChoice loaded. Update polls the
 * open keyboard each frame and copies its text into the form when it reports done.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class TypeTextInput : TypeBaseView
{
	private const int BUTTON_NUM = 0;

	private TouchScreenKeyboard mKeyboard;
	private Text mText;
	private Button mKeyboardButton;
	private List<string> mAnswerList = new List<string>();

	public TypeTextInput()
	{
	}

    private void Awake()
    {
		InitButtons(BUTTON_NUM);

		// テキストフィールドを取得
        {
            string key = "FormImage/Text";
            mText = transform.Find(key).GetComponent<Text>();
            mText.text = String.Empty;
        }

		// マスク部分のイベント
        mOkButton.OnClickAsObservable().Subscribe(_ => { EnableButtons(false); CheckChoice(); });
        mClearButton.OnClickAsObservable().Subscribe(_ => ResetChoice());

        mPassButton.OnClickAsObservable().Subscribe(_ => Pass());

		// キーボードボタン部分のイベント
        mKeyboardButton = transform.Find("KeyboardButton").GetComponent<Button>();
		// The keyboard reopens prefilled with the current text so a typed answer can be edited.
		mKeyboardButton.OnClickAsObservable().Subscribe(_ => mKeyboard = TouchScreenKeyboard.Open(mText.text));

	}

	private void Update()
	{
		// mKeyboard is cleared after copying so the text is taken once per keyboard session.
		if ((mKeyboard != null) && (mKeyboard.done == true))
		{
			mText.text = mKeyboard.text;
			mKeyboard = null;
		}
	}

	/**
	 * クイズ開始
	 */
	public override void StartChoice()
	{
		gameObject.SetActive(true);

		SetChoice();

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
		ResetChoice();
	}

	/**
	 * UIを開く
	 */
	protected override void OpenUI()
	{
		OpenButtons();

		// Opening the UI brings up an empty keyboard right away.
		mKeyboard = TouchScreenKeyboard.Open(String.Empty);
	}

	/**
	 * UIを閉じる
	 */
	protected override void CloseUI()
	{
		CloseButtons();

		// 毎回閉じている
		gameObject.SetActive(false);
    }

	/**
	 * 正解の文章
	 */
	public override string GetAnswerText()
	{
		string res = String.Empty;

		// A single answer is shown bare; several answers are each wrapped in brackets.
		if (mAnswerList.Count == 1)
		{
			res += mAnswerList[0];
        }
		else
		{
			for (int i = 0; i < mAnswerList.Count; ++i)
			{
				res += "「";

				res += mAnswerList[i];

				res += "」";
			}		
		}

		res = Regex.Replace(res, @"\s", "　");
		return res;
	}

	/**
	 * 選択肢を作る
	 */
	private void SetChoice()
	{
		mAnswerList.Clear();
		if (mQuiz.typeId == AppManager.QuizType.MultiTextInput)
		{
			// MultiTextInput answers are separated by semicolons, and any one of them is accepted.
			string[] splitValues = mQuiz.answer.Split(';');
			for (int i = 0, maxValue = splitValues.Length; i < maxValue; ++i)
			{
				mAnswerList.Add(splitValues[i]);
			}
		}
		else
		{
			mAnswerList.Add(mQuiz.answer);
		}
	}

	/**
	 * 選択した答えをチェック
	 */
	private void CheckChoice()
	{
		// The match is exact, so case and whitespace differences count as wrong.
		if (mAnswerList.Contains(mText.text) == true)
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

	public void CloseKeyboard()
	{
		// This does nothing unless a keyboard is open; otherwise it hides the keyboard and
		// finishes the quiz.
		if (mKeyboard != null)
		{
			mKeyboard.active = false;
			mKeyboard = null;
            FinishChoice();
		}
	}

	/**
	 * 選択のリセット
	 */
	private void ResetChoice()
	{
		mText.text = String.Empty;
	}

}
