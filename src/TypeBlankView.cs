/*
 * Runs a fill-in-the-blank letter quiz. SetChoice splits the answer's letter positions into ones
 * revealed up front and blank ones the player must spell, then labels the letter buttons with the
 * blank letters plus random decoys. Each button press writes its letter into the next form slot
 * and locks that button, Clear undoes the last press, and OK compares the typed letters with the
 * blank letters in position order. The typed string, the slot texts and mChoicedButtonIdList grow
 * and shrink together, one entry per press, while each button label is one character. StartChoice
 * runs SetChoice before OpenUI, and FinishChoice resets the choice state before closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

using UnityEngine.UI;

public class TypeBlankView : TypeBaseView
{
	/// <summary>
	/// Every one of the 18 buttons is wired in Awake; SetChoice shows either all of them or only
	/// the first BUTTON_SMALL_NUM.
	/// </summary>
	const int BUTTON_NUM = 18;
	const int BUTTON_SMALL_NUM = 12;
	/// <summary>
	/// Number of form slots (Blank1 to Blank8), which bounds the answer length the form can hold.
	/// </summary>
	const int LETTER_NUM = 8;

	/// <summary>
	/// Count of answer letters revealed up front, read from column 0 of the level table.
	/// </summary>
	int mShowFormNum;
	GameObject mFormObj;

	string mChoicedText = string.Empty;
	/// <summary>
	/// The blank letters in position order; the typed string must match it exactly.
	/// </summary>
	string mAnswerText = string.Empty;
	/// <summary>
	/// Button ids in press order, so Clear can re-enable the button behind the last typed letter.
	/// </summary>
	List<int> mChoicedButtonIdList = new List<int>();
	/// <summary>
	/// Letter positions split into blanks and revealed ones; SetChoice sorts each ascending.
	/// </summary>
	List<int> mBlankFormList = new List<int>();
	List<int> mShowFormList = new List<int>();
	int mButtonNum = BUTTON_NUM;

    List<Image> mFormImages = new List<Image>();
	List<Text> mFormTexts = new List<Text>();
    
	void Awake()
    {
		InitButtons(BUTTON_NUM);

		mFormObj = transform.Find("FormImage/Form").gameObject;

		for (int i = 0; i < BUTTON_NUM; i++)
        {
			// Copies the index so each handler reads its own button, because the lambda would
			// otherwise share the single loop variable i.
			int buttonId = i;
            mButtons[i].OnClickAsObservable().Subscribe(_ =>
                {
					// Presses are ignored once as many letters are typed as there are blanks.
					if (mChoicedText.Length < mAnswerText.Length) {
					string text = mButtons[buttonId].transform.Find ("Text").GetComponent<Text> ().text;
					// The slot index is the count typed so far, so the first press fills slot 0.
					// Revealed letters sit after the blanks, from index mBlankFormList.Count
					// upward.
					int id = mChoicedText.Length;
					mFormTexts [id].text = text;
					mChoicedText += text;

						// Locking the button allows one press per button until Clear or
						// ResetChoice unlocks it.
						mButtons[buttonId].interactable = false;
						mButtons[buttonId].gameObject.GetComponent<Image>().color = GetPressedColor();

						mChoicedButtonIdList.Add(buttonId);
					}
                });
        }
        
		for (int i = 0; i < LETTER_NUM; i++) {
			string path = "FormImage/Form/Blank" + (i + 1).ToString ();
			Image image = transform.Find (path) . GetComponent<Image> ();
			mFormImages.Add (image);
			path = "FormImage/Form/Blank" + (i + 1).ToString () + "/Text";
			Text text = transform.Find (path) . GetComponent<Text> ();
			text.text = string.Empty;
			mFormTexts.Add (text);
		}

        mOkButton.OnClickAsObservable().Subscribe(_ =>
        {
            EnableButtons(false);
            CheckChoice(mChoicedText);
        });

        mClearButton.OnClickAsObservable().Subscribe(_ =>
        {
			// Clear removes only the last letter, and does nothing when nothing is typed.
			if (0 < mChoicedText.Length) {
				int id = mChoicedText.Length - 1;
				mFormTexts [id].text = string.Empty;
				mChoicedText = mChoicedText.Remove(id, 1);

				// The character index id doubles as the list index, which holds while every button
				// label is one character.
				int buttonId = mChoicedButtonIdList [id];
				mButtons [buttonId].interactable = true;
				mButtons [buttonId].gameObject.GetComponent<Image> ().color = Color.white;

				mChoicedButtonIdList.RemoveAt (id);
			}
        });

        mPassButton.OnClickAsObservable().Subscribe(_ =>
        {
            Pass();
        });
		
		// All slots start hidden, and ClosedUI hides them again.
		HideFormBlank ();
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
	}
	
	protected override void CloseUI()
	{
		CloseButtons();
	}

	public override void ClosedUI()
	{
		HideFormBlank ();
		gameObject.SetActive(false);
	}

	void SetParamsForLevel(int levelId)
	{
		// One row per level, but only column 0 (letters revealed) and column 3 (nonzero picks the
		// 12-button layout) are read. For example, level 0 reveals 1 letter on 12 buttons, and
		// level 2 reveals none on 18.
		int[ , ] LEVELS = new int[ , ] {
			{1, 1, 100, 1},
			{0, 0, 100, 1},
			{0, 0, 100, 0},
			{0, 0, 100, 0},
			{0, 0, 100, 0},
			{0, 0, 100, 0}
		};

		mShowFormNum = LEVELS [levelId, 0];
		if (LEVELS [levelId, 3] == 0) {
			mButtonNum = BUTTON_NUM;
		} else {
			mButtonNum = BUTTON_SMALL_NUM;
		}
	}

	void SetChoice() {
		SetParamsForLevel (AppManager.GetQuizLevel());

		List<int> tmpNumList = new List<int> ();
		List<string> tmpLetterList = new List<string> ();
		// One entry per answer character; the positions index tmpLetterList.
		for (int i = 0; i < mQuiz.answer.Length; i++) {
			tmpNumList.Add (i);
			tmpLetterList.Add (mQuiz.answer.Substring (i, 1));
		}

		// For example, answer "ABCDE" at level 0 with shuffled positions [3,0,4,1,2] puts 3 in
		// mShowFormList and 0,1,2,4 in mBlankFormList. That makes mAnswerText "ABCE", and slot 4
		// shows "D".
		tmpNumList.Shuffle ();
		mBlankFormList.Clear ();
		mShowFormList.Clear ();
		for (int i = 0; i < tmpNumList.Count; i++) {
			if (i < mShowFormNum) {
				mShowFormList.Add (tmpNumList [i]);
			} else {
				mBlankFormList.Add (tmpNumList [i]);
			}
		}
		mBlankFormList.Sort ();
		mShowFormList.Sort ();

		mAnswerText = string.Empty;
		for (int i = 0; i < mBlankFormList.Count; i++) {
			int id = mBlankFormList [i];
			mAnswerText += tmpLetterList [id];
		}
		for (int i = 0; i < mShowFormList.Count; i++) {
			int id = mShowFormList [i];
			mFormTexts[mBlankFormList.Count + i].text		= tmpLetterList [id];
		}

		// The decoy pool is the app's letter list minus one occurrence of each answer letter.
		List<string> letterNumList = new List<string> (AppManager.randomLetterList);
		foreach (string text in tmpLetterList) {
			letterNumList.Remove (text);
		}
		List<string> buttonLetterList = new List<string> ();
		for (int i = 0; i < mBlankFormList.Count; i++) {
			int id = mBlankFormList [i];
			buttonLetterList.Add (tmpLetterList [id]);
		}
		// Each pick leaves the pool so decoys don't repeat; the pool must hold at least mButtonNum
		// minus the blank count.
		for (int i = buttonLetterList.Count; i < mButtonNum; i++) {
			int n = UnityEngine.Random.Range (0, letterNumList.Count);
			string one = letterNumList [n];
			buttonLetterList.Add (one);
			letterNumList.Remove (one);
		}
		buttonLetterList.Shuffle ();

		// Only the first mButtonNum buttons get labels, and the loop below hides the rest.
		for (int i = 0; i < mButtonNum; i++) {
			mButtons [i]. transform.Find ("Text"). GetComponent<Text>() .text = buttonLetterList [i];
		}
		for (int i = 0; i < BUTTON_NUM; i++) {
			mButtons [i].gameObject.SetActive (i < mButtonNum);
		}
	}

	void CheckChoice(string text)
	{
		// An exact, case-sensitive comparison of the typed letters against the blanks in position
		// order.
		if (text == mAnswerText) {
            if (onCorrect != null)
            {
                onCorrect();
            }
		} else {
            if (onWrong != null)
            {
                onWrong();
            }
		}
	}

	void ResetChoice()
	{
		// Clears all 8 slots and all 18 buttons, whatever this round's counts were.
		for (int i = 0; i < LETTER_NUM; i++) {
			mFormTexts [i].text = string.Empty;
		}
		mChoicedText = string.Empty;
		for (int i = 0; i < BUTTON_NUM; i++)
		{
			mButtons[i].interactable = true;
			mButtons[i].gameObject.GetComponent<Image>().color = Color.white;
		}
		mChoicedButtonIdList.Clear();
	}

	void ShowFormBlank()
	{
		// For example, a 5-letter answer gives width 5*60+4*10 = 340 and initX (680-340)/2 = 170,
		// which centres the row in a 680-unit span.
		int num = mQuiz.answer.Length;

		float OBJ_WIDTH = 60;
		float OBJ_SPACE = 10;
		float width = num * OBJ_WIDTH + (num - 1) * OBJ_SPACE;
		float initX = (680f - width) / 2;

		Vector2 initPos = mFormObj.GetComponent<RectTransform> ().anchoredPosition;
		mFormObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (initX, initPos.y);

		for (int i = 0; i < LETTER_NUM; i++) {
			mFormImages [i].gameObject.SetActive (i < num);
		}

		// Slot objects keep the order used by mFormTexts (blanks first, then revealed letters),
		// but each is moved to its letter's real position in the word.
		for (int i = 0; i < mBlankFormList.Count; i++) {
			LayoutForm (i, mBlankFormList [i]);
		}
		for (int i = 0; i < mShowFormList.Count; i++) {
			LayoutForm (mBlankFormList.Count + i, mShowFormList [i]);
		}
	}

	void HideFormBlank () {
		for (int i = 0; i < LETTER_NUM; i++) {
			mFormImages [i].gameObject.SetActive (false);
		}
	}

	void LayoutForm(int objIndex, int layoutIndex)
	{
		float OBJ_WIDTH = 60;
		float OBJ_SPACE = 10;
		// For example, position 3 lands at x = 70*3 = 210 inside the form.
		float x = (OBJ_WIDTH + OBJ_SPACE) * layoutIndex;
		Vector2 pos = mFormImages [objIndex].GetComponent<RectTransform> ().anchoredPosition;
		mFormImages [objIndex].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (x, pos.y);
	}
}
