/*
 * Drives the top screen of a quiz app built on Unity, with UniRx for click streams and web
 * callbacks and Unity IAP for a weekly subscription. Awake loads saved user settings and registers
 * the user if no id is stored. Start and each resume from background run the same sequence:
 * refresh the subscription state, grant the daily bonus, remove banners for subscribers, request a
 * pending interstitial and fetch election results. The IAP-initialized callback runs the
 * subscription, bonus and banner steps again, because they cannot finish before IAP is ready. The
 * once-a-day update check stores the server's quiz update id in memory, and the level button
 * compares it with the local id to decide whether quiz data must be downloaded first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class TopViewController : MonoBehaviour {

    public GameObject canvas;
    public GameObject board;
    public GameObject commentText;
    public RawImage userMemberIconImage;
    public GameObject loadingPopup;
    public GameObject networkPopup;

    [SerializeField]
    private Button rankingButton;
    [SerializeField]
    private Button rankingHistoryButton;
    [SerializeField]
    private Button userRankingButton;
    [SerializeField]
    private Button userMemberRankingButton;
    [SerializeField]
    private Button levelButton;
    [SerializeField]
    private Button userMemberButton;
    [SerializeField]
    private Button storeButton;

    /// <summary>
    /// Server quiz update id, set only by a successful update check that needs no app upgrade. It
    /// stays 0 on days the check is skipped, so HasLatestQuizId then returns true for any local id
    /// of 0 or more.
    /// </summary>
    private int mServerQuizUpdateId;
    /// <summary>
    /// Set on pause and cleared at the end of a resume, and passed to the force-quit check so it
    /// can tell a real return from background.
    /// </summary>
    private bool isAppBackground;
    private IAPModel iapModel = new IAPModel();
    private ContinuePointModel continuePointModel = new ContinuePointModel();
    private SoundModel soundModel = new SoundModel();
    private ForceAppQuit forceAppQuit = new ForceAppQuit();

    /// <summary>
    /// Unity calls this with true when the app loses focus and with false when it returns.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("applicationWillResignActive or onPause");
            isAppBackground = true;
            AppManager.doRequestInterstitialAd = true;
        }
        else
        {
            Debug.Log("applicationDidBecomeActive or onResume");
            // When the force-quit check returns true, none of the refresh steps below run, and
            // isAppBackground stays true.
            if (forceAppQuit.Run(isAppBackground, iapModel.IsSubscribing()))
            {
                return;
            }
            // Same order as in Start: the subscription state must be refreshed first, because the
            // bonus amount and banner removal both read it.
            UpdateSubscribingOfIAPModel();
            AddBonusPoint();
            DeleteAdsWhenSubscribing();
            RequestInterstitialAd();
            WebApiElectionResult();
            isAppBackground = false;
        }
    }

    void Update()
    {
        // Runs every frame so the back-button press is caught whenever it happens.
        forceAppQuit.QuitWhenPressingBackButton();
    }

    /// <summary>
    /// Runs before Start, so AppManager's user fields are filled before any button handler or web
    /// call reads them.
    /// </summary>
    void Awake()
    {
        //デバッグ表示のオン/オフ
        Debug.logger.logEnabled = DebugSettings.displayLog;

        GUIAnimSystem.Instance.m_GUISpeed = 6;

        //デモ回答一覧の使用フラグを初期化
        GetComponent<LocalStorage>().Save("use_demo_quiz_list", "0");

        // Must run before the userId check below, since that check reads the id that was just
        // loaded.
        LoadUserSettings();

        //ユーザーデータの登録
        if (AppManager.userId == string.Empty)
        {
            // An empty stored id means no registration has succeeded yet, so registration is tried
            // again on each launch until it does.
            WebApiAddUser();
        }
    }

    void Start()
    {
        //インターネットにつながっていなかったら、ポップアップを開く
        if (InternetAccess.NotActive())
        {
            networkPopup.SetActive(true);
        }

        //バージョンアップ判定
        if (!this.IsCheckUpdateToday())
        {
            // IsCheckUpdateToday returns false when nothing is stored, so the first launch always
            // checks.
            WebApiCheckUpdate();
        }

        // AddBonusPoint returns early until IAP is initialized, and InitIAP is called last in
        // Start, so on a cold start these steps usually take effect later through
        // OnIAPInitialized.
        this.UpdateSubscribingOfIAPModel();
        this.AddBonusPoint();
        this.DeleteAdsWhenSubscribing();
        this.RequestInterstitialAd();
        SetupUIs();
        WebApiElectionResult();
        SettingSound();

        if (DebugSettings.debugQuiz)
        {
            Popup.OpenYesPopup(canvas, Popup.QuizDebugModeMessage);
        }

        SetupEvents();

        // Image cache handling runs before InitIAP, the last step in Start.
        this.ManageImageCache();

        //IAP
        InitIAP();
    }

    /// <summary>
    /// Slides the level button in and sets the icon and store-button textures. The member icon is
    /// replaced only when one exists, so the scene's default texture stays otherwise.
    /// </summary>
    private void SetupUIs()
    {
        GUIAnimSystem.Instance.MoveIn(levelButton.gameObject.transform, true);

        //プレイヤーアイコンの表示
        Texture2D icon = AppManager.GetUserMemberIconImage();
        if (icon)
        {
            userMemberIconImage.texture = icon;
        }
        //Storeボタンのアイコン差し替え
        RawImage storeImage = storeButton.gameObject.GetComponent<RawImage>();
        storeImage.texture = Resources.Load<Texture2D>("bottom_mottoasobu");
    }
    
    private void SetupEvents()
    {
        // Wires each button's click stream. Every handler that changes scene records the previous
        // scene name first, so the target scene can return here.
        rankingButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

                //直前のシーン名(Top)を記録
                AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);

                //総選挙データ取得（最新）
                Election.InitRequestData(Election.Request.Now, Election.number);

                //ランキング遷移
                SceneManager.LoadScene("Ranking");
            });

        rankingHistoryButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();
                SceneManager.LoadScene("RankingHistory");
            });
        
        userRankingButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // The ranking type is set before the shared navigation helper runs: 0 for the user
                // ranking button and 1 for the member ranking button.
                AppManager.userRankingType = 0;
                GoUserRankingScene();
            });

        userMemberRankingButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                AppManager.userRankingType = 1;
                GoUserRankingScene();
            });

        levelButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

                // Quiz data is reused only when the local update id is not behind the server id
                // and quiz data is already loaded. Otherwise it is downloaded first, and the
                // success callback continues to GoUserMemberCheck.
                if (HasLatestQuizId() && (AppManager.IsQuizLoaded()))
                {
                    GoUserMemberCheck();
                }
                else
                {
                    WebApiQuizData();
                }
            });

        //メンバー
        userMemberButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

                GoMemberScene();
            });

        //ストア（開発者のアプリ一覧）
        storeButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                // Opens the developer's app list in the store; this button plays no click sound.
                Application.OpenURL(string.Format ("https://play.google.com/store/apps/developer?id={0}", "sydatra"));
            });
    }

    private void GoMemberScene()
    {
        //直前のシーン名(Top)を記録
        AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);

        SceneManager.LoadScene("Member");
    }

    /// <summary>
    /// The stored date has no time, so it parses as midnight. Days is 0 for less than 24 hours
    /// after that midnight, which means "same calendar day". For example, at 23:00 on the stored
    /// day the gap is 23 h, so this returns true; at 01:00 the next day the gap is 25 h, Days is 1,
    /// and it returns false.
    /// </summary>
    bool IsCheckUpdateToday()
    {
        if (AppManager.checkUpdateDate != string.Empty)
        {
            DateTime lastChecked = DateTime.Parse(AppManager.checkUpdateDate);
            DateTime now = DateTime.Now;
            TimeSpan diff = now - lastChecked;
            if (diff.Days == 0)
            {
                return true;
            }
        }
        return false;
    }

    void SetCheckUpdateToday()
    {
        // Stores only the date part in the same format that IsCheckUpdateToday parses.
        AppManager.checkUpdateDate = DateTime.Now.ToString("yyyy/MM/dd");
    }

    /// <summary>
    /// Returns false only when the local id is strictly behind the server id, so equal ids count as
    /// up to date.
    /// </summary>
    bool HasLatestQuizId()
    {
        if (AppManager.localQuizUpdateId < mServerQuizUpdateId)
        {
            return false;
        }
        return true;
    }

    void SetLatestQuizId()
    {
        Debug.Log("Update Quiz Data-----------------------------------------");
        // Marks the downloaded quiz data as current, so the next level-button press can skip the
        // download.
        AppManager.localQuizUpdateId = mServerQuizUpdateId;
    }

    void LoadUserSettings()
    {
        AppManager.userMemberName = GetComponent<LocalStorage>().Load("user_member");
        AppManager.userId = GetComponent<LocalStorage>().Load("user_id");
        AppManager.userName = GetComponent<LocalStorage>().Load("user_name");
        string _userPoint = GetComponent<LocalStorage>().LoadWithDefault("total_point", "0");
        // int.Parse throws on anything non-numeric; the "0" default covers a missing or empty key.
        AppManager.userPoint = int.Parse(_userPoint);

        DemoManager.LoadAppReleased();
    }

    /// <summary>
    /// With no member chosen, the popup's yes-callback goes to member registration and records
    /// "TopPopup" instead of the active scene name. Otherwise it goes straight to the level scene.
    /// </summary>
    void GoUserMemberCheck()
    {
        //メンバー登録前なら、メンバー登録シーンにいくか、それ以外は何もしない
        if (AppManager.userMemberName == string.Empty)
        {
            Popup.OpenYesPopup(canvas, Popup.NoUserMemberMessage, () =>
            {
                //直前のシーン名(TopPopup)を記録
                AppManager.SetPrevSceneName("TopPopup");

                SceneManager.LoadScene("Member");
            });
        }
        else
        {
            SceneManager.LoadScene("Level");
        }
    }

    void SettingSound()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.SetPlaySe(soundModel.IsSeOn());
        SingletonMonoBehaviour<SoundManager>.Instance.SetPlayBgm(soundModel.IsBgmOn());
        SingletonMonoBehaviour<SoundManager>.Instance.StartBgm();
    }

    //総選挙情報の反映
    void UpdateHeaderContent()
    {
        // Looks up the header under the canvas by path, so the hierarchy must contain
        // Root/RankingHeader.
        RankingHeader rankingHeader = canvas.transform.Find("Root/RankingHeader").GetComponent<RankingHeader>();
        rankingHeader.UpdateContents("第" + Election.number + "回総選挙", Election.ranking);
    }

    void UpdateBoard()
    {
        // The board shows the election number plus one, so a finished election "5" is announced as
        // election 6 being held, while the header shows 5. A member cheer line is added only when
        // a member is set.
        string boardText = string.Empty;

        // ボードの表示
        int number = int.Parse(Election.number) + 1;
        boardText += "第" + number.ToString() + "回総選挙開催中！！！　";
        if (AppManager.userMemberName != string.Empty)
        {
            boardText += "クイズに答えて" + AppManager.userMemberName + "を応援しよう！！！";
        }

        board.GetComponent<Board>().SetText(boardText);
    }

    void GoUserRankingScene()
    {

        // The network popup is only shown here; the steps below still run.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            networkPopup.SetActive(true);
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

        // With no user id, this press triggers registration instead of navigation. The user
        // ranking button stays disabled until either registration callback enables it again, and
        // the user must press again to navigate.
        if (AppManager.userId == string.Empty)
        {
            // Only the user ranking button is disabled, even when the member ranking button led
            // here.
            userRankingButton.interactable = false;
            WebApiAddUser();
        }
        else
        {
            //メンバー登録前なら、ポップアップだけ出す
            if (AppManager.userMemberName == string.Empty)
            {
                Popup.OpenYesPopup(canvas, Popup.NoUserMemberMessage);
            }
            else
            {
                // Without a nickname, the edit popup opens and its yes-callback finishes the same
                // navigation.
                if (AppManager.userName == string.Empty)
                {
                    //ポップアップ表示
                    OpenEditUserPopup();
                }
                else
                {
                    //ユーザーランキングシーンに遷移
                    //直前のシーン名(Top)を記録
                    AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);
                    SceneManager.LoadScene("UserRanking");
                }
            }
        }

    }

    /// <summary>
    /// Banners are only removed here, never added back, so a lapsed subscription does not restore
    /// them in this method.
    /// </summary>
    void DeleteAdsWhenSubscribing()
    {
        if (iapModel.IsSubscribing())
        {
            AdZucks.DeleteBanners();
        }
    }

    /// <summary>
    /// The flag is set on each pause and cleared once a request is made, so one interstitial is
    /// requested per return from background.
    /// </summary>
    void RequestInterstitialAd()
    {
        if (AppManager.doRequestInterstitialAd)
        {
            AdZucks.RequestInterstitial();
            AppManager.doRequestInterstitialAd = false;
        }
    }

    //-----------------------------------------
    // 総選挙結果情報取得
    //-----------------------------------------
    public void WebApiElectionResult()
    {
        Debug.Log("WebApiElectionResult");

        // Clears earlier election data before the request, so the success handler appends rankings
        // to an empty list and does not add them twice across resumes.
        Election.ResetResponseData();

        GetComponent<ApiManager>().GetElectionResultData()
            .Subscribe(
                x => OnSuccess(x),
                ex => OnError(ex)
            );
    }

    private void OnSuccess(ElectionResponseData electionData)
    {
        // Any ret other than 1 leaves the header, board and comment text unchanged.
        if (electionData.ret == 1)
        {
            Election.number = electionData.number;
            Election.period = electionData.period;
            // Rankings are added in server order. The first entry is the one named as center in
            // the comment text.
            for (int i = 0; i < electionData.ranking.Length; i++)
            {
                MemberData memberData = new MemberData();
                memberData.name = electionData.ranking[i].name;
                memberData.point = electionData.ranking[i].point;
                memberData.ranking = electionData.ranking[i].ranking;
                Election.ranking.Add(memberData);

                if (i == 0)
                {
                    commentText.GetComponent<Text>().text = "総選挙結果：" + Election.ranking[i].name + "がセンター獲得！！";
                }
            }

            //ヘッダーの表示
            UpdateHeaderContent();
            //ボードの表示
            UpdateBoard();
        }
    }

    private void OnError(Exception error)
    {
        Debug.LogException(error);
    }


    //-----------------------------------------
    // Quizデータ取得
    //-----------------------------------------
    public void WebApiQuizData()
    {
        Debug.Log("WebApiQuizData---------------------------------------");

        // The loading popup is closed in both the success and error callbacks, so it never stays
        // open after the request ends.
        loadingPopup.GetComponent<LoadingPopup>().Open("ロード中");

        GetComponent<ApiManager>().GetQuizData()
            .Subscribe(
                x => OnQuizDataSuccess(x),
                ex => OnQuizDataError(ex)
            );
    }

    private void OnQuizDataSuccess(QuizResponseData quizResponseData)
    {
        loadingPopup.GetComponent<LoadingPopup>().Close();

        if (quizResponseData.ret == 1)
        {
            // The demo flag is set before the quiz and choices load, in case the loading reads it.
            AppManager.useDemoQuizList = DemoManager.GetUseDemoQuizList(quizResponseData.mode);
            Debug.Log("--------------------- UseDemoQuizList: " + AppManager.useDemoQuizList);
            AppManager.LoadQuiz(quizResponseData);
            AppManager.LoadChoice(quizResponseData);
            // The local id is updated only after both loads, so a failed response leaves the local
            // id behind and the next press downloads again.
            SetLatestQuizId();
            GoUserMemberCheck();
        }
        else
        {
            Popup.OpenYesPopup(canvas, Popup.DataFetchError);
        }
    }

    private void OnQuizDataError(Exception error)
    {
        Debug.LogException(error);

        loadingPopup.GetComponent<LoadingPopup>().Close();
        Popup.OpenYesPopup(canvas, Popup.DataFetchError);
    }


    //-----------------------------------------
    // ユーザー登録
    //-----------------------------------------
    void WebApiAddUser()
    {
        // Sends the locally saved point total, or "0" when none is saved, with the registration.
        String userPoint = GetComponent<LocalStorage>().LoadWithDefault("total_point", "0");

        GetComponent<ApiManager>().GetAddUser(userPoint)
            .Subscribe(
                x => OnAddUserSuccess(x),
                ex => OnAddUserError(ex)
            );
    }

    private void OnAddUserSuccess(UserResponseData userData)
    {
        // Only ret 1 stores the id. Ret 110 and any other value leave the id empty, so the next
        // launch or user ranking press registers again.
        if (userData.ret == 1)
        {
            Debug.Log("This user is added.");
            AppManager.userId = userData.user_id;
            GetComponent<LocalStorage>().Save("user_id", AppManager.userId);
        }
        else if (userData.ret == 110)
        {
            Debug.Log("Failed.");
        }
        
        // The button is enabled again whatever the result, undoing the disabling in
        // GoUserRankingScene.
        this.userRankingButton.interactable = true;
    }

    private void OnAddUserError(Exception error)
    {
        Debug.Log("WebApiAddUser OnError");
        Debug.LogException(error);
        this.userRankingButton.interactable = true;
    }


    //-----------------------------------------
    // バージョンアップチェック
    //-----------------------------------------
    void WebApiCheckUpdate()
    {
        GetComponent<ApiManager>().GetCheckUpdate()
            .Subscribe(
                x => OnCheckUpdateSuccess(x),
                ex => OnCheckUpdateError(ex)
            );
    }

    /// <summary>
    /// The version check returns early when an upgrade is required. Only a passing check stores
    /// quiz_update and today's date, so a required upgrade is checked again on every launch.
    /// </summary>
    private void OnCheckUpdateSuccess(CheckUpdateResponseData updateData)
    {
        Debug.Log("WebApiCheckUpdate OnSuccess");
        if (updateData.ret == 1)
        {
            int serverVersion = ConvertCompareInteger(updateData.app_version);
            int localVersion = ConvertCompareInteger(Application.version);

            Debug.Log("server_app_version: " + serverVersion);
            Debug.Log("local_app_version: " + localVersion);

            //バージョンアップが必要な場合、ポップアップを呼び出し、すぐにストアに飛ばす
            if (localVersion < serverVersion)
            {
                // The popup's yes-callback opens the store page for this app.
                Popup.OpenYesPopup(canvas, Popup.ExistNewAppMessage, () =>
                {
                    Application.OpenURL(string.Format ("market://details?id={0}", "com.sydatra.quiz.kismy"));
                });
                return; //バージョンアップ判定がNGの場合、quiz_updateの値更新しない
            }
            else
            {
                // int.Parse throws on a non-numeric quiz_update value, and the date below is then
                // not saved.
                mServerQuizUpdateId = int.Parse(updateData.quiz_update);
                Debug.Log("quiz_update: " + mServerQuizUpdateId);
                SetCheckUpdateToday();
            }

            //app_releaseの取得（1日最大1回取得）
            if (DemoManager.GetAppReleased() == 0)
            {
                Debug.Log("app_release: 0");
                // Once the released flag has been saved, the outer check skips this block for
                // good.
                int app_release_flag = int.Parse(updateData.app_release);
                if (app_release_flag == 1)
                { 
                    DemoManager.SaveAppReleased();
                    Debug.Log("app_release: 1");
                }
            }
        }
        else
        {
            Debug.Log("Not exist the file...");
        }
    }

    private void OnCheckUpdateError(Exception error)
    {
        Debug.Log("WebApiCheckUpdate OnError");
        Debug.LogException(error);
    }

    //バージョン比較用の変換メソッド
    int ConvertCompareInteger(string bundleVersion)
    {

        // 配列にバージョンの各文字列を格納
        string[] versionDigit = bundleVersion.Split('.');

        // Packs up to three dot-separated numbers into one integer, weighting them by 1000², 1000
        // and 1. For example, "1.2.3" gives 1×1000000 + 2×1000 + 3 = 1002003. A fourth part is
        // weighted by 1000⁻¹, which becomes 0 after the int cast, so it never counts.
        int sum = 0;

        Debug.Log(versionDigit.Length);

        // 各バージョンの文字列を順次取り出す
        for (int i = 0; i < versionDigit.Length; i++)
        {
            // バージョンの各文字列の要素を1000の(2 - 位置)乗した値に変換し、足し算
            sum += int.Parse(versionDigit[i]) * (int)Mathf.Pow(1000, 2 - i);
        }
        return sum;
    }


    /// <summary>
    /// Loads the popup prefab from Resources, puts it under the canvas without keeping world
    /// position, and hooks the yes-callback before starting it.
    /// </summary>
    void OpenEditUserPopup()
    {
        GameObject popup = (GameObject)Resources.Load("EditUserPopup");
        GameObject popupObj = Instantiate(popup, transform.position, transform.rotation);

        popupObj.transform.SetParent(canvas.transform, false);
        popupObj.GetComponent<EditUserPopup>().onPopupYesFinished = OnEditUserPopupYesFinished;
        popupObj.GetComponent<EditUserPopup>().StartPopup("ニックネームを入力すると見れます");
    }

    void OnEditUserPopupYesFinished()
    {
        //直前のシーン名(Top)を記録
        AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);

        //ユーザーランキングシーンに遷移
        SceneManager.LoadScene("UserRanking");
    }

    /// <summary>
    /// Returns true when the bonus is already used for today. When no date is stored, today is
    /// saved and true is returned, so no bonus is given that first day. Otherwise the same
    /// midnight-based Days == 0 test as IsCheckUpdateToday applies.
    /// </summary>
    bool HasGotBonusPointToday()
    {
        string got_date = GetComponent<LocalStorage>().LoadWithDefault("got_continue_point_today", string.Empty);

        if (got_date == string.Empty)
        {
            SetGotContinuePointToday();
            return true;
        }
        else
        {
            DateTime prevDate = DateTime.Parse(got_date);
            DateTime now = DateTime.Now;
            TimeSpan diff = now - prevDate;

            if (diff.Days == 0)
            {
                return true;
            }
        }

        return false;
    }

    void SetGotContinuePointToday()
    {
        string nowDate = DateTime.Now.ToString("yyyy/MM/dd");
        GetComponent<LocalStorage>().Save("got_continue_point_today", nowDate);
    }

    /// <summary>
    /// Grants the daily continue points at most once per calendar day, and only after IAP is
    /// initialized so the subscriber amount is known.
    /// </summary>
    void AddBonusPoint()
    {
        if (IAPManager.Instance.IsInitialized().Equals(false))
        {
            return;
        }
        if (HasGotBonusPointToday())
        {
            return;
        }

        // Subscribers get 10 points a day and everyone else gets 1.
        int bonusPoint = (iapModel.IsSubscribing()) ? 10 : 1;
        continuePointModel.AddPoint(bonusPoint);
        Popup.ShowLoginBonusPopup(canvas, iapModel.IsSubscribing());

        // The date is saved after the points and popup, so a second call on the same day stops at
        // HasGotBonusPointToday.
        this.SetGotContinuePointToday();
    }

    /// <summary>
    /// On first run, this creates the cache directory and saves today's date. Later runs clear the
    /// cache when the stored date is old enough.
    /// </summary>
    void ManageImageCache()
    {
        string createdDate = GetComponent<LocalStorage>().Load("image_cache_created_date");

        if (createdDate == string.Empty)
        {
            ImageCache.CreateCacheDirectory();
            string nowDate = DateTime.Now.ToString("yyyy/MM/dd");
            GetComponent<LocalStorage>().Save("image_cache_created_date", nowDate);
        }
        else
        {
            DateTime prevDate = DateTime.Parse(createdDate);
            DateTime now = DateTime.Now;
            TimeSpan diff = now - prevDate;

            // Clears once Days reaches 2 or more (48 hours after midnight of the stored date), and
            // the stored date starts again from today.
            if (1 < diff.Days)
            {
                Debug.Log("IMAGE CACHE EXPIRED----------------------------------------");
                ImageCache.ClearCache();
                GetComponent<LocalStorage>().Save("image_cache_created_date", DateTime.Now.ToString("yyyy/MM/dd"));
                return;
            }

            Debug.Log("IMAGE CACHE EXPIRED----------------------------------------" + diff.Days);
        }
    }

    private void InitIAP()
    {
        IAPManager.Instance.Initialize();
        // The callback is set after Initialize is called. When it fires, it stores the products
        // and runs the steps that need IAP to be ready.
        IAPManager.onInitialized = this.OnIAPInitialized;
    }

    private void OnIAPInitialized(Dictionary<string, Product> infoOfProducts)
    {
        Debug.Log("========== IAP: OnPurchaseInitialized");
        iapModel.SetProducts(infoOfProducts);// 課金アイテム情報をモデルに登録
        this.forceAppQuit.UpdateDate();
        this.UpdateSubscribingOfIAPModel();
        this.AddBonusPoint();
        this.DeleteAdsWhenSubscribing();
    }

    /// <summary>
    /// Asks the store only when the model says a new check is due. An unknown state, such as before
    /// IAP is ready, leaves the saved subscribing value unchanged.
    /// </summary>
    private void UpdateSubscribingOfIAPModel()
    {
        if (iapModel.IsNewDateForChecking())
        {
            Debug.Log("========== IAP: UpdateSubscribingOfIAPModel : You have NOT purchased today.");
            SubscribingState subscribingState = IAPManager.Instance.IsSubscribingWith("sub_no_ad_and_gift_week");
            if (subscribingState == SubscribingState.Subscribing)
            {
                Debug.Log("========== IAP: Subscribing...");
                iapModel.SetSubscribing(true);
            }
            else if (subscribingState == SubscribingState.NotSubscribing)
            {
                Debug.Log("========== IAP: NOT Subscribing!");
                iapModel.SetSubscribing(false);
            }
            else
            {
                Debug.Log("========== IAP: NOT IAP Initialized!");
            }
        }
        else
        {
            Debug.Log("========== IAP: UpdateSubscribingOfIAPModel : You have purchased today..");
        }
    }
}
