/*
 * Drives the quiz score screen: Start shows the user's member and the answer counters kept in
 * AppManager, with a blank rank and points. When the previous scene was "Quiz", it sends the
 * earned points through ApiManager and, on success, reloads the running election. Otherwise it
 * reuses the ranking already in the static Election data, or fetches it if that is empty. Both
 * paths end in UpdateTopContent once election data is available. Failures to send points open a
 * YesPopup under the canvas; fetch failures are only logged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoreViewController : MonoBehaviour
{
    // Canvasオブジェクト
    public GameObject canvas;

    // 画像オブジェクト
    public RawImage userMemberImage;

    // メンバ名
    public Text userMemberText;

    // ランキングテキスト
    public GameObject rankingText;

    // ポイントテキスト
    public GameObject pointText;

    // ネットワークエラーポップアップオブジェクト
    public GameObject networkPopup;

    // ボタンオブジェクト
    public GameObject button;

    // SE
    public AudioClip gameClearSE;

    // IAP判定モデル
    private IAPModel iapModel = new IAPModel();

    // アプリ終了から再開
    void OnApplicationPause(bool pauseStatus)
    {
        // Runs on resume (pauseStatus false) to remove ads if the subscription check now passes.
        if (!pauseStatus)
        {
            DeleteAdsWhenSubscribing();
        }
    }

    void Awake()
    {
        // アニメーションスピードを6倍速にしてみる
        GUIAnimSystem.Instance.m_GUISpeed = 6.0f;
    }

    // Use this for initialization
    void Start()
    {
        // ネットワークアクセスポップアップ
        if (InternetAccess.NotActive())
        {
            networkPopup.SetActive(true);
        }

        // 課金顧客はバナー広告を削除
        DeleteAdsWhenSubscribing();

        // UI
        //-----------------------------------------------------

        SetUI();

        // 現在順位ポイントをクリア
        SetUIFromServerData("  ", "");

        // AppManager
        //-----------------------------------------------------

        if (AppManager.IsPrevSceneName("Quiz"))
        {
            // サウンド効果1回再生
            if (SingletonMonoBehaviour<SoundManager>.Instance.IsPlaySe())
            {
                GetComponent<AudioSource>().PlayOneShot(gameClearSE);
            }

            // ポイント更新
            UpdatePoints(AppManager.userMemberName);
        }
        else
        {
            // Coming from any other scene, a ranking already held in Election is reused rather
            // than fetched again.
            if (Election.ranking.Count == 0)
            {
                LoadNow();
            }
            else
            {
                UpdateTopContent();
            }
        }
    }

    private void UpdateTopContent()
    {
        // These defaults match the placeholder set in Start, so a member missing from the ranking
        // shows a blank rank and " pt".
        string ranking = "  ";
        string point = "";
        for (int i = 0; i < Election.ranking.Count; i++)
        {
            if (Election.ranking[i].name == AppManager.userMemberName)
            {
                ranking = Election.ranking[i].ranking;
                point = Election.ranking[i].point;
                break;
            }
        }
        SetUIFromServerData(ranking, point);
    }

    // サーバーデータの必要項目(順位とポイント)をUIにセットする
    private void SetUIFromServerData(string ranking, string point)
    {
        // 現在順位
        rankingText.GetComponent<Text>().text = "現在" + ranking + "位";

        // 獲得ポイント
        pointText.GetComponent<Text>().text = point + " pt";
    }

    // 画面表示
    void SetUI()
    {
        // 推しメン画像とメンバ名
        if (AppManager.userMemberName != string.Empty)
        {
            Texture2D memberIcon = AppManager.GetUserMemberIconImage();
            if (memberIcon)
            {
                userMemberImage.texture = memberIcon;
            }
            userMemberText.text = AppManager.userMemberName;
        }

        // 結果
        SetScoreUI();
    }

    private void SetScoreUI()
    {
        // 獲得ポイント
        Text textPoint = canvas.transform.Find("Root/Score/Text1").GetComponent<Text>();
        textPoint.text = AppManager.plusPoint.ToString() + " pt";

        // 正答率
        Text textCorrectRate = canvas.transform.Find("Root/Score/Text2").GetComponent<Text>();
        textCorrectRate.text = GetCorrectRate(AppManager.answerCorrectCount.ToString(), AppManager.answerIncorrectCount.ToString()) + " %";

        // 正解した問題
        Text textCorrectCount = canvas.transform.Find("Root/Score/Text3").GetComponent<Text>();
        textCorrectCount.text = AppManager.answerCorrectCount.ToString() + " 問";

        // 不正解だった問題
        Text textIncorrectCount = canvas.transform.Find("Root/Score/Text4").GetComponent<Text>();
        textIncorrectCount.text = AppManager.answerIncorrectCount.ToString() + " 問";

        // パスした問題
        Text textPassCount = canvas.transform.Find("Root/Score/Text5").GetComponent<Text>();
        textPassCount.text = AppManager.answerPassCount.ToString() + " 問";
    }

    private string GetCorrectRate(string correctCount, string incorrectCount)
    {
        // Passed questions are not in the denominator, and the rate is truncated, not rounded: 2
        // correct and 1 incorrect gives 66.66…, returned as "66"; with 0 answered it returns "0"
        // instead of dividing by zero.
        int allAnsweredCount = int.Parse(correctCount) + int.Parse(incorrectCount);

        float correctRate = 0;

        if (allAnsweredCount != 0)
        {
            // float.Parse keeps the division in floating point; integer division would give 0 for
            // any rate below 100%.
            correctRate = (float.Parse(correctCount) / allAnsweredCount) * 100;
        }

        return ((int)correctRate).ToString();
    }

    void DeleteAdsWhenSubscribing()
    {
        if (iapModel.IsSubscribing())
        {
            AdZucks.DeleteBanners();
        }
    }

    // ユーザの獲得ポイントを投票Ptに加算してサーバ更新(失敗しても終わり)
    private void UpdatePoints(string targetVote)
    {
        // Checked again here so points are sent only after a quiz, and skipped when the user has
        // no chosen member name.
        if (AppManager.IsPrevSceneName("Quiz") && targetVote != string.Empty)
        {
            // ポイントを投票量に加算
            string sharePoint = AppManager.plusPoint.ToString();
            // plusPoint and tempPlusPoint are sent as separate values, along with the target
            // member name and AppManager.userId.
            string userPoint = AppManager.tempPlusPoint.ToString();

            // 投票する
            ApiManager api = GetComponent<ApiManager>();
            api.GetUpdatePoints(targetVote, sharePoint, AppManager.userId, userPoint).
                  Subscribe(
                    (x) => { OnUpdatePointsSuccess(x); },
                    (ex) => { OnUpdatePointsError(ex); });
        }
    }

    // 投票成功
    void OnUpdatePointsSuccess(UpdatePointsResponseData voteData)
    {
        // Only ret 1 counts as success; the ranking is then reloaded with LoadNow, so the rank and
        // points shown include the sent points. Any other ret opens the failure popup.
        if (voteData.ret == 1)
        {
            Debug.Log("OnVoteSuccess");

            // if you tipping, "tempPlusPoint" will be cleared.
            if (voteData.ret_user == 1)
            {
                // 保存されていた値をdeleteする
                GetComponent<LocalStorage>().Save("temp_plus_point", "0");
            }

            // Update election result.
            LoadNow();
        }
        else
        {
            OpenFailedPopup();
        }
    }

    // 投票失敗
    void OnUpdatePointsError(System.Exception error)
    {
        Debug.LogException(error);

        OpenFailedPopup();
    }

    // 開催中の選挙結果取得
    public void LoadNow()
    {
        Debug.Log("LoadNow");

        // 選挙結果をクリア
        Election.ResetResponseData();

        ApiManager api = GetComponent<ApiManager>();
        api.GetElectionNowData().
            Subscribe(
              (x) => { OnSuccess(x); },
              (ex) => { OnError(ex); });
    }

    // API接続成功
    void OnSuccess(ElectionResponseData electionData)
    {
        // Unlike the point update, a failed fetch or a ret other than 1 leaves the placeholder
        // rank on screen without a popup.
        if (electionData.ret == 1)
        {
            // 選挙結果を取得
            Election.number = electionData.number;
            Election.period = electionData.period;
            for (int i = 0; i < electionData.ranking.Length; i++)
            {
                MemberData memberData = new MemberData();
                memberData.name = electionData.ranking[i].name;
                memberData.point = electionData.ranking[i].point;
                memberData.ranking = electionData.ranking[i].ranking;
                Election.ranking.Add(memberData);
            }

            // 現在ポイント出力
            UpdateTopContent();
        }
    }

    // API接続失敗
    void OnError(System.Exception error)
    {
        Debug.LogException(error);
    }

    public void OnBackButtonClicked()
    {
        AppManager.doRequestInterstitialAd = true;
        SceneManager.LoadScene("Top");
    }

    public void OnRetryButtonClicked()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

        AppManager.doRequestInterstitialAd = true;
        SceneManager.LoadScene("Level");
    }

    public void OnRankingButtonClicked()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

        // Recording this scene lets RankingViewController's back button return here; the request
        // uses the running election's number already held in Election.
        AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);
        Election.InitRequestData(Election.Request.Now, Election.number);
        SceneManager.LoadScene("Ranking");

    }

    private void OpenFailedPopup()
    {
        GameObject popup = (GameObject)Resources.Load("YesPopup");
        GameObject instance = Instantiate(popup, transform.position, transform.rotation);
        instance.GetComponent<YesPopup>().SetTitle("サーバーへのアクセスに失敗しました。\nインターネットに接続してください。");
        // Passing false to SetParent keeps the prefab's local layout inside the canvas instead of
        // the world position given by Instantiate.
        instance.transform.SetParent(canvas.transform, false);
        instance.GetComponent<YesPopup>().StartPopup();
    }
}
