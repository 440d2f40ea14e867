using Xunit;

public class SmokeTest
{
    [Fact]
    public void TopOpens()
    {
        using var game = new TestGame();
        game.Open("Top");
        game.Wait(2);
        string screen = game.Screen();
        Assert.Contains("scene Top", screen);
        AppManager.quizList.Add(new AppManager.Quiz());
        using var game2 = new TestGame();
        Assert.Empty(AppManager.quizList);
        Assert.Equal(46, AppManager.randomLetterList.Length);
    }
}
