/*
 * Runs one quiz session in this scene: a fixed number of steps, each shown by a view chosen by the
 * quiz's scene type, with a countdown timer, lives and passes. After Start, each step runs
 * StartQuiz, waits one second, animates the question text, then enables the choices and the timer
 * coroutine. The view's correct, wrong or pass callback (or a timeout, which counts as wrong)
 * updates counters and the log, then opens the answer overlay. The Next button either ends the
 * overlay or opens game over when no lives remain. OnOverlayFinished then advances the step; after
 * the last step it saves totals to LocalStorage and loads the Score scene. The file also handles
 * the ad-removal subscription purchase and sends a play log to the web API when leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GUIAnimator;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.Purchasing;
using System;

public class QuizViewController : MonoBehaviour {
    public GameObject canvas;
    public GameObject choiceBase;
    public GameObject[] lifeImages;
    public GameObject stepText;
    public GameObject passText;
    public GameObject questionText;
    public GameObject questionImage;
    public GameObject timeLimitFillImage;
    public GameObject timeLimitText;
    public GameObject[] sceneTypeViews;
    public GameObject overlay;
    public GameObject overlayBg;
    public GameObject overlayImage;
    public GameObject popup;
    public GameObject popupText;
    public GameObject gameOver;
    public GameObject networkPopup;

    [SerializeField] private SubscriptionPopupPresenter subscriptionPopup;
    [SerializeField] private Button subscriptionPopupButton;
    [SerializeField] private Button gameOverSubscriptionPopupButton;
    [SerializeField] private PurchasingPopup purchasingIndicator;

    public AudioClip correctSE;
    public AudioClip wrongSE;
    public AudioClip gameOverSE;
    public AudioClip continueSE;
    public AudioClip questionSE;

    private AppManager.Quiz mQuiz;
    private int mStepNum;
    private int mCurrentStepId;
    private const int CHOICE_BUTTON_NUM = 4;
    private const string WRONG_CHOICE = "";
    /// <summary>
    /// Points earned per correct answer, indexed by AppManager.GetQuizLevel(), so the level must be
    /// in 0..5.
    /// </summary>
    private static int[] PLUS_POINT_OF_LEVEL = { 2, 4, 6, 10, 6, 10 };
    /// <summary>
    /// Passes allowed per session, indexed by level. ResetPass restores this count at the start and
    /// after each continue.
    /// </summary>
    private static int[] PASS_COUNT_OF_LEVEL = { 3, 3, 2, 1, 2, 1 };
    /// <summary>
    /// Base seconds per question, indexed by (int)sceneTypeId, so the entry order must follow the
    /// QuizSceneType values. StartQuiz shortens these on levels 3 and 5.
    /// </summary>
    private static int[] CHOICE_LIMIT_TIME = {
        10, //選択
        10, //テキスト入力
        20, //複数選択
        30, //複数選択＋補助
        10, //写真選択(4)
        20, //写真選択(8)
        10, //文字並び替え
        10  //穴埋め
    };
    /// <summary>
    /// Limit for the current question after level scaling. It is the denominator of the timer fill.
    /// </summary>
    private float mChoiceLimitTime;
    private Coroutine mChoiceTimeLimitCoroutine;
    /// <summary>
    /// Seconds left on the current question. It counts down to 0 in ChoiceTimeLimitCoroutine.
    /// </summary>
    private float mCurrentChoiceTime;
    private const int LIFE_NUM = 3;
    /// <summary>
    /// Stays within 0..LIFE_NUM and is also used as the index into lifeImages when a life is lost.
    /// </summary>
    private int mLifeCount = LIFE_NUM;

    /// <summary>
    /// Number of continues used this session, sent as the second field of the web log.
    /// </summary>
    private int mLogRewardCount;

    private class LogData {
        public int quizId;
        public int typeId;
        public int result;
    }
    /// <summary>
    /// One entry per answered step, in answer order. It is sent in WebApiLog when the scene is
    /// left.
    /// </summary>
    private List<LogData> mLogList = new List<LogData>();

    private IAPModel iapModel = new IAPModel();
    private ContinuePointModel continuePointModel = new ContinuePointModel();

    private enum PopupType {
        TrueFalse,
        GameOver
    }

    /// <summary>
    /// Delay before the overlay on image quizzes, so the answer image shown by ShowAnswerImage is
    /// visible first.
    /// </summary>
    private float startOverlayDelayTime = 0.25f;


    /// <summary>
    /// Banners are deleted when the app goes to the background, but only while the user is
    /// subscribed.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            DeleteAdsWhenSubscribing();
        }
    }

    /// <summary>
    /// SetupTypeViews activates every view while wiring its callbacks; Start deactivates them again
    /// before the first quiz is shown.
    /// </summary>
    void Awake() {
        GUIAnimSystem.Instance.m_GUISpeed = 6.0f;

        AppManager.InitQuiz();
        questionText.GetComponent<TextAnim>().onAnimFinished = OnQuestionTextAnimFinished;
        AwakeOverlay();
        AwakeGameOver();
        ResetLife();
        ResetPass();

        SetupTypeViews();
    }

    /// <summary>
    /// mStepNum must be read before StartQuiz, because InitUI prints it in the step text and
    /// OnOverlayFinished compares against it.
    /// </summary>
    void Start() {
        DeleteAdsWhenSubscribing();

        DisableTypeViews();

        mStepNum = AppManager.GetQuizStepNum();
        StartQuiz();

        SetupUIButtons();
        SetupEvents();
    }

    /// <summary>
    /// ThrottleFirst ignores repeated taps within AppConfig.buttonThrottleTime. Both buttons hide
    /// the double banner and open the same popup.
    /// </summary>
    private void SetupUIButtons() {
        subscriptionPopupButton.OnClickAsObservable()
            .ThrottleFirst(AppConfig.buttonThrottleTime)
            .Subscribe(_ => {
                AdZucks.HideDoubleBanner();
                OpenSubscriptionPopup();
            });
        gameOverSubscriptionPopupButton.OnClickAsObservable()
            .ThrottleFirst(AppConfig.buttonThrottleTime)
            .Subscribe(_ => {
                AdZucks.HideDoubleBanner();
                OpenSubscriptionPopup();
            });
    }

    /// <summary>
    /// The popup gets the product's validity and price from IAPModel so it can show or disable the
    /// purchase.
    /// </summary>
    private void OpenSubscriptionPopup() {
        AdZucks.HideRectangle();

        bool isValidProduct = iapModel.IsValidProduct("sub_no_ad_and_gift_week");
        string price = iapModel.GetProductPrice("sub_no_ad_and_gift_week");
        subscriptionPopup.Open(isValidProduct, price);
    }

    /// <summary>
    /// Assigns static IAPManager callbacks, which replaces any handlers set earlier. The restore
    /// handlers are cleared.
    /// </summary>
    private void SetupEvents() {
        subscriptionPopup.onDoneButtonTapped = () => {
            purchasingIndicator.Open();
            IAPManager.Instance.Buy("sub_no_ad_and_gift_week");
        };
        subscriptionPopup.onClosed = () => {
            AdZucks.ShowDoubleBanner();
            if (!AppUtils.IsDeviceScreen4Inch()) {
                AdZucks.ShowRectangle();
            }
            DeleteAdsWhenSubscribing();
        };

        // On success the user is marked as subscribed, the subscribe button is disabled, 10
        // continue points are added, and the login bonus popup is shown one second later.
        IAPManager.onPurchaseSucceeded = (Product product) => {
            Debug.Log("========== IAP: QuizViewController:onPurchaseSucceeded");

            iapModel.SetSubscribing(true);
            purchasingIndicator.Close();
            subscriptionPopupButton.interactable = false;
            subscriptionPopup.Close();

            int REWARD_POINT = 10;
            continuePointModel.AddPoint(REWARD_POINT);

            Observable.Return(Unit.Default)
                .Delay(TimeSpan.FromMilliseconds(1000))
                .Subscribe(_ => {
                    Popup.ShowLoginBonusPopup(canvas, true);
                });
        };

        // On failure the indicator closes, the error for the reason is shown, and the popup UI is
        // enabled again so the user can retry.
        IAPManager.onPurchaseFailed = (Product product, PurchaseFailureReason reason) => {
            Debug.Log("========== IAP: QuizViewController:onPurchaseFailed");

            purchasingIndicator.Close();
            IAPManager.Instance.ShowErrorPopup(reason);
            subscriptionPopup.EnableUI(true);
        };

        IAPManager.onRestoreSucceeded = null;
        IAPManager.onRestoreFailed = null;
    }

    /// <summary>
    /// The sceneTypeViews array is indexed by the enum value, so its order in the inspector must
    /// follow QuizSceneType.
    /// </summary>
    private TypeBaseView GetSceneTypeView(AppManager.QuizSceneType sceneTypeId) {
        return sceneTypeViews[(int)sceneTypeId].GetComponent<TypeBaseView>();
    }

    private void SetupTypeViews() {
        EnableTypeViews();
        foreach(GameObject view in sceneTypeViews) {
            view.GetComponent<TypeBaseView>().onCorrect = OnChoiceCorrect;
            view.GetComponent<TypeBaseView>().onWrong = OnChoiceWrong;
            view.GetComponent<TypeBaseView>().onPass = OnChoicePass;
        }
    }

    private void EnableTypeViews() {
        foreach(GameObject view in sceneTypeViews) {
            view.SetActive(true);
        }
    }

    private void DisableTypeViews() {
        foreach(GameObject view in sceneTypeViews) {
            view.SetActive(false);
        }
    }

    /// <summary>
    /// The timer is stopped first so the countdown cannot later call OnChoiceWrong for a question
    /// that is already answered.
    /// </summary>
    private void OnChoiceCorrect() {
        StopCoroutine(mChoiceTimeLimitCoroutine);

        if (IsImageQuiz()) {
            questionImage.GetComponent<QuizImage>().ShowAnswerImage();
        }
        SetOverlayImage("seikai001");
        if (SoundManager.Instance.IsPlaySe()) {
            GetComponent<AudioSource>().PlayOneShot(correctSE);
        }
        AppManager.answerCorrectCount++;
        LogStep(1);

        // The overlay appears after 0.25 seconds for image quizzes and in the same frame
        // otherwise.
        float delay = IsImageQuiz() ? startOverlayDelayTime : 0.0f;
        Observable.Return(Unit.Default)
            .Delay(TimeSpan.FromSeconds(delay))
            .Subscribe(_ => {
                BeginOverlay();
            });
    }

    /// <summary>
    /// This is also called when the timer runs out. A life is removed here, but game over is only
    /// decided when Next is pressed.
    /// </summary>
    private void OnChoiceWrong() {
        StopCoroutine(mChoiceTimeLimitCoroutine);

        if (IsImageQuiz()) {
            questionImage.GetComponent<QuizImage>().ShowAnswerImage();
        }

        SetOverlayImage("huseikai001");
        if (SoundManager.Instance.IsPlaySe()) {
            GetComponent<AudioSource>().PlayOneShot(wrongSE);
        }
        AppManager.answerIncorrectCount++;
        RemoveLife();
        LogStep(0);

        float delay = IsImageQuiz() ? startOverlayDelayTime : 0.0f;
        Observable.Return(Unit.Default)
            .Delay(TimeSpan.FromSeconds(delay))
            .Subscribe(_ => {
                BeginOverlay();
            });
    }

    /// <summary>
    /// Passing shows no overlay image, costs no life, and is logged with result 2. The label is
    /// refreshed from AppManager.answerPassRemainCount.
    /// </summary>
    private void OnChoicePass() {
        StopCoroutine(mChoiceTimeLimitCoroutine);

        if (IsImageQuiz()) {
            questionImage.GetComponent<QuizImage>().ShowAnswerImage();
        }

        SetOverlayImage("");
        UpdatePassUI();
        LogStep(2);

        float delay = IsImageQuiz() ? startOverlayDelayTime : 0.0f;
        Observable.Return(Unit.Default)
            .Delay(TimeSpan.FromSeconds(delay))
            .Subscribe(_ => {
                BeginOverlay();
            });
    }

    /// <summary>
    /// From the second step on, the previous quiz's view is finished before mQuiz is replaced.
    /// mCurrentStepId is 0 only on the first step.
    /// </summary>
    private void StartQuiz() {
        if (0 < mCurrentStepId) {
            GetSceneTypeView(mQuiz.sceneTypeId).FinishChoice();
        }

        mQuiz = AppManager.GetQuiz();

        mChoiceLimitTime = CHOICE_LIMIT_TIME[(int)mQuiz.sceneTypeId];
        // On levels 3 and 5, Blank and Order questions get two thirds of the base time (10 s
        // becomes about 6.67 s) and other types get half (20 s becomes 10 s).
        if (AppManager.GetQuizLevel() == 3 ||
            AppManager.GetQuizLevel() == 5) {
            if (mQuiz.sceneTypeId == AppManager.QuizSceneType.Blank ||
                mQuiz.sceneTypeId == AppManager.QuizSceneType.Order) {
                mChoiceLimitTime *= 2.0f / 3.0f;
            }
            else {
                mChoiceLimitTime /= 2.0f;
            }
        }

        // InitUI resets the countdown to mChoiceLimitTime, so it must run after the scaling above.
        InitUI(mQuiz, mCurrentStepId);

        GetSceneTypeView(mQuiz.sceneTypeId).InitWithQuiz(mQuiz);

        if (SoundManager.Instance.IsPlaySe()) {
            GetComponent<AudioSource>().PlayOneShot(questionSE);
        }

        if(IsImageQuiz()) {
            questionImage.SetActive(true);
            questionImage.GetComponent<QuizImage>().Init(GetQuizImageType(), AppManager.GetQuizLevel(), mQuiz.questionImage, mQuiz.answerImage);
        }
        else {
            questionImage.SetActive(false);
        }

        // The question text animation starts one second later. Its finish callback enables the
        // choices.
        StartCoroutine(DelayStartCoroutine());
    }

    private IEnumerator DelayStartCoroutine() {
        yield return new WaitForSeconds(1);

        StartQuestionTextAnim();
    }

    private void StartQuestionTextAnim() {
        questionText.SetActive(true);
        string questionString = GetSceneTypeView(mQuiz.sceneTypeId).GetQuestionText();
        questionText.GetComponent<TextAnim>().StartAnim(questionString);
    }

    /// <summary>
    /// Choices and the timer start only after the question text has fully animated.
    /// </summary>
    private void OnQuestionTextAnimFinished() {
        overlay.SetActive(false);

        GetSceneTypeView(mQuiz.sceneTypeId).StartChoice();

        StartChoiceTimeLimit();
    }

    /// <summary>
    /// The handle is kept so the answer callbacks can stop this coroutine. In debug mode an
    /// automatic pass is scheduled one second later.
    /// </summary>
    private void StartChoiceTimeLimit() {
        mChoiceTimeLimitCoroutine = StartCoroutine(ChoiceTimeLimitCoroutine());

        if (DebugSettings.debugQuiz) {
            if (AppManager.GetQuizLevel() == 4) {
                Invoke("DebugQuizPass", 1.0f);
            }
            else {
                Invoke("DebugQuizPass", 1.0f);
            }
        }
    }

    /// <summary>
    /// Subtracts Time.deltaTime once per frame until time runs out. It then clamps to 0, closes the
    /// keyboard for text input, and treats the timeout as a wrong answer.
    /// </summary>
    private IEnumerator ChoiceTimeLimitCoroutine() {
        while (0 < mCurrentChoiceTime) {
            SetTimeLimitUI(mCurrentChoiceTime);
            if (IsImageQuiz()) {
                questionImage.GetComponent<QuizImage>().UpdateParams(mChoiceLimitTime, mCurrentChoiceTime);
            }
            mCurrentChoiceTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        mCurrentChoiceTime = 0;
        SetTimeLimitUI(mCurrentChoiceTime);

        if (mQuiz.sceneTypeId == AppManager.QuizSceneType.TextInput) {
            sceneTypeViews[(int)mQuiz.sceneTypeId].GetComponent<TypeTextInput>().CloseKeyboard();
        }

        OnChoiceWrong();
    }

    /// <summary>
    /// For example, 5 seconds left of 10 gives a fill of 0.5 and the text "5.00sec".
    /// </summary>
    private void SetTimeLimitUI(float time) {
        timeLimitFillImage.GetComponent<Image>().fillAmount = time / mChoiceLimitTime;
        timeLimitText.GetComponent<Text>().text = time.ToString("f2") + "sec";
    }


    /// <summary>
    /// The banner is swapped for a rectangle ad, except on 4-inch screens, and all of it is deleted
    /// again when subscribed.
    /// </summary>
    private void BeginOverlay() {
        overlay.SetActive(true);
        AdZucks.HideBanner();
        if (!AppUtils.IsDeviceScreen4Inch()) {
            AdZucks.ShowRectangle();
        }
        DeleteAdsWhenSubscribing();
        GUIAnimSystem.Instance.MoveIn(overlayImage.transform, true);
        GUIAnimSystem.Instance.MoveIn(overlayBg.transform, true);
    }

    /// <summary>
    /// Public, so other components can call it to show the answer text for the current quiz. In
    /// debug mode Next is pressed automatically after 2 seconds.
    /// </summary>
    public void StartPopup() {
        popupText.GetComponent<Text>().text = GetSceneTypeView(mQuiz.sceneTypeId).GetAnswerText();
        GUIAnimSystem.Instance.MoveIn(popup.transform, true);

        if (DebugSettings.debugQuiz) {
            Invoke("DebugQuizNextButtonClicked", 2.0f);
        }
    }

    public void OverlayMoveInFinished() {
        if (iapModel.IsSubscribing()) {
            subscriptionPopupButton.interactable = false;
        }
    }

    /// <summary>
    /// This only starts the move-out animations. The step advance happens in OnOverlayFinished.
    /// </summary>
    private void EndOverlay() {
        GUIAnimSystem.Instance.MoveOut(overlayImage.transform, true);
        GUIAnimSystem.Instance.MoveOut(overlayBg.transform, true);
        GUIAnimSystem.Instance.MoveOut(popup.transform, true);
    }

    /// <summary>
    /// With mStepNum 10, the tenth finished overlay makes mCurrentStepId 10, which saves points
    /// (outside debug mode) and loads Score. Earlier steps start the next quiz.
    /// </summary>
    private void OnOverlayFinished() {
        overlay.SetActive(false);
        AdZucks.HideRectangle();
        AdZucks.ShowBanner();
        DeleteAdsWhenSubscribing();

        mCurrentStepId++;
        if (mCurrentStepId == mStepNum) {
            if (!DebugSettings.debugQuiz) {
                SaveQuizPoints();
            }

            GoNextScene();
        } else {
            StartQuiz();
        }
    }

    /// <summary>
    /// Stops the BGM, and InitContinuePopup grants one continue point before the game over panel
    /// moves in.
    /// </summary>
    private void BeginGameOver() {
        SoundManager.Instance.StopBgm();
        if (SoundManager.Instance.IsPlaySe()) {
            GetComponent<AudioSource>().PlayOneShot(gameOverSE);
        }
        InitContinuePopup();
        GUIAnimSystem.Instance.MoveIn(gameOver.transform, true);
    }

    public void GameOverMoveInFinished() {
        if (iapModel.IsSubscribing()) {
            gameOverSubscriptionPopupButton.interactable = false;
        }
    }

    private void EndGameOver() {
        GUIAnimSystem.Instance.MoveOut(gameOver.transform, true);
    }

    public void OnGameOverFinished() {
        SoundManager.Instance.StartBgm();
    }


    /// <summary>
    /// The overlay starts hidden, with its x position reset to 0 and y and z kept.
    /// </summary>
    private void AwakeOverlay() {
        overlay.SetActive(false);

        RectTransform rectTransform = overlay.GetComponent<RectTransform>();
        rectTransform.localPosition = new Vector3(
            0.0f,
            rectTransform.localPosition.y,
            rectTransform.localPosition.z
        );
    }

    private void AwakeGameOver() {
        gameOver.SetActive(true);
    }

    private void MoveGameOverToOut() {
        RectTransform rectTransform = gameOver.GetComponent<RectTransform>();
        rectTransform.localPosition = new Vector3(
            rectTransform.localPosition.x,
            1500.0f,
            rectTransform.localPosition.z
        );
    }

    /// <summary>
    /// The step text is 1-based: stepId 0 of 10 shows "1 / 10". The timer display is reset to the
    /// full limit.
    /// </summary>
    private void InitUI(AppManager.Quiz quiz, int stepId) {
        questionText.GetComponent<Text>().text = string.Empty;
        stepText.GetComponent<Text>().text = (stepId + 1).ToString() + " / " + mStepNum;
        mCurrentChoiceTime = mChoiceLimitTime;
        SetTimeLimitUI(mCurrentChoiceTime);
    }

    /// <summary>
    /// An empty path hides the overlay image. Any other path loads a Sprite from Resources and
    /// resizes the image to it.
    /// </summary>
    private void SetOverlayImage(string filepath) {
        if (filepath == string.Empty) {
            overlayImage.GetComponent<Image>().enabled = false;
        } else {
            overlayImage.GetComponent<Image>().enabled = true;
            overlayImage.GetComponent<Image>().sprite = Resources.Load(filepath, typeof(Sprite)) as Sprite;
            overlayImage.GetComponent<Image>().SetNativeSize();
        }
    }

    /// <summary>
    /// The count is decremented and clamped at 0, and that index is the life just lost. Going from
    /// 3 to 2 changes lifeImages[2]; at 0 it reuses lifeImages[0].
    /// </summary>
    private void RemoveLife() {
        mLifeCount--;
        if (mLifeCount < 0) {
            mLifeCount = 0;
        }
        lifeImages[mLifeCount].GetComponent<Image>().sprite = Resources.Load("main_question_life2", typeof(Sprite)) as Sprite;
        GUIAnimSystem.Instance.MoveOut(lifeImages[mLifeCount].transform, true);
    }

    /// <summary>
    /// Restores all three life images and moves them back in.
    /// </summary>
    private void ResetLife() {
        mLifeCount = LIFE_NUM;
        for (int i = 0; i < LIFE_NUM; i++) {
            lifeImages[i].GetComponent<Image>().sprite = Resources.Load("main_question_life1", typeof(Sprite)) as Sprite;
            GUIAnimSystem.Instance.MoveIn(lifeImages[i].transform, true);
        }
    }

    /// <summary>
    /// A continue restores full lives and passes and is counted for the log.
    /// </summary>
    private void Reward() {
        if (SoundManager.Instance.IsPlaySe()) {
            GetComponent<AudioSource>().PlayOneShot(continueSE);
        }
        ResetLife();
        ResetPass();

        mLogRewardCount++;
    }

    /// <summary>
    /// Shows the remaining and maximum passes, for example "3 / 3" at level 0.
    /// </summary>
    private void UpdatePassUI() {
        string text = string.Empty;
        text += AppManager.answerPassRemainCount.ToString();
        text += " / ";
        text += PASS_COUNT_OF_LEVEL[AppManager.GetQuizLevel()].ToString();

        passText.GetComponent<Text>().text = text;
    }

    private void ResetPass() {
        AppManager.answerPassRemainCount = PASS_COUNT_OF_LEVEL[AppManager.GetQuizLevel()];
        UpdatePassUI();
    }

    /// <summary>
    /// Leaving before the end is logged as "0" (not completed), and an interstitial ad is
    /// requested.
    /// </summary>
    private void GoTopScene() {
        if (!DebugSettings.debugQuiz) {
            WebApiLog("0");
        }

        AppManager.doRequestInterstitialAd = true;
        SceneManager.LoadScene("Top");
    }

    private void GoLevelScene() {
        if (!DebugSettings.debugQuiz) {
            WebApiLog("0");
        }
        AppManager.doRequestInterstitialAd = true;
        SceneManager.LoadScene("Level");
    }

    /// <summary>
    /// Completion is logged as "1", and the current scene name is stored for the Score scene.
    /// </summary>
    private void GoNextScene() {
        if (!DebugSettings.debugQuiz) {
            WebApiLog("1");
        }

        SoundManager.Instance.StopBgm();
        AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);
        SceneManager.LoadScene("Score");
    }

    /// <summary>
    /// Points are the level rate times the correct count, doubled for a perfect run. For example,
    /// level 0 with 8 of 10 correct gives 16, and 10 of 10 gives 40.
    /// </summary>
    private void SaveQuizPoints() {
        int addPoint = PLUS_POINT_OF_LEVEL[AppManager.GetQuizLevel()];
        addPoint *= AppManager.answerCorrectCount;
        if (AppManager.answerCorrectCount == mStepNum) {
            //satei : ボーナス2倍
            addPoint *= 2;
        }

        AppManager.plusPoint = addPoint;


        int val = 0;
        string valString = string.Empty;

        // Each stored counter is read as a string (default "0"), parsed, increased and saved.
        // int.Parse throws if the stored value is not an integer.
        valString = GetComponent<LocalStorage>().LoadWithDefault("temp_plus_point", "0");
        AppManager.tempPlusPoint = int.Parse(valString);
        AppManager.tempPlusPoint += addPoint;
        GetComponent<LocalStorage>().Save("temp_plus_point", AppManager.tempPlusPoint.ToString());

        valString = GetComponent<LocalStorage>().LoadWithDefault("total_point", "0");
        AppManager.userPoint = int.Parse(valString);
        AppManager.userPoint += addPoint;
        GetComponent<LocalStorage>().Save("total_point", AppManager.userPoint.ToString());

        valString = GetComponent<LocalStorage>().LoadWithDefault("total_quiz_try_count", "0");
        val = int.Parse(valString);
        val++;
        GetComponent<LocalStorage>().Save("total_quiz_try_count", val.ToString());

        valString = GetComponent<LocalStorage>().LoadWithDefault("total_answer_correct_count", "0");
        val = int.Parse(valString);
        val += AppManager.answerCorrectCount;
        GetComponent<LocalStorage>().Save("total_answer_correct_count", val.ToString());

        valString = GetComponent<LocalStorage>().LoadWithDefault("answer_correct_count", "0");
        val = int.Parse(valString);
        val += AppManager.answerCorrectCount;
        GetComponent<LocalStorage>().Save("answer_correct_count", val.ToString());

        valString = GetComponent<LocalStorage>().LoadWithDefault("answer_incorrect_count", "0");
        val = int.Parse(valString);
        val += AppManager.answerIncorrectCount;
        GetComponent<LocalStorage>().Save("answer_incorrect_count", val.ToString());

        valString = GetComponent<LocalStorage>().LoadWithDefault("answer_pass_count", "0");
        val = int.Parse(valString);
        val += AppManager.answerPassCount;
        GetComponent<LocalStorage>().Save("answer_pass_count", val.ToString());

        // Unlocks the next level only if the stored value is not already past the current one.
        // Stored 2 at level 2 saves 3; stored 4 at level 2 changes nothing.
        valString = GetComponent<LocalStorage>().LoadWithDefault("unlocked_level_id", "0");
        val = int.Parse(valString);
        int currentLevelId = AppManager.GetQuizLevel();
        if (val <= currentLevelId) {
            currentLevelId++;
            GetComponent<LocalStorage>().Save("unlocked_level_id", currentLevelId.ToString());
        }
    }

    /// <summary>
    /// Only the 4- and 8-image scene types use the question image, the answer image and the delayed
    /// overlay.
    /// </summary>
    private bool IsImageQuiz() {
        if (mQuiz.sceneTypeId == AppManager.QuizSceneType.Multi4Image ||
            mQuiz.sceneTypeId == AppManager.QuizSceneType.Multi8Image) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The 4- and 8-image variants of each quiz type map to the same mask type. Any other type gets
    /// None.
    /// </summary>
    private QuizImage.Type GetQuizImageType() {
        if (mQuiz.typeId == AppManager.QuizType.Multi4ImageMosaic ||
            mQuiz.typeId == AppManager.QuizType.Multi8ImageMosaic) {
            return QuizImage.Type.Mosaic;
        }

        if (mQuiz.typeId == AppManager.QuizType.Multi4Image2Photo ||
            mQuiz.typeId == AppManager.QuizType.Multi8Image2Photo) {
            return QuizImage.Type.TwoPhoto;
        }

        if (mQuiz.typeId == AppManager.QuizType.Multi4ImageBarVMask ||
            mQuiz.typeId == AppManager.QuizType.Multi8ImageBarVMask) {
            return QuizImage.Type.BarVMask;
        }

        if (mQuiz.typeId == AppManager.QuizType.Multi4ImageBarHMask ||
            mQuiz.typeId == AppManager.QuizType.Multi8ImageBarHMask) {
            return QuizImage.Type.BarHMask;
        }

        if (mQuiz.typeId == AppManager.QuizType.Multi4ImageCircleMask ||
            mQuiz.typeId == AppManager.QuizType.Multi8ImageCircleMask) {
            return QuizImage.Type.CircleMask;
        }

        if (mQuiz.typeId == AppManager.QuizType.Multi4Image2BarVMask ||
            mQuiz.typeId == AppManager.QuizType.Multi8Image2BarVMask) {
            return QuizImage.Type.TwoBarVMask;
        }

        if (mQuiz.typeId == AppManager.QuizType.Multi4Image2BarHMask ||
            mQuiz.typeId == AppManager.QuizType.Multi8Image2BarHMask) {
            return QuizImage.Type.TwoBarHMask;
        }

        return QuizImage.Type.None;
    }

    /// <summary>
    /// Each game over grants one point, and continuing needs at least 3 (point / 3 &gt; 0). For
    /// example, 2 points disables continue and 3 enables it.
    /// </summary>
    private void InitContinuePopup() {
        continuePointModel.AddPoint(1);
        int point = continuePointModel.GetPoint();
        int score = point / 3;

        ContinuePopup popup = gameOver.transform.Find("Root/ContinuePopup").GetComponent<ContinuePopup>();
        if (0 < score) {
            popup.EnableContinue(point);
        }
        else {
            popup.DisableContinue(point);
        }
    }

    private void ReLayoutChoiceBase() {
        Vector2 pos = choiceBase.GetComponent<RectTransform>().anchoredPosition;
        pos.y += 17.0f;
        choiceBase.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    private void DeleteAdsWhenSubscribing() {
        if (iapModel.IsSubscribing()) {
            AdZucks.DeleteBanners();
        }
    }

    /*
     end_complete    1:正解 0:不正解
     get_reward      何問目までに連続正解したか
     level
     quiz_id
     type_id         1：選択問題 2:4択画像 3:穴埋め 4:テキスト入力
     result          1：正解 0：間違い 2：PASS
     */
    private void WebApiLog(string complete) {
        // The log is a flat comma-separated list of the three header fields followed by one triple
        // per step, for example "1,0,2,15,3,1".
        string logString = string.Empty;

        logString += complete;
        logString += ",";
        logString += mLogRewardCount.ToString();
        logString += ",";
        logString += AppManager.GetQuizLevel();
        for (int i = 0; i < mLogList.Count; i++) {
            logString += ",";
            logString += mLogList[i].quizId.ToString();
            logString += ",";
            logString += mLogList[i].typeId.ToString();
            logString += ",";
            logString += mLogList[i].result.ToString();
        }

        Debug.Log(logString);

        // The response is only logged, and errors only write the exception to the console.
        GetComponent<ApiManager>().GetLog(AppManager.userId, logString)
        .Subscribe(
            x => OnLogSuccess(x),
            ex => OnLogError(ex)
        );
    }

    private void OnLogSuccess(ResponseData data) {
        Debug.Log("WebApiLog OnSuccess");
    }

    private void OnLogError(Exception error) {
        Debug.Log("WebApiLog OnError");

        Debug.LogException(error);
    }

    /// <summary>
    /// The same thank-you popup is shown on success and on error.
    /// </summary>
    private void WebApiReportMistake(string quizId) {
        GetComponent<ApiManager>().GetReportMistake(AppManager.userId, quizId)
        .Subscribe(
            x => OnReportMistakeSuccess(x),
            ex => OnReportMistakeError(ex)
        );
    }

    private void OnReportMistakeSuccess(ResponseData data) {
        Popup.OpenYesPopup(overlay, "間違い報告ありがとうございました！", null);

        Debug.Log("WebApiReportMistake OnSuccess");

    }

    private void OnReportMistakeError(Exception error) {
        Popup.OpenYesPopup(overlay, "間違い報告ありがとうございました！", null);

        Debug.Log("WebApiReportMistake OnError");

        Debug.LogException(error);
    }


    /*
	インスペクタ
    */

    public void OnTopButtonClicked() { GoTopScene(); }
    public void OnRetryButtonClicked() { GoLevelScene(); }
    /// <summary>
    /// In debug mode the overlay always ends. Otherwise zero lives open game over instead of
    /// advancing.
    /// </summary>
    public void OnNextButtonClicked() {
        if (DebugSettings.debugQuiz) {
            EndOverlay();
            return;
        }

        if (mLifeCount == 0) {
            BeginGameOver();
        } else {
            EndOverlay();
        }
    }
    /// <summary>
    /// A continue spends 3 points, resets lives and passes, and moves the game over panel out.
    /// </summary>
    public void OnContinueButtonClicked() {
        Debug.Log("OnContinueButtonClicked");

        //リワード消費
        continuePointModel.RemovePoint(3);

        Reward();
        EndGameOver();
    }
    public void OnTextInputEndEdit() { }

    public void OnReportMistakeButtonClicked() {
        WebApiReportMistake(mQuiz.id.ToString());
    }

    /// <summary>
    /// Nothing is logged in debug mode.
    /// </summary>
    void LogStep(int result) {  // 0:Wrong 1:Correct 2:Pass
        if (!DebugSettings.debugQuiz) {
            var log = new LogData();
            log.quizId = mQuiz.id;
            log.typeId = (int)mQuiz.typeId;
            log.result = result;
            mLogList.Add(log);
        }
    }

    private void DebugQuizPass() {
        GetSceneTypeView(mQuiz.sceneTypeId).Pass();
    }

    private void DebugQuizNextButtonClicked() {
        OnNextButtonClicked();
    }
}
