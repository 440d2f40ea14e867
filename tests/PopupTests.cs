/*
 * Drives the Top and Profile scenes through a TestGame to check what each popup shows and does.
 * The nickname popup is checked against the local API, with server state set up by direct GET
 * requests. A request to a listener that never answers checks the loading popup and the fetch
 * error. Stored dates check the login bonus on a new day. Closing the user settings popup must set
 * the member icon again.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PopupTests
{
    [Fact]
    public void NicknamePopupAnswersEachServerCode()
    {
        using var game = new TestGame();
        using var http = new HttpClient();
        // Sends a blocking GET to the API so the server's users and names exist before the scene
        // asks; the response is disposed unread.
        void Get(string query) => http.Send(new HttpRequestMessage(HttpMethod.Get, AppSettings.apiBaseUrl + query)).Dispose();
        Get("add_user?point=0");   // user 1
        Get("edit_user_name?user_id=1&name=taken");
        game.Store("user_member", "メンバーA");
        game.Store("user_id", "2");   // not known to the server yet
        game.Open("Top");
        game.Wait(1);
        game.Run("tap UserRankingButton");
        game.Wait(0.5);
        string title = "EditUserPopup(Clone)/Text";
        Assert.Equal("ニックネームを入力すると見れます", game.Text(title));
        string Answer(string name)
        {
            game.Run("type " + name);
            game.Run("tap YesButton");
            game.Wait(0.5);
            // GameObject.Find gives null once the popup is gone, so a null result means the name
            // was accepted and the popup closed.
            return GameObject.Find(title)?.GetComponent<Text>().text;
        }
        Assert.Equal("ニックネームが入力されていません", Answer(""));
        // User 2 is not on the server yet, so registering fails; the same name succeeds below once
        // user 2 has been added.
        Assert.Equal("登録できませんでした", Answer("mine"));
        Get("add_user?point=0");   // now user 2 exists
        // 41 characters is one more than the 40 the message allows.
        Assert.Equal("ニックネームは40文字まで", Answer(new string('あ', 41)));
        Assert.Equal("そのニックネームは利用されています", Answer("taken"));
        // Success closes the popup, stores the name and moves on to the UserRanking scene, as the
        // next two checks show.
        Assert.Null(Answer("mine"));
        Assert.Equal("mine", game.Stored("user_name"));
        Assert.Equal("UserRanking", SceneManager.GetActiveScene().name);
    }

    // The Yes popup's callback runs once it has moved out.
    [Fact]
    public void LevelButtonWithoutMemberShowsNoticeWhoseYesOpensMember()
    {
        using var game = new TestGame();
        game.Open("Top");
        game.Wait(1);
        game.Run("tap LevelButton");
        game.Wait(1);
        Assert.True(AppManager.IsQuizLoaded());
        Assert.Equal(Popup.NoUserMemberMessage, game.Text("YesPopup(Clone)/Text"));
        game.Run("tap YesButton");
        game.Wait(0.5);
        Assert.Equal("TopPopup", AppManager.GetPrevSceneName());
        Assert.Equal("Member", SceneManager.GetActiveScene().name);
    }

    // A server that takes the request and never answers, then drops it.
    [Fact]
    public void QuizRequestShowsLoadingThenFetchErrorWhenConnectionDrops()
    {
        using var game = new TestGame();
        game.Open("Top");
        game.Wait(1);
        // Port 0 lets the system pick a free port; the base URL is then pointed at it, so the quiz
        // request connects but gets no reply.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        AppSettings.apiBaseUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
        game.Run("tap LevelButton");
        GameObject loading = TestGame.Find<TopViewController>("TopViewController").loadingPopup;
        // The accepted connection stays open for 0.7 s so the loading text can be read; disposing
        // it drops the connection.
        using (silent.AcceptTcpClient()) {
            game.Wait(0.7);
            Assert.Equal("ロード中.", game.Text("LoadingPopup/Text"));
        }
        silent.Stop();
        // Runs at most 300 frames, so the test ends even if the loading popup never hides.
        for (int i = 0; i < 300 && loading.activeSelf; i++) {
            Engine.RunFrame();
        }
        Assert.False(loading.activeSelf);
        Assert.Equal(Popup.DataFetchError, game.Text("YesPopup(Clone)/Text"));
        game.Log.GetStringBuilder().Clear();
    }

    // Not on the first day (TopTests); on a later day 1 coin, 10 for a subscriber.
    [Fact]
    public void LoginBonusOnANewDayAddsCoinsAndShowsPopup()
    {
        foreach (var (subscribing, coins, image) in new[] { ("0", "1", "login_bonus"), ("1", "10", "login_bonus_subscriber") }) {
            using var game = new TestGame();
            // Yesterday's bonus date makes today a new day for the bonus check.
            game.Store("got_continue_point_today", TestGame.Day(-1));
            game.Store("subscribing", subscribing);
            game.Store("today", TestGame.Day(0));   // checked today: the stored state stands
            game.Open("Top");
            game.Wait(0.5);
            // Nothing was stored before, so the count is exactly the bonus: 1, or 10 for a
            // subscriber.
            Assert.Equal(coins, game.Stored("continue_point"));
            Assert.Equal(image, TestGame.Find<RawImage>("LoginBonusPopup(Clone)/BaseImage").texture.name);
            Assert.Equal(TestGame.Day(0), game.Stored("got_continue_point_today"));
            game.Run("tap CloseButton");
            game.Wait(0.5);
            Assert.Null(GameObject.Find("LoginBonusPopup(Clone)"));
        }
    }

    [Fact]
    public void UserSettingsPopupClosesAndUpdatesIcon()
    {
        using var game = new TestGame();
        game.Store("user_member", "メンバーB");
        game.Open("Top");
        game.Wait(1);
        game.Run("open Profile");
        game.Wait(0.1);
        RawImage icon = TestGame.Find<RawImage>("MemberIconImage");
        // The icon is cleared so that the name checked at the end can only come from closing the
        // popup.
        icon.texture = null;
        game.Run("tap UserSettingsButton");
        Assert.Contains("UserSettingsPopup(Clone) in", game.Screen());
        game.Run("tap CloseButton");
        game.Wait(0.5);
        Assert.Null(GameObject.Find("UserSettingsPopup(Clone)"));
        Assert.Equal("member_icon_2", icon.texture.name);
    }
}
