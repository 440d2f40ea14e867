/*
 * Drives the election history screen: Start fetches the history through ApiManager, OnSuccess
 * copies it newest-first into mHistory, and one tappable row is built per election from oldest to
 * newest. While building rows, UpdateScrollViewContent computes in the shared fields mTopCount and
 * mConsecutiveTopCount how often the newest winner has won and how long their current streak is.
 * UpdateBoard reads those fields, so it must run after the rows are built. OnSuccess also tallies
 * wins per name in AppSettings.kMemberNames for the header ranking and comment. Tapping a row
 * stores that election's number in Election and opens the "Ranking" scene.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UniRx;

using Object = UnityEngine.Object;

// 総選挙履歴検索画面クラス
public class RankingHistoryViewController : MonoBehaviour
{
    // RankingCellの実体をアタッチする
    [SerializeField]
    private RectTransform cellPrefab;

    // Canvasオブジェクト
    public GameObject canvas;

    // ボードオブジェクト
    public GameObject board;

    // タイトル表示オブジェクト
    public GameObject titleText;

    // タイトル横のコメント表示オブジェクト
    public GameObject commentText;

    // ランキング一覧表オブジェクト
    public GameObject contentOfScrollView;

    // ネットワークエラーポップアップオブジェクト
    public GameObject networkPopup;

    // ボタンオブジェクト
    public GameObject button;

    // 選挙結果履歴
    private List<ElectionHistory> mHistory = new List<ElectionHistory>();

    // IAP判定モデル
    private IAPModel iapModel = new IAPModel();

    // 歴代選挙結果
    public class ElectionHistory
    {
        /// <summary>
        /// Fields are copied as strings straight from the API response; number is shown as text and
        /// passed to Election.InitRequestData unchanged.
        /// </summary>
        public string number = string.Empty;
        public string period = string.Empty;
        public string name = string.Empty;
    }

    // メンバ
    private class Member
    {
        public string name = string.Empty;
        public int count = 0;
    }

    // 優勝回数
    private int mTopCount = 0;
    /// <summary>
    /// Length of the newest winner's current run of consecutive wins; only meaningful after
    /// UpdateScrollViewContent has run.
    /// </summary>
    private int mConsecutiveTopCount = 0;

    // アプリ終了から再開
    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is false when the app resumes, so the subscription check runs again then and
        // removes ads if it now passes.
        if (!pauseStatus)
        {
            DeleteAdsWhenSubscribing();
        }
    }

    /// <summary>
    /// Runs before Start, so the title position and drag threshold are set before any rows exist; a
    /// threshold of 15 pixels lets a tap with slight finger movement on a row count as a click
    /// rather than a scroll drag.
    /// </summary>
    void Awake()
    {
        // 「第xx回総選挙は」のリレイアウト
        ReLayoutTitleText();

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

        // 選挙結果履歴取得
        LoadElectionHistory();
    }

    // スクロールビューヘッダ コンテンツ更新
    private void UpdateHeaderContent(List<MemberData> ranking)
    {
        // Finds the header by a fixed child path under the scroll content; renaming HeaderBase or
        // RankingHeader in the scene breaks this lookup.
        RankingHeader component = contentOfScrollView.transform.Find("HeaderBase/RankingHeader").GetComponent<RankingHeader>();
        component.UpdateContents("センター獲得回数", ranking);
    }

    // 口上 コンテンツ更新
    private void UpdateBoard(ElectionHistory historyData)
    {
        // 履歴情報
        string text = string.Empty;

        // 口上生成
        text += "第" + historyData.number + "回総選挙は" + historyData.name + "の";

        // A first win takes priority: with mTopCount at 1 the streak is also 1, so the streak
        // branch is only reached for repeat winners.
        if (mTopCount == 1)
        {
            text += "初優勝で幕を閉じました！！！　";
            text += historyData.name + "ファンのみなさんおめでとうございます！！！　";
        }
        else if (mConsecutiveTopCount > 1)
        {
            text += mConsecutiveTopCount + "連覇で幕を閉じました！！！　";
            // Indexed by streak minus one: a streak of 2 picks index 1, which is empty; 3 and 4
            // add the ongoing-streak phrase; 5 or more use the last phrase.
            var words = new string[] { string.Empty, string.Empty, "連覇継続中です！！！　", "連覇継続中です！！！　", "負け知らずですね！誰が連覇を止めるのでしょうか？！！！" };
            var index = mConsecutiveTopCount - 1;
            // Clamps long streaks: a streak of 7 gives index 6, which is reduced to 4, the last
            // entry.
            if (words.Length <= index)
            {
                index = words.Length - 1;
            }
            text += words[index];
            // Only streaks below 5 get the congratulation line; the last phrase replaces it.
            if (index < (words.Length - 1))
            {
                text += historyData.name + "ファンのみなさんおめでとうございます！！！　";
            }
        }
        else
        {
            // Reached for a repeat winner whose streak is 1, e.g. a third win that ends another
            // member's run.
            text += mTopCount + "回目の優勝で幕を閉じました！！！　";
            text += historyData.name + "ファンのみなさんおめでとうございます！！！　";
        }

        // コンテンツ出力
        board.GetComponent<Board>().SetText(text);
    }

    // 一覧表 コンテンツ更新
    private void UpdateScrollViewContent()
    {
        // Reset before counting because these fields keep their values between calls.
        mTopCount = 0;
        mConsecutiveTopCount = 0;

        string prevName = string.Empty;

        int oldestIndex = mHistory.Count - 1;
        // Rows are built from oldest to newest, so the streak counting below starts again at each
        // change of winner and ends with the newest winner's current streak.
        for (int i = oldestIndex; i >= 0; i--)
        {
            var hist = mHistory[i];

            // Copied to a local inside the loop so each click handler captures its own election
            // number.
            string electionNum = hist.number;
            // Each row is a new instance parented to the scroll content; passing false keeps the
            // prefab's local layout instead of its world position.
            RectTransform row = Instantiate(cellPrefab);
            row.SetParent(contentOfScrollView.transform, false);

            // アイコンイメージ
            RawImage iconRawImage = row.transform.Find("Button/IconImage").GetComponent<RawImage>();
            Texture2D memberIcon = AppManager.GetMemberIconImage(hist.name);
            if (memberIcon)
            {
                iconRawImage.texture = memberIcon;
            }

            // メンバ名テキスト
            Text nameText = row.transform.Find("Button/NameText").GetComponent<Text>();
            nameText.text = "第" + electionNum + "回総選挙結果";

            // 開催時期
            Text electionText = row.transform.Find("Button/Text").GetComponent<Text>();
            electionText.text = "投票期間：" + hist.period;

            // 優勝回数count
            {
                // Counts every win by the winner of the newest election, mHistory[0].
                if (hist.name == mHistory[0].name)
                {
                    mTopCount++;
                }

                // Worked example: mHistory newest-first A, A, B, A is visited as A, B, A, A; the
                // streak goes 1, 1, 1, 2 and mTopCount ends at 3, so UpdateBoard reports a 2-win
                // streak.
                if (prevName == string.Empty)
                {
                    mConsecutiveTopCount++;
                }
                else
                {
                    if (hist.name == prevName)
                    {
                        mConsecutiveTopCount++;
                    }
                    else
                    {
                        // Once the chain breaks, the streak starts again from this entry.
                        mConsecutiveTopCount = 1;
                    }
                }
                prevName = hist.name;
            }

            // ボタンクリックイベント登録
            Button historyButton = row.transform.Find("Button").GetComponent<Button>();
            historyButton
              .OnClickAsObservable()
              .Subscribe(_ =>
              {
                  SingletonMonoBehaviour<SoundManager>.Instance.PlayClickSound();

                  // Recording this scene lets RankingViewController's back button return here.
                  AppManager.SetPrevSceneName(SceneManager.GetActiveScene().name);
                  Election.InitRequestData(Election.Request.History, electionNum);
                  SceneManager.LoadScene("Ranking");
              });
        }
    }

    // 「第xx回総選挙は」のリレイアウト
    void ReLayoutTitleText()
    {
        var pos = titleText.GetComponent<RectTransform>().anchoredPosition;
        pos.x = pos.x - 1.0f;
        titleText.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    void DeleteAdsWhenSubscribing()
    {
        if (iapModel.IsSubscribing())
        {
            AdZucks.DeleteBanners();
        }
    }

    // 選挙結果履歴取得
    public void LoadElectionHistory()
    {
        // The ApiManager must be on the same GameObject; results arrive through the UniRx
        // subscription callbacks.
        ApiManager api = GetComponent<ApiManager>();
        api.GetElectionHistoryData().
            Subscribe(
              (x) => { OnSuccess(x); },
              (ex) => { OnError(ex); });
    }

    // API接続成功
    void OnSuccess(ElectionHistoryResponseData electionHistoryData)
    {
        // Responses whose ret is not 1 are ignored and leave the screen unchanged.
        if (electionHistoryData.ret == 1)
        {
            // 選挙結果履歴クリア
            mHistory.Clear();

            // 選挙結果を取得(新しい順)
            for (int i = 0; i < electionHistoryData.history.Length; i++)
            {
                ElectionHistory hist = new ElectionHistory();
                hist.number = electionHistoryData.history[i].number;
                hist.period = electionHistoryData.history[i].period;
                hist.name = electionHistoryData.history[i].name;
                mHistory.Add(hist);
            }

            // 歴代選挙結果テーブル更新
            UpdateScrollViewContent();

            if (mHistory.Count > 0)
            {
                // 第一位メンバ情報取得
                List<Member> members = new List<Member>();

                // Counts wins per listed name by scanning the whole history; a winner whose name
                // is not in AppSettings.kMemberNames is never counted.
                for (int i = 0; i < AppSettings.kMemberNames.Length; i++)
                {
                    Member member = new Member();
                    member.name = AppSettings.kMemberNames[i];

                    for (int j = 0; j < mHistory.Count; j++)
                    {
                        if (member.name == mHistory[j].name)
                        {
                            member.count++;
                        }
                    }

                    members.Add(member);
                }
                // 回数で降順並び替え
                members.Sort((a, b) => { return b.count - a.count; });

                // 投票対象者
                List<MemberData> ranking = new List<MemberData>();
                // members is now sorted by count, highest first; List.Sort is not stable, so the
                // order among equal counts is not fixed. Only names with at least one win go into
                // ranking.
                for (int i = 0; i < members.Count; i++)
                {
                    if (members[i].count > 0)
                    {
                        MemberData member = new MemberData();
                        member.name = members[i].name;
                        ranking.Add(member);
                    }
                }

                // ヘッダ情報
                commentText.GetComponent<Text>().text = members[0].name + "が" + members[0].count + "回目のセンターを獲得中！！";
                // The header comment uses members[0], the name with the most wins, which can
                // differ from the newest winner shown on the board.
                UpdateHeaderContent(ranking);

                // ボード出力
                UpdateBoard(mHistory[0]);
            }
        }
    }

    // API接続失敗
    void OnError(Exception error)
    {
        // Errors are only logged; the list stays empty and this screen shows no popup.
        Debug.LogException(error);
    }

    public void OnBackButtonClicked()
    {
        SceneManager.LoadScene("Top");
    }
}
