/*
 * Runs an ordering quiz. Four words from the quiz answer or its group appear in shuffled order on
 * buttons A to D, and the player taps buttons to fill four form slots in sequence.
 * mButtonIdListAsAnswer is the key: for each slot, it holds the button that carries that slot's
 * word. It drives both the hint letters and the check. At lower levels some slots are prefilled as
 * hints. AddOnForm and RemoveOffForm move mCurrentFormPos past those slots and keep
 * mChoicedButtonIdList aligned with the slots, one entry each. CheckChoice compares that list with
 * the key.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class TypeOrderView : TypeBaseView
{
	private const int FORM_NUM = 4;
	private const int BUTTON_NUM = 4;

	private static string[] BUTTON_LETTERS = new string[] { "A", "B", "C", "D" };

	private int mHintFormNum;
	private int mCurrentFormPos;

	/// <summary>
	/// Index is the form slot and value is the button showing that slot's word.
	/// </summary>
	private List<int> mButtonIdListAsAnswer = new List<int>();
	/// <summary>
	/// Button ids for filled slots, in slot order, with hint slots included so its positions match
	/// the key.
	/// </summary>
	private List<int> mChoicedButtonIdList = new List<int>();
	private List<string> mAnswerWordList = new List<string>();
	/// <summary>
	/// Hint slots, sorted ascending by ChooseShowAnswerId.
	/// </summary>
	private List<int> mHintFormIndexes = new List<int>();

	private List<Text> mFormTexts = new List<Text>();

	public TypeOrderView()
	{
	}

    private void Awake()
    {
		InitButtons(BUTTON_NUM);

		// ボタンのラベルを取得する
		for (int i = 0; i < BUTTON_NUM; ++i)
		{
			int buttonId = i;
			// buttonId is copied per iteration so each lambda captures its own index rather than
			// the shared loop variable.
			mButtons[i].OnClickAsObservable().Subscribe(_ => AddOnForm(buttonId));

			string key = "FormImage/Text" + (i + 1).ToString();
			Text tx = transform.Find(key).GetComponent<Text>();
			tx.text = String.Empty;
			mFormTexts.Add(tx);
		}

	    // マスク部分のイベント
		mOkButton .OnClickAsObservable().Subscribe(_ => { EnableButtons(false); CheckChoice(); });
		mClearButton.OnClickAsObservable().Subscribe(_ => RemoveOffForm());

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
	}

	/**
	 * UIを閉じる
	 */
	protected override void CloseUI()
	{
		CloseButtons();

    }

	/**
	 * 答えの文章を得る
	 */
	public override string GetAnswerText()
	{
		string res = String.Empty;

		for (int i = 0; i < mAnswerWordList.Count; ++i)
		{
			res += "「";

			string ansText = mAnswerWordList[i];
			ansText = Regex.Replace(ansText, @"\s", "　");
			res += ansText;

			res += "」";

			// 順番のマーク
			if (i < mAnswerWordList.Count - 1)
			{
				// Arrows go between segments only, so four words give three arrows.
				res += "→";
			}
		}

		return res;
	}

	/**
	 * レベルに入る数字を入れる
	 */
	private void SetParamsForLevel(int levelId)
	{
		int[,] paramArray = new int[,] {
			//0:ヒント形の個数
			{ 2, 2, 100 },
			{ 1, 1, 100 },
			{ 0, 0, 100 },
			{ 0, 0, 100 },
			{ 0, 0, 100 },
			{ 0, 0, 100 },
		};

		// A levelId outside 0 to 5 throws IndexOutOfRangeException.
		mHintFormNum = paramArray[levelId, 0];
	}

	/**
	 * ランダムでIDをえらぶ
	 */
	private List<int> ChooseShowAnswerId(int formNum, int showFormNum)
	{
		List<int> intList = new List<int>();

		ListRandom.InitRandom(formNum);
		
		for (int i = 0; i < showFormNum; ++i)
		{
			int id = ListRandom.GetRandomId();
			intList.Add(id);
		}

		// Sorting lets the ascending skip loops in AddOnForm pass consecutive hint slots such as 0
		// and 1 in a single pass.
		intList.Sort();

		return intList;
	}

	/**
	 * 答えを取れらえる
	 */
	private List<string> GetAnswerList(int formNum)
	{
		List<string> sourceList;
		// 問題の作成
		if (mQuiz.typeId == AppManager.QuizType.Order)
		{
			string[] splitedArray = mQuiz.answer.Split(';');

			sourceList  = new List<string>(splitedArray);	
		}
		else
		{
			sourceList = new List<string>(AppManager.GetGroup(mQuiz.choiceId));
		}

		// Picks a run of formNum consecutive entries; the exclusive upper bound keeps the run
		// inside the list, e.g. 6 entries and 4 slots gives a start of 0, 1 or 2. OrderBottom reads
		// the same run from the end backwards.
		int sortedId = UnityEngine.Random.Range(0, sourceList.Count - formNum + 1);
		int startId;
		int dir;
		if (mQuiz.typeId == AppManager.QuizType.OrderBottom)
		{
			// For example, 6 entries with sortedId 1 give startId 4, and the run reads entries 4,
			// 3, 2, 1.
			startId = sourceList.Count - 1 - sortedId;
			dir = -1;
		}
		else
		{
			startId = sortedId;
			dir = 1;
		}

		int checkId = startId;
		List<string> formValueList = new List<string>();


		for (int i = 0; i < formNum; ++i)
		{
			formValueList.Add(sourceList[checkId]);
			Debug.Log(sourceList[checkId]);
			checkId += dir;
		}

		return formValueList;
	}

	/**
	 * 選択肢を作る
	 */
	private void SetChoice()
	{
		int levelId = AppManager.GetQuizLevel();
		SetParamsForLevel(levelId);

		// 答えまでの文章
		mAnswerWordList = GetAnswerList(FORM_NUM);

		mHintFormIndexes = ChooseShowAnswerId(FORM_NUM, mHintFormNum);

		// 表示順
		List<int> showOrder = new List<int>();
		for (int i = 0; i < FORM_NUM; ++i)
		{
			showOrder.Add(i);
		}

		showOrder.Shuffle();

		mButtonIdListAsAnswer.Clear();
        for (int i = 0; i < FORM_NUM; ++i)
        {
            mButtonIdListAsAnswer.Add(0);
        }

		// label
		for (int i = 0; i < FORM_NUM; ++i)
		{
			int selectButtonId = showOrder[i];
			
			// For example, if showOrder is [2, 0, 3, 1], button 0 shows word 2, so the key gets
			// slot 2 set to button 0.
			mButtonIdListAsAnswer[selectButtonId] = i;


			Transform textTransform = mButtons[i].transform.Find("Text");
			Text text = textTransform.GetComponent<Text>();
			text.text = mAnswerWordList[selectButtonId];
		}

		// フォーム側のヒント
		for (int i = 0; i < mHintFormIndexes.Count; ++i)
		{
			int showWordsPos = mHintFormIndexes[i];
			int buttonIdAsAnswer = mButtonIdListAsAnswer[showWordsPos];
			// A hint slot shows the letter of the button holding the word that belongs there.
			mFormTexts[showWordsPos].text = BUTTON_LETTERS[buttonIdAsAnswer];
		}
	}

	/**
	 * 選択した答えをチェック
	 */
	private void CheckChoice()
	{
		bool isCorrect = true;

		for (int i = 0, max_i = mChoicedButtonIdList.Count; i < max_i; ++i)
		{
			int choicedId = mChoicedButtonIdList[i];
			// Entries are compared slot by slot, and the first mismatch decides.
			int answerId = mButtonIdListAsAnswer[i];

			if (choicedId != answerId)
			{
				isCorrect = false;
				break;
			}
        }

		// A partial list fails even when its prefix matches the key.
		if (mChoicedButtonIdList.Count < FORM_NUM)
		{
			isCorrect = false;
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
		// ラベル
		for (int i = 0; i < FORM_NUM; ++i)
		{
			// Hint letters are cleared here too; SetChoice writes them again for the next quiz.
			mFormTexts[i].text = String.Empty;
		}


		// ボタン配置
		for (int i = 0; i < BUTTON_NUM; ++i)
		{
			mButtons[i].interactable = true;
			mButtons[i].gameObject.GetComponent<Image>().color = Color.white;
		}

		mChoicedButtonIdList.Clear();
		mCurrentFormPos = 0;
	}

	/**
	 * フォームに追加
	 */
	private void AddOnForm(int buttonId)
	{
		// The clear button is enabled before the full-form check, so tapping with every slot
		// filled still enables it.
		mClearButton.interactable = true;

		if (mCurrentFormPos >= FORM_NUM)
		{
			return;
		}

		mButtons[buttonId].interactable = false;
		mButtons[buttonId].gameObject.GetComponent<Image>().color = GetPressedColor();

		// ヒント分
		for (int i = 0; i < mHintFormNum; ++i)
		{
			if (mCurrentFormPos == mHintFormIndexes[i])
			{
				int choicedButtonId = mButtonIdListAsAnswer[mCurrentFormPos];
				mChoicedButtonIdList.Add(choicedButtonId);
				mCurrentFormPos += 1;
			}
		}

		// フォームに格納
		mFormTexts[mCurrentFormPos].text = BUTTON_LETTERS[buttonId];
		mChoicedButtonIdList.Add(buttonId);
		mCurrentFormPos += 1;

		// ヒント分
		for (int i = 0; i < mHintFormNum; ++i)
		{
			if (mCurrentFormPos == mHintFormIndexes[i])
			{
				int choicedButtonId = mButtonIdListAsAnswer[mCurrentFormPos];
				mChoicedButtonIdList.Add(choicedButtonId);
				mCurrentFormPos += 1;
			}
		}

		if (mCurrentFormPos >= FORM_NUM)
		{
			// After the skips the position never exceeds the slot count, and the early return
			// above relies on that.
			mCurrentFormPos = FORM_NUM;
		}
	}

	/**
	 * フォームから外す
	 */
	private void RemoveOffForm()
	{
		Debug.Log("mCurrentFormPos = " + mCurrentFormPos);
		if (mCurrentFormPos < 1)
		{
			return;
		}
		
		// ヒント分
		for (int i = mHintFormNum - 1; i >= 0; --i)
		{
			if (mCurrentFormPos == mHintFormIndexes[i] + 1)
			{
				mChoicedButtonIdList.RemoveAt(mCurrentFormPos - 1);
				mCurrentFormPos -= 1;
			}
		}

		// フォームから外す
		int choicedId = mChoicedButtonIdList[mCurrentFormPos - 1];
		mButtons[choicedId].interactable = true;
		mButtons[choicedId].gameObject.GetComponent<Image>().color = Color.white;
		mFormTexts[mCurrentFormPos - 1].text = String.Empty;
		mChoicedButtonIdList.RemoveAt(mCurrentFormPos - 1);
		mCurrentFormPos -= 1;

		// ヒント分
		for (int i = mHintFormNum - 1; i >= 0; --i)
		{
			if (mCurrentFormPos == mHintFormIndexes[i] + 1)
			{
				mChoicedButtonIdList.RemoveAt(mCurrentFormPos - 1);
				mCurrentFormPos -= 1;
			}
		}

		// 先頭にいったら終わり
		if (mCurrentFormPos < 1){
			mCurrentFormPos = 0;
			mClearButton.interactable = false;
		}
	}

	public void OpenedUI()
	{
        // Buttons whose words are already shown as hints are locked, so they cannot be placed a
        // second time.
        for (int i = 0; i < mHintFormIndexes.Count; ++i)
        {
            int showWordsPos = mHintFormIndexes[i];
            int buttonIdAsAnswer = mButtonIdListAsAnswer[showWordsPos];
            mButtons[buttonIdAsAnswer].interactable = false;
            mButtons[buttonIdAsAnswer].gameObject.GetComponent<Image>().color = GetPressedColor();
        }
	}
}
