using System;
using System.IO;
using UnityEngine;
using Xunit;

public class TopTests
{
    [Fact]
    public void FirstStartRegistersUserAndShowsLastElection()
    {
        using var game = new TestGame();
        game.Store("user_member", "メンバーA");
        game.Open("Top");
        game.Wait(2);
        Assert.Equal("1", game.Stored("user_id"));
        Assert.Equal("第3回総選挙", game.Text("RankingHeader/TitleImage/Text"));
        Assert.Equal("第4回総選挙開催中！！！　クイズに答えてメンバーAを応援しよう！！！", game.Text("Board/Text"));
        Assert.Equal("総選挙結果：メンバーAがセンター獲得！！", game.Text("Root/CommentText"));
        // The server's version equals the app's: no popup, the check is done for today.
        Assert.DoesNotContain("YesPopup", game.Screen());
        Assert.Equal(TestGame.Day(0), AppManager.checkUpdateDate);
        // No login bonus on the first day, only its date; the image cache is made.
        Assert.DoesNotContain("LoginBonusPopup", game.Screen());
        Assert.Equal("", game.Stored("continue_point"));
        Assert.Equal(TestGame.Day(0), game.Stored("got_continue_point_today"));
        Assert.True(Directory.Exists(Path.Combine(game.Save, "ImageCache")));
        Assert.Equal(TestGame.Day(0), game.Stored("image_cache_created_date"));
    }

    [Fact]
    public void OlderAppShowsUpdatePopupWhoseYesOpensStore()
    {
        using var game = new TestGame();
        Application.version = "0.9.0";
        game.Open("Top");
        game.Wait(2);
        Assert.Equal(Popup.ExistNewAppMessage, game.Text("YesPopup(Clone)/Text"));
        Assert.Equal("", AppManager.checkUpdateDate);
        game.Run("tap YesButton");
        game.Wait(0.5);
        Assert.Contains("OpenURL: market://details?id=com.sydatra.quiz.kismy", game.Log.ToString());
        Assert.Null(GameObject.Find("YesPopup(Clone)"));
    }

    // Parts are compared by place against the server's "1.0.0": "0.10.0" is older, "1.0" is the
    // same. A check already made today is not repeated; one made yesterday is.
    [Fact]
    public void VersionCheckComparesPartsByPlaceAndRunsOnceADay()
    {
        var cases = new (string version, int? checkedDay, bool popup)[] {
            ("0.10.0", null, true), ("1.0", null, false), ("0.9.0", 0, false), ("0.9.0", -1, true)
        };
        foreach (var (version, checkedDay, popup) in cases) {
            using var game = new TestGame();
            Application.version = version;
            string preset = checkedDay == null ? "" : TestGame.Day(checkedDay.Value);
            AppManager.checkUpdateDate = preset;
            game.Open("Top");
            game.Wait(2);
            Assert.True(popup == game.Screen().Contains(Popup.ExistNewAppMessage.Replace("\n", "\\n")), version);
            // Passed or skipped, the day counts as checked; for an outdated app it is left as it was.
            Assert.Equal(popup ? preset : TestGame.Day(0), AppManager.checkUpdateDate);
        }
    }

    [Fact]
    public void ImageCacheIsClearedFromTheSecondDayOn()
    {
        using var game = new TestGame();
        string photo = Path.Combine(game.Save, "ImageCache", "p.jpg");
        Directory.CreateDirectory(Path.GetDirectoryName(photo));
        foreach (var (days, kept) in new[] { (-1, true), (-2, false) }) {
            File.WriteAllText(photo, "x");
            game.Store("image_cache_created_date", TestGame.Day(days));
            game.Open("Top");
            game.Wait(1);
            Assert.Equal(kept, File.Exists(photo));
        }
    }

    // A resume quits (0.1 s later) only after a pause, for a subscriber whose store start is from an
    // earlier day; the back key quits at once.
    [Fact]
    public void ResumeQuitsExpiredSubscriberAndBackKeyQuits()
    {
        using var game = new TestGame();
        game.Open("Top");
        game.Wait(1);
        game.Run("back");
        Assert.True(Engine.QuitRequested);
        Engine.QuitRequested = false;
        var cases = new (string subscribing, int quitDay, bool pause, bool quits)[] {
            ("0", -1, true, false), ("1", 0, true, false), ("1", -1, false, false), ("1", -1, true, true)
        };
        foreach (var (subscribing, quitDay, pause, quits) in cases) {
            game.Store("subscribing", subscribing);
            game.Store("app_quit", TestGame.Day(quitDay));
            if (pause) {
                game.Run("pause");
            }
            game.Run("resume");
            Assert.False(Engine.QuitRequested);
            game.Wait(0.2);
            Assert.Equal(quits, Engine.QuitRequested);
        }
    }
}
