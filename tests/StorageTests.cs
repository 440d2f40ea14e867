/*
 * These tests check the local storage helpers, the continue point model and DemoManager's flags.
 * Each runs in a fresh TestGame, so every key starts unset in an empty save folder. Values are
 * written and read both through the game's classes and through game.Stored and Store.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StorageTests
{
    [Fact]
    public void EmptyOrMissingReadAsDefaults()
    {
        using var game = new TestGame();
        var store = new GameObject("Store").AddComponent<LocalStorage>();
        // A missing key reads as "".
        Assert.Equal("", store.Load("k"));
        Assert.Equal("d", LocalStorageUtils.LoadWithDefault("k", "d"));
        // An empty stored value counts as missing, so LoadWithDefault still returns the default.
        store.Save("k", "");
        Assert.Equal("d", LocalStorageUtils.LoadWithDefault("k", "d"));
        LocalStorageUtils.Save("k", "7");
        Assert.Equal("7", LocalStorageUtils.LoadWithDefault("k", "d"));
        // One plain file a key under the save folder.
        Assert.Equal("7", File.ReadAllText(Path.Combine(game.Save, "k.txt")));
    }

    [Fact]
    public void ContinuePointsStayWithin30()
    {
        using var game = new TestGame();
        var points = new ContinuePointModel();
        Assert.Equal(0, points.GetPoint());
        points.AddPoint(25);
        Assert.Equal(25, points.GetPoint());
        // Adding 10 to 25 caps at 30 rather than 35; removing 3 then leaves 27, and an emptied key
        // reads as 0.
        points.AddPoint(10);
        Assert.Equal("30", game.Stored("continue_point"));
        points.RemovePoint(3);
        Assert.Equal(27, points.GetPoint());
        game.Store("continue_point", "");
        Assert.Equal(0, points.GetPoint());
    }

    [Fact]
    public void DemoListLatchesOffUntilReset()
    {
        using var game = new TestGame();
        game.Store("use_demo_quiz_list", "1");
        game.Open("Top");
        // Top clears the latch at launch; the server's quiz data (mode 0) latches it again.
        Assert.Equal("0", game.Stored("use_demo_quiz_list"));
        game.Wait(2);
        game.Run("tap LevelButton");
        game.Wait(2);
        Assert.False(AppManager.useDemoQuizList);
        Assert.Equal("1", game.Stored("use_demo_quiz_list"));
        // After the reset, asking with 1 returns true each time. Asking with 2 returns false and
        // latches off, so asking with 1 again returns false.
        Assert.False(DemoManager.GetUseDemoQuizList(1));
        DemoManager.ResetUseDemoQuizList();
        Assert.True(DemoManager.GetUseDemoQuizList(1));
        Assert.True(DemoManager.GetUseDemoQuizList(1));
        Assert.False(DemoManager.GetUseDemoQuizList(2));
        Assert.False(DemoManager.GetUseDemoQuizList(1));
    }

    [Fact]
    public void ReviewStateAndReleaseFlag()
    {
        using var game = new TestGame();
        // A fresh game starts at GO_CHECK_TO_SERVER, and ResetAppReview returns to it.
        Assert.True(DemoManager.IsAppReview(DemoManager.AppReviewState.GO_CHECK_TO_SERVER));
        DemoManager.SetAppReview(DemoManager.AppReviewState.SHOW_APP_REVIEW_POPUP);
        Assert.True(DemoManager.IsAppReviewShowAppReviewPopup());
        DemoManager.SetAppReview(DemoManager.AppReviewState.APP_REVIEWED);
        Assert.False(DemoManager.IsAppReviewShowAppReviewPopup());
        Assert.True(DemoManager.IsAppReview(DemoManager.AppReviewState.APP_REVIEWED));
        DemoManager.ResetAppReview();
        Assert.True(DemoManager.IsAppReview(DemoManager.AppReviewState.GO_CHECK_TO_SERVER));

        DemoManager.LoadAppReleased();
        // A missing app_released loads as 0. After storing "1" it loads as 1, and SaveAppReleased
        // writes that 1 back over the emptied key.
        Assert.Equal(0, DemoManager.GetAppReleased());
        game.Store("app_released", "1");
        DemoManager.LoadAppReleased();
        Assert.Equal(1, DemoManager.GetAppReleased());
        game.Store("app_released", "");
        DemoManager.SaveAppReleased();
        Assert.Equal("1", game.Stored("app_released"));
    }
}
