using UnityEngine;
using Xunit;

public class ScoreTests
{
    // Top registers the user; then Score opens as a quiz leaves it.
    static void FromQuiz(TestGame g)
    {
        g.Store("user_member", "メンバーG");
        g.Open("Top");
        g.Wait(2);
        g.Store("temp_plus_point", "160");
        AppManager.plusPoint = 160;
        AppManager.tempPlusPoint = 160;
        AppManager.answerCorrectCount = 2;
        AppManager.answerIncorrectCount = 1;
        AppManager.answerPassCount = 1;
        AppManager.SetPrevSceneName("Quiz");
        g.Open("Score");
    }

    [Fact]
    public void SendsThePointsAndShowsTheMembersNewRank()
    {
        using var game = new TestGame();
        FromQuiz(game);
        QuizTests.Score(game);
        // The running election had G at 0, seventh, and F at 100.
        Assert.Equal("現在6位", game.Text("Root/RankingText"));
        Assert.Equal("160 pt", game.Text("Root/PointText"));
        Assert.Equal("160 pt", game.Text("Score/Text1"));
        // 2 right of 3 answered (the pass is left out), cut to a whole number.
        Assert.Equal("66 %", game.Text("Score/Text2"));
        // The server took the user's own points too.
        Assert.Equal("0", game.Stored("temp_plus_point"));
    }

    [Fact]
    public void KeepsTheUsersPointsWhenTheyCannotBeSent()
    {
        using var game = new TestGame();
        game.Run("offline");
        FromQuiz(game);
        QuizTests.Until(game, () => GameObject.Find("YesPopup(Clone)/Text") != null);
        Assert.Equal("サーバーへのアクセスに失敗しました。\nインターネットに接続してください。", game.Text("YesPopup(Clone)/Text"));
        Assert.Equal("160", game.Stored("temp_plus_point"));
        game.Log.GetStringBuilder().Clear();
    }
}
