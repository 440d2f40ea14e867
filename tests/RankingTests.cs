/*
 * These tests check the ranking and history scenes against the server's elections data. One
 * reaches the running election through Top's RankingButton, one taps a history row, and the others
 * open scenes directly. Rows and Cell read the scroll view's cells below its header. HistoryBoard
 * writes a small elections file, starts a second server on it and points AppSettings.apiBaseUrl
 * there before opening the history.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RankingTests
{
    const string BoardText = "Canvas/Root/Board/Text";
    const string Title = "Content/HeaderBase/RankingHeader/TitleImage/Text";

    // The cells under the header, top down.
    static Transform[] Rows()
    {
        Transform content = GameObject.Find("Canvas/Root/ScrollView/Content").transform;
        // Child 0 is the header, so the rows are children 1 through childCount - 1; with only the
        // header the array is empty.
        return Enumerable.Range(1, content.childCount - 1).Select(content.GetChild).ToArray();
    }

    static Text Cell(Transform row, string name)
    {
        return row.Find("MemberPanel/" + name).GetComponent<Text>();
    }

    [Fact]
    public void RunningElectionFromTop()
    {
        using var game = new TestGame();
        // Member E is fifth in the running election, so its row is the one built as
        // OwnRankingCell.
        game.Store("user_member", "メンバーE");
        game.Open("Top");
        game.Wait(2);
        game.Run("tap RankingButton");
        game.Wait(2);
        Assert.Equal("投票期間：2024/04/01〜2024/04/30", game.Text("Canvas/Root/PeriodText"));
        Assert.Equal("第4回総選挙開催中！！！　投票期間は2024/04/01〜2024/04/30 24:00まで！！！　"
            + "メンバーEは現在5位。クイズに答えてメンバーEを応援しよう！！！", game.Text(BoardText));
        Assert.Equal("第4回総選挙", game.Text(Title));
        // elections.json, election 4: A 1500, B 1200, C 900, D 600, E 300, F 100, G 0.
        string[] points = { "1500", "1200", "900", "600", "300", "100", "0" };
        Transform[] rows = Rows();
        Assert.Equal(7, rows.Length);
        for (int i = 0; i < 7; i++) {
            Assert.Equal("メンバー" + (char)('A' + i), Cell(rows[i], "NameText").text);
            Assert.Equal(points[i] + " pt", Cell(rows[i], "PointText").text);
            // Only the user's member's row, index 4 here, uses the own-cell prefab.
            Assert.Equal(i == 4 ? "OwnRankingCell(Clone)" : "RankingCell(Clone)", rows[i].name);
        }
    }

    [Fact]
    public void PastElectionFromHistory()
    {
        using var game = new TestGame();
        game.Open("RankingHistory");
        game.Wait(1);
        // The rows run oldest first, so the first is election 1.
        game.Run("tap RankingHistoryCell(Clone)/Button#1");
        game.Wait(1);
        // The screen dump starts with "scene Ranking " once the tap has moved to the Ranking
        // scene.
        Assert.StartsWith("scene Ranking ", game.Screen());
        Assert.Equal("投票期間：2024/01/01〜2024/01/31", game.Text("Canvas/Root/PeriodText"));
        Assert.Equal("第1回総選挙", game.Text(Title));
        Assert.Equal("第1回総選挙はメンバーBの優勝で幕を閉じました！！！　応援ありがとうございました！！！", game.Text(BoardText));
        // Election 1: B 2600, A 2100, then C to G falling.
        Assert.Equal(new[] { "B", "A", "C", "D", "E", "F", "G" }.Select(m => "メンバー" + m),
            Rows().Select(r => Cell(r, "NameText").text));
    }

    [Fact]
    public void HistoryListsFinishedElections()
    {
        using var game = new TestGame();
        game.Open("RankingHistory");
        game.Wait(1);
        // Winners: 1 B, 2 A, 3 A.
        Assert.Equal("メンバーAが2回目のセンターを獲得中！！", game.Text("Canvas/Root/CommentText"));
        Assert.Equal("第3回総選挙はメンバーAの2連覇で幕を閉じました！！！　メンバーAファンのみなさんおめでとうございます！！！　",
            game.Text(BoardText));
        Assert.Equal("センター獲得回数", game.Text(Title));
        Transform[] rows = Rows();
        string[] periods = { "2024/01/01〜2024/01/31", "2024/02/01〜2024/02/29", "2024/03/01〜2024/03/31" };
        Assert.Equal(3, rows.Length);
        for (int i = 0; i < 3; i++) {
            // Rows run oldest first, so row i is election i + 1 with its period.
            Assert.Equal("第" + (i + 1) + "回総選挙結果", rows[i].Find("Button/NameText").GetComponent<Text>().text);
            Assert.Equal("投票期間：" + periods[i], rows[i].Find("Button/Text").GetComponent<Text>().text);
        }
    }

    // The history board for finished elections won, oldest first, by the members of these letters,
    // served by a second server on its own data.
    static string HistoryBoard(TestGame game, string winners)
    {
        // Each winners string gets its own folder, because File.Copy throws when the target exists
        // and one game calls this several times.
        string dir = Path.Combine(game.Save, "server" + winners);
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(data, "quizzes.json"), Path.Combine(dir, "quizzes.json"));
        File.Copy(Path.Combine(data, "version.json"), Path.Combine(dir, "version.json"));
        // There is one finished election per letter, numbered from 1, with that letter's member
        // alone at 1 point. For example, "AB" gives election 1 to A and election 2 to B.
        File.WriteAllText(Path.Combine(dir, "elections.json"), "[" + string.Join(",", winners.Select((w, i) =>
            "{\"number\":\"" + (i + 1) + "\",\"period\":\"p\",\"running\":false,\"points\":{\"メンバー" + w + "\":1}}")) + "]");
        // The server lives only until the board text is read at the end of this method.
        using var server = Server.Start(Server.FreePort(), dir);
        AppSettings.apiBaseUrl = "http://127.0.0.1:" + server.Port + "/";
        game.Open("RankingHistory");
        game.Wait(1);
        return game.Text(BoardText);
    }

    [Fact]
    public void HistoryBoardTellsFirstWinStreakOrNthWin()
    {
        using var game = new TestGame();
        const string fans = "ファンのみなさんおめでとうございます！！！　";
        // The board tells about the latest winner: with "AB", B wins for the first time; with
        // "ABA", A wins a second time but not in a row; with "BAAA", A has a streak of three.
        Assert.Equal("第2回総選挙はメンバーBの初優勝で幕を閉じました！！！　メンバーB" + fans, HistoryBoard(game, "AB"));
        Assert.Equal("第3回総選挙はメンバーAの2回目の優勝で幕を閉じました！！！　メンバーA" + fans, HistoryBoard(game, "ABA"));
        Assert.Equal("第4回総選挙はメンバーAの3連覇で幕を閉じました！！！　連覇継続中です！！！　メンバーA" + fans,
            HistoryBoard(game, "BAAA"));
        // A streak of 6 is past the word table and takes its last word, without the congratulation.
        Assert.Equal("第6回総選挙はメンバーAの6連覇で幕を閉じました！！！　負け知らずですね！誰が連覇を止めるのでしょうか？！！！",
            HistoryBoard(game, "AAAAAA"));
    }

    [Fact]
    public void PastBoardOwnRowAndRankMarks()
    {
        using var game = new TestGame();
        string Board(string member)
        {
            // The member and a history request for election 3 are set before Ranking opens
            // directly, so each call rebuilds the board for that member.
            AppManager.userMemberName = member;
            Election.InitRequestData(Election.Request.History, "3");
            game.Open("Ranking");
            game.Wait(1);
            return game.Text(BoardText);
        }
        // Election 3: A 3500, B 3000, C 2200, D 2000, E 1600, F 1500, G 1100.
        const string head = "第3回総選挙はメンバーAの優勝で幕を閉じました！！！　", tail = "応援ありがとうございました！！！";
        Assert.Equal(head + "推しメン優勝おめでとうございます！！！　" + tail, Board("メンバーA"));
        Assert.Equal(head + tail, Board("メンバーX"));
        Assert.Equal(head + "メンバーDは4位でした！！！　" + tail, Board("メンバーD"));
        Transform[] rows = Rows();
        // Ranks 1 to 3 show a rank0N sprite and no text, while lower ranks show "N位" text. Only
        // rank 1 has the crown, and row 4 is member D's own cell from the last Board call.
        for (int rank = 1; rank <= 7; rank++) {
            Transform row = rows[rank - 1];
            Assert.Equal(rank == 4 ? "OwnRankingCell(Clone)" : "RankingCell(Clone)", row.name);
            Text text = Cell(row, "RankingText");
            Image image = row.Find("MemberPanel/RankingImage").GetComponent<Image>();
            Assert.Equal(rank > 3, text.enabled);
            Assert.Equal(rank <= 3, image.enabled);
            Assert.Equal(rank > 3 ? rank + "位" : "", text.text);
            Assert.Equal(rank <= 3 ? "rank0" + rank : null, image.sprite?.name);
            Assert.Equal(rank == 1, row.Find("MemberPanel/CrownImage").GetComponent<Image>().enabled);
        }
    }
}
