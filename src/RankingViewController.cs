/*
 * Drives the election result screen for either the running election or a past one, chosen in Start
 * from the Election.request value that the calling scene set through Election.InitRequestData.
 * Both loaders call Election.ResetResponseData and then fetch through ApiManager. OnSuccess writes
 * number, period and ranking into the static Election data, then fills the header, the board text
 * and one row per ranked member, in that order. The Election data is shared with other screens.
 * The back button returns to the scene name that AppManager recorded before this screen opened.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UniRx;

using Object = UnityEngine.Object;

// 選挙結果画面クラス
public class RankingViewController : MonoBehaviour
{
    // テーブルセル用フォーマット(他者)
    [SerializeField]
    private RectTransform cellPrefab;

    // テーブルセル用フォーマット(自分)
    [SerializeField]
    private RectTransform ownCellPrefab;

    // 投票期間オブジェクト
    public GameObject periodText;

    // ボードオブジェクト
    public GameObject board;

    // ランキング一覧表オブジェクト
    public GameObject contentOfScrollView;

    // ネットワークエラーポップアップオブジェクト
    public GameObject networkPopup;

    // ボタンオブジェクト
    public GameObject button;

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
        // ドラッグしきい値変更
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = 15;
    }

    void Start()
    {
        // ネットワークアクセスポップアップ
        if (InternetAccess.NotActive())
        {
            networkPopup.SetActive(true);
        }

        // 課金顧客はバナー広告を削除
        DeleteAdsWhenSubscribing();

        // 投票期間:
        periodText.GetComponent<Text>().text = "投票期間：";

        // Any request other than History, including Now, loads the running election.
        if (Election.request == Election.Request.History)
        {
            // 過去の選挙結果取得
            LoadHistory();
        }
        // 開催中の選挙結果取得
        else
        {
            LoadNow();
        }
    }

    // スクロールビューヘッダ コンテンツ更新
    private void UpdateHeaderContent()
    {
        RankingHeader component = contentOfScrollView.transform.Find("HeaderBase/RankingHeader").GetComponent<RankingHeader>();
        component.UpdateContents("第" + Election.number + "回総選挙", Election.ranking);
    }

    // 口上 コンテンツ更新
    private void UpdateBoard()
    {
        // 自身の推しメン情報
        string userMemberRanking = string.Empty;
        // There is no break: if a name appears more than once, the last matching entry's ranking
        // is used. It stays empty when the user's member is not ranked, which leaves out the rank
        // sentences below.
        for (int i = 0; i < Election.ranking.Count; i++)
        {
            if (Election.ranking[i].name == AppManager.userMemberName)
            {
                userMemberRanking = Election.ranking[i].ranking;
            }
        }

        // コンテンツ出力
        string text = string.Empty;
        if (Election.request == Election.Request.Now)
        {
            text += "第" + Election.number + "回総選挙開催中！！！　投票期間は" + Election.period + " 24:00まで！！！　";
            if (userMemberRanking != string.Empty)
            {
                text += AppManager.userMemberName + "は現在" + userMemberRanking + "位。";
                text += "クイズに答えて" + AppManager.userMemberName + "を応援しよう！！！";
            }
        }
        else
        {
            // With an empty ranking in history mode, the board text stays empty.
            if (Election.ranking.Count > 0)
            {
                // ranking[0] is taken as the winner, so this relies on the API's order rather than
                // on the ranking field.
                text += "第" + Election.number + "回総選挙は" + Election.ranking[0].name + "の";

                text += "優勝で幕を閉じました！！！　";

                // 推しメンが優勝した場合
                if (Election.ranking[0].name == AppManager.userMemberName)
                {
                    text += "推しメン優勝おめでとうございます！！！　";
                }

                // 推しメンが優勝しなかった場合
                else if (userMemberRanking != string.Empty)
                {
                    text += AppManager.userMemberName + "は" + userMemberRanking + "位でした！！！　";
                }

                text += "応援ありがとうございました！！！";
            }
        }

        board.GetComponent<Board>().SetText(text);
    }

    // 一覧表 コンテンツ更新
    private void UpdateScrollViewContent()
    {
        // 投票期間:xxxx/xx/xx 00:00～xxxx/xx/xx 24:00
        periodText.GetComponent<Text>().text = "投票期間：" + Election.period;

        for (int i = 0; i < Election.ranking.Count; i++)
        {
            MemberData target = Election.ranking[i];

            // rectTransform
            RectTransform row;
            // Rows follow the order of Election.ranking; the user's own member gets ownCellPrefab
            // so it stands out.
            if (target.name == AppManager.userMemberName)
            {
                row = Instantiate(ownCellPrefab);
            }
            else
            {
                row = Instantiate(cellPrefab);
            }
            row.SetParent(contentOfScrollView.transform, false);

            // アイコンイメージ
            RawImage iconRawImage = row.transform.Find("MemberPanel/IconImage").GetComponent<RawImage>();
            Texture2D memberIcon = AppManager.GetMemberIconImage(target.name);
            if (memberIcon)
            {
                iconRawImage.texture = memberIcon;
            }

            // メンバ名テキスト
            Text nameText = row.transform.Find("MemberPanel/NameText").GetComponent<Text>();
            nameText.text = target.name;

            // ポイント
            Text pointText = row.transform.Find("MemberPanel/PointText").GetComponent<Text>();
            pointText.text = target.point + " pt";

            // 順位テキスト、順位イメージ
            int rank = int.Parse(target.ranking);
            // The numeric rank decides between text and image below; e.g. "12" shows "12位" as
            // text, while "2" shows a sprite.
            Text rankingText = row.transform.Find("MemberPanel/RankingText").GetComponent<Text>();
            Image rankingImage = row.transform.Find("MemberPanel/RankingImage").GetComponent<Image>();

            // 4位以下はテキスト
            if (rank > 3)
            {
                rankingText.enabled = true;
                rankingImage.enabled = false;
                rankingText.text = target.ranking + "位";
            }
            // 3位まではイメージ
            else
            {
                rankingText.enabled = false;
                rankingImage.enabled = true;
                // Loads the sprite by name from a Resources folder, e.g. ranking "2" gives
                // "rank02", so ranks 1 to 3 need sprites rank01 to rank03.
                rankingImage.sprite = Resources.Load("rank0" + target.ranking, typeof(Sprite)) as Sprite;
            }

            // 王冠
            Image crownImage = row.transform.Find("MemberPanel/CrownImage").GetComponent<Image>();

            // 1位のみ王冠を表示
            if (rank == 1)
            {
                crownImage.enabled = true;
            }
            else
            {
                crownImage.enabled = false;
            }
        }
    }

    void DeleteAdsWhenSubscribing()
    {
        if (iapModel.IsSubscribing())
        {
            AdZucks.DeleteBanners();
        }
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

    // 過去の選挙結果取得
    public void LoadHistory()
    {
        Debug.Log("LoadHistory");

        // 選挙結果をクリア
        Election.ResetResponseData();

        ApiManager api = GetComponent<ApiManager>();
        // Requests the election whose number is in Election.number at this point, as set by the
        // calling scene.
        api.GetElectionData(Election.number).
            Subscribe(
              (x) => { OnSuccess(x); },
              (ex) => { OnError(ex); });
    }

    // API接続成功
    void OnSuccess(ElectionResponseData electionData)
    {
        // Only ret 1 is handled; any other value leaves the period label with just its prefix and
        // the list empty.
        if (electionData.ret == 1)
        {
            // 選挙結果を取得
            Election.number = electionData.number;
            Election.period = electionData.period;
            for (int i = 0; i < electionData.ranking.Length; i++)
            {
                MemberData member = new MemberData();
                member.name = electionData.ranking[i].name;
                member.point = electionData.ranking[i].point;
                member.ranking = electionData.ranking[i].ranking;
                // Entries are appended to the shared Election.ranking after the reset done in
                // LoadNow or LoadHistory.
                Election.ranking.Add(member);
            }

            // ヘッダ出力
            UpdateHeaderContent();

            // ボード出力
            UpdateBoard();

            // テーブルセル出力
            UpdateScrollViewContent();
        }
    }

    // API接続失敗
    void OnError(Exception error)
    {
        // Failures are only logged; this screen has no retry and no popup.
        Debug.LogException(error);
    }

    public void OnBackButtonClicked()
    {
        string prev = AppManager.GetPrevSceneName();
        // If no previous scene was recorded, the button does nothing.
        if (prev != string.Empty)
        {
            SceneManager.LoadScene(prev);
        }
    }
}
