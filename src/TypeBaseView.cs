/*
 * Abstract base for quiz answer views, built on Unity UI. A subclass receives its quiz through
 * InitWithQuiz, finds its answer buttons with InitButtons, and implements the choice start and
 * finish plus UI reset, open and close. The base class animates the numbered buttons and the pass,
 * OK and clear buttons in and out, enables or blanks them, and handles passing. Passing uses the
 * shared remaining-pass count in AppManager and tells the owner through onPass; onCorrect and
 * onWrong are the owner's hooks for the other outcomes.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Text.RegularExpressions;

public abstract class TypeBaseView : MonoBehaviour {

    /// <summary>
    /// Callbacks the owning screen sets. Each one may be null, so invoke it only after a check.
    /// </summary>
    public delegate void TypeViewDelegate();
    public TypeViewDelegate onCorrect;
    public TypeViewDelegate onWrong;
    public TypeViewDelegate onPass;

	protected AppManager.Quiz 	mQuiz;
	protected Button  	mPassButton;  // パスボタン
	protected Button 	mOkButton;    // OKボタン
	protected Button 	mClearButton; // クリアボタン

	/// <summary>
	/// Filled by InitButtons in Button1..ButtonN order. Every per-button loop in this class walks
	/// this list.
	/// </summary>
	protected List<Button> mButtons = new List<Button>();

	protected const int MAX_MULT_ANSWER_NUM = 4;

	// 初期化
	public virtual void InitWithQuiz(AppManager.Quiz quiz) {
		// Must be called before GetQuestionText or GetAnswerText, which read the stored quiz.
		mQuiz = quiz;
	}

	// View初期化
	public abstract void StartChoice();
    public abstract void FinishChoice();

	// 設問UIを閉じる
	public virtual void ClosedUI()  {
		// Hides the whole view at once, unlike CloseUI, which each subclass defines.
		gameObject.SetActive(false);
	}

	// UIのリセット
	abstract protected void ResetUI();

	// UI開ける
    abstract protected void OpenUI();

	// UI閉じる
	abstract protected void CloseUI();

	// 問題文取得
	public virtual string GetQuestionText() {
		string str = mQuiz.question;
        // Replaces each whitespace character, newlines included, with one full-width space, so the
        // text length stays the same.
        str = Regex.Replace(str, @"\s", "　");
		return str;
	}

	// 解答取得
	public virtual string GetAnswerText() {
        string str = mQuiz.answer;
        str = Regex.Replace(str, @"\s", "　");
        return str;
	}

    //UIの初期化
    protected void InitButtons(int num)
    {
		Debug.Log ("----" + this.gameObject.name);
        // Adds to the list without clearing it, so calling this again appends a second set. Each
        // child Button1..ButtonN must exist, or GetComponent fails on the null Find result.
        for (int i = 0; i < num; i++)
        {
            string str = "Button" + (i + 1);
            Button btn = transform.Find(str).GetComponent<Button>();
			mButtons.Add(btn);
        }
        
        // The pass, OK and clear buttons must be direct children with these exact names.
        mPassButton = transform.Find("PassButton").GetComponent<Button>();
        mOkButton = transform.Find("OkButton").GetComponent<Button>();
        mClearButton = transform.Find("ClearButton").GetComponent<Button>();
    }

    //ボタンの配置再設定(sp対応修正)
    public void ReLayoutButtons()
    {
        // Disables the GAui component on each bottom button before moving it.
        mPassButton.gameObject.GetComponent<GAui>().enabled = false;
        mOkButton.gameObject.GetComponent<GAui>().enabled = false;
        mClearButton.gameObject.GetComponent<GAui>().enabled = false;
        
        // Each call raises the three buttons by 24 more units, so two calls move them 48.
        float moveOffset = 24f;
        
        Vector2 pos = mPassButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
        pos.y += moveOffset;
        mPassButton.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        
        pos = mOkButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
        pos.y += moveOffset;
        mOkButton.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        
        pos = mClearButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
        pos.y += moveOffset;
        mClearButton.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
    }
    
    public void OpenButtons()
    {
        // Animates every answer button and the three control buttons into view.
        for (int button = 0; button < mButtons.Count; button++)
        {
            GUIAnimSystem.Instance.MoveIn(mButtons[button].gameObject.transform, true);
        }
        
        GUIAnimSystem.Instance.MoveIn(mPassButton.transform, true);
        GUIAnimSystem.Instance.MoveIn(mOkButton.transform, true);
        GUIAnimSystem.Instance.MoveIn(mClearButton.transform, true);

        //デバッグモード以外ならPassの有効/無効を通常制御
        if (!DebugSettings.debugQuiz)
        {
            //残機0なら
            if (AppManager.answerPassRemainCount == 0)
            {
                // With no passes left, the pass button is disabled and grayed. In debug quiz mode,
                // its current state is left as it is.
                mPassButton.interactable = false;
                mPassButton.gameObject.GetComponent<Image>().color = Color.gray;
            }
            else
            {
                mPassButton.interactable = true;
                mPassButton.gameObject.GetComponent<Image>().color = Color.white;
            }
        }
    }
    
    public void CloseButtons()
    {
        for (int button = 0; button < mButtons.Count; button++)
        {
            GUIAnimSystem.Instance.MoveOut(mButtons[button].gameObject.transform, true);
        }
        
		GUIAnimSystem.Instance.MoveOut(mPassButton.transform, true);
		GUIAnimSystem.Instance.MoveOut(mOkButton.transform, true);
		GUIAnimSystem.Instance.MoveOut(mClearButton.transform, true);
    }

	// ボタンが有効か無効
	public void EnableButtons(bool isEnable) {
		// Affects only the numbered answer buttons, not pass, OK or clear.
		for(int button = 0; button < mButtons.Count; button++) {
			mButtons[button].interactable = isEnable;
		}
	}

	// ボタンをクリア
	public void ResetButtons() {
		for(int button = 0; button < mButtons.Count; button++) {
			// Blanks the label only on buttons that have a child named Text; other buttons are
			// skipped.
			if (mButtons [button].transform.Find ("Text")) {
				mButtons [button].transform.Find ("Text").GetComponent<Text> ().text = "";
			}
		}
	}

	// パス処理
	public void Pass() {
		// Uses up one pass and adds to the used count even when none remain, because the remaining
		// count is clamped back to 0 below. For example, 1 remaining becomes 0 and the button is
		// disabled, but its color is not grayed here.
		AppManager.answerPassRemainCount--;
		if (AppManager.answerPassRemainCount <= 0)
		{
			AppManager.answerPassRemainCount = 0;
			mPassButton.interactable = false;
		}
		AppManager.answerPassCount++;

        // Tells the owner about the pass after the counts are updated, so the handler sees the new
        // values.
        if(onPass != null)
        {
            onPass.Invoke();
        }
    }

    //押された時のボタンカラー取得
    protected Color GetPressedColor()
    {
        Color pressed;
        // Falls back to gray if the fixed color string cannot be parsed.
        if (!ColorUtility.TryParseHtmlString("#99E5E5", out pressed))
        {
            pressed = Color.gray;
        }

        return pressed;
    }
}
