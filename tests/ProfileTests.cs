/*
 * Checks the Profile scene: statistics built from stored counters, a reset that zeroes only the
 * per-answer counts, and sound toggles that store off and stop the music.
 */
using Xunit;

public class ProfileTests
{
    [Fact]
    public void StatsFromStoredCountsAndResetClearsOnlyAnswerCounts()
    {
        using var game = new TestGame();
        game.Store("total_quiz_try_count", "5");
        game.Store("total_answer_correct_count", "7");
        game.Store("answer_correct_count", "2");
        game.Store("answer_incorrect_count", "1");
        game.Store("answer_pass_count", "4");
        game.Open("Profile");
        Assert.Equal("5 回", game.Text("Profile/Text1_2"));
        Assert.Equal("7 問", game.Text("Profile/Text1_3"));
        // 2 of 2 + 1 (passes not counted) is 66.7 %, truncated.
        Assert.Equal("66 %", game.Text("Profile/Text2_1"));
        Assert.Equal("2 問", game.Text("Profile/Text2_2"));
        Assert.Equal("1 問", game.Text("Profile/Text2_3"));
        Assert.Equal("4 問", game.Text("Profile/Text2_4"));
        game.Run("tap ResetButton");
        // With no answers left the rate shows 0 %, not an error from dividing by zero.
        Assert.Equal("0 %", game.Text("Profile/Text2_1"));
        foreach (string key in new[] { "answer_correct_count", "answer_incorrect_count", "answer_pass_count" }) {
            Assert.Equal("0", game.Stored(key));
        }
        Assert.Equal("5", game.Stored("total_quiz_try_count"));
        Assert.Equal("7", game.Stored("total_answer_correct_count"));
        // The try count text keeps its value, so the reset leaves the totals alone.
        Assert.Equal("5 回", game.Text("Profile/Text1_2"));
    }

    [Fact]
    public void SoundTogglesStoreOffAndStopBgm()
    {
        using var game = new TestGame();
        game.Open("Top");
        game.Wait(1);
        game.Run("open Profile");
        game.Wait(0.1);
        // Music started when Top opened and keeps playing in Profile.
        Assert.Contains("playing bgm", game.Screen());
        game.Run("tap SeToggle");
        game.Run("tap BgmToggle");
        Assert.Equal("0", game.Stored("sound_se"));
        Assert.Equal("0", game.Stored("sound_bgm"));
        // Turning SE off also stops sound effects from playing, beyond storing "0".
        Assert.False(SoundManager.Instance.IsPlaySe());
        Assert.DoesNotContain("playing bgm", game.Screen());
        game.Run("tap BgmToggle");
        Assert.Equal("1", game.Stored("sound_bgm"));
        Assert.Contains("playing bgm", game.Screen());
    }
}
