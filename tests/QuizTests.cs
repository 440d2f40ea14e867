/*
 * These tests drive the quiz scenes end to end through a TestGame. The helpers load the server's
 * quizzes and trim AppManager.quizList to the chosen ids, start a level with the host's command,
 * and then answer each step by reading the open view and tapping through Commands. Until waits
 * frame by frame between steps. The tests then assert on marks, lives, passes, time limits, score
 * texts, stored keys and the server's logs. All helpers share AppManager's static state and find
 * scene objects by path, so Load must come before Level, and each Answer before its Judge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuizTests
{
    // Top's LevelButton loads the server's quizzes; the ones with these ids are kept, in this
    // order (the demo list plays them so).
    internal static void Load(TestGame g, params int[] ids)
    {
        // The member is set only when none is stored, so a member a test stored beforehand is
        // kept.
        if (g.Stored("user_member") == "") {
            g.Store("user_member", "メンバーA");
        }
        g.Open("Top");
        g.Wait(2);
        Tap(g, "LevelButton");
        // Until polls IsQuizLoaded once a frame up to its cap and fails with the screen dump if
        // the quizzes never arrive.
        Until(g, AppManager.IsQuizLoaded);
        // First throws when an id is absent, so every id must exist on the server. Repeated ids
        // each become their own step, as GameOverAfterNextThenContinue plays quiz 1 three times.
        // keep is built before Clear because it reads from the list that gets cleared.
        var keep = ids.Select(i => AppManager.quizList.First(q => q.id == i)).ToList();
        AppManager.quizList.Clear();
        AppManager.quizList.AddRange(keep);
        // With this flag InitQuiz keeps the list's order; InitQuizDrawsAndLoadChoiceGroups gets a
        // reversed list back as 4, 3, 2, 1.
        AppManager.useDemoQuizList = true;
    }

    internal static void Play(TestGame g, int level, params int[] ids)
    {
        Load(g, ids);
        Level(g, level);
    }

    // The host's `level` command, until the quiz's first step is set up.
    internal static void Level(TestGame g, int level)
    {
        g.Run("level " + level);
        // It waits for both the controller and a non-empty step text, so callers can use Current
        // and Ctl right away.
        Until(g, () => Ctl() != null && g.Text("Canvas/Root/StepText") != "");
    }

    // Score once the running election's ranking has come back.
    internal static void Score(TestGame g)
    {
        // The point text counts as filled only when it is longer than three characters, so an
        // empty or short text keeps the loop going.
        Until(g, () => GameObject.Find("ScoreViewController") != null && g.Text("Canvas/Root/PointText").Length > 3);
    }

    internal static void Until(TestGame g, Func<bool> done)
    {
        // This runs at most 900 frames, and done is checked before each one, so a condition that
        // already holds runs no frame.
        for (int i = 0; i < 900 && !done(); i++) {
            Engine.RunFrame();
        }
        // done is checked once more after the loop, so a condition met on the last frame still
        // passes; a failure reports the screen dump.
        Assert.True(done(), g.Screen());
    }

    internal static void Tap(TestGame g, string path)
    {
        // A tap returns "" on success and an error text otherwise, such as "PassButton is not
        // interactable", so any refused tap fails the test with that text.
        Assert.Equal("", g.Run("tap " + path));
    }

    /// <summary>
    /// This is null while no QuizViewController is in the scene; the ?. then skips GetComponent.
    /// </summary>
    internal static QuizViewController Ctl() => GameObject.Find("QuizViewController")?.GetComponent<QuizViewController>();

    // The answer view open for answering, or null.
    internal static GameObject View()
    {
        QuizViewController c = Ctl();
        // While the overlay is up the step is being judged, so no view counts as open.
        if (c == null || c.overlay.activeSelf) {
            return null;
        }
        // A view counts only when it is active and its OkButton's GAui reports isIn, so taps never
        // land before the button has come in.
        return c.sceneTypeViews.FirstOrDefault(v => v.activeSelf && v.transform.Find("OkButton").GetComponent<GAui>().isIn);
    }

    internal static AppManager.Quiz Current(TestGame g) =>
        AppManager.quizList[int.Parse(g.Text("Canvas/Root/StepText").Split(' ')[0]) - 1];

    internal static string Label(Component c) => c.transform.Find("Text").GetComponent<Text>().text;

    /// <summary>
    /// It filters every child component of type T by name prefix, such as "Button" or "Toggle".
    /// </summary>
    internal static T[] Shown<T>(GameObject v, string prefix) where T : Component =>
        v.GetComponentsInChildren<T>().Where(c => c.name.StartsWith(prefix)).ToArray();

    // The order view's buttons in the answer's order: Order lists its items in the answer,
    // OrderBottom reads its group from the end.
    internal static List<Button> InOrder(AppManager.Quiz q, GameObject v)
    {
        // For Order quizzes the order is the answer split on semicolons, e.g. "a;b;c". Otherwise
        // it is the choiceId group reversed. A label missing from the order gets IndexOf -1 and
        // sorts first.
        var order = q.typeId == AppManager.QuizType.Order ? q.answer.Split(';').ToList()
            : AppManager.GetGroup(q.choiceId).AsEnumerable().Reverse().ToList();
        return Shown<Button>(v, "Button").OrderBy(b => order.IndexOf(Label(b))).ToList();
    }

    // Answers the open view as a player reading it would, rightly or (with nothing chosen) wrongly.
    internal static void Answer(TestGame g, bool right = true)
    {
        Until(g, () => View() != null);
        g.Wait(0.2);
        GameObject v = View();
        string prefix = v.name + "/";
        // Current reads the step text, so the quiz and the open view agree only with the list in
        // play order.
        AppManager.Quiz q = Current(g);
        string[] answers = q.answer.Split(';');
        if (right) {
            switch (v.GetComponent<TypeBaseView>()) {
                case TypeTextInput _:
                    g.Run("type " + answers[0]);
                    break;
                case TypeYesNoView _:
                    // Toggle1 is tapped when the question text is exactly question + answer +
                    // questionExt, and Toggle2 when it is anything else.
                    bool shown = g.Text("Canvas/Root/QuestionText") == q.question + q.answer + q.questionExt;
                    Tap(g, prefix + (shown ? "Toggle1" : "Toggle2"));
                    break;
                case TypeOrderView _:
                    // Buttons that are no longer interactable are skipped, and the rest are tapped
                    // in the answer's order.
                    foreach (Button b in InOrder(q, v).Where(b => b.interactable)) {
                        Tap(g, prefix + b.name);
                    }
                    break;
                case TypeBlankView _:
                    string need = q.answer;
                    // Each letter already shown in FormImage is removed once from the answer. For
                    // example, answer "ABCA" with "A" shown leaves "BCA". Each letter left is then
                    // tapped on the first interactable button with that label. A shown letter not
                    // in the answer makes IndexOf -1, and Remove throws.
                    foreach (Text t in v.transform.Find("FormImage").GetComponentsInChildren<Text>()) {
                        need = t.text == "" ? need : need.Remove(need.IndexOf(t.text), 1);
                    }
                    foreach (char c in need) {
                        Tap(g, prefix + Shown<Button>(v, "Button").First(b => b.interactable && Label(b) == c.ToString()).name);
                    }
                    break;
                default:
                    // The remaining views tap every toggle whose label is one of the
                    // semicolon-separated answers.
                    foreach (Toggle t in Shown<Toggle>(v, "Toggle").Where(t => answers.Contains(Label(t)))) {
                        Tap(g, prefix + t.name);
                    }
                    break;
            }
        }
        // OkButton is tapped in both cases, so with right false nothing is chosen and the step is
        // judged wrong.
        Tap(g, prefix + "OkButton");
    }

    // The overlay's mark once it shows ("" for a pass), else null.
    internal static string Mark()
    {
        QuizViewController c = Ctl();
        // There is no null check on the controller, so Mark needs one in the scene, which Level
        // has waited for.
        Image i = c.overlayImage.GetComponent<Image>();
        // It returns null while the overlay is hidden. An enabled image gives its sprite name,
        // which these tests expect as seikai001 for a right answer and huseikai001 for a wrong one
        // or a time-out. A disabled image gives "", as after a pass.
        return !c.overlay.activeSelf ? null : i.enabled ? i.sprite.name : "";
    }

    // The overlay's mark for the answer just given, once its popup is in; then Next.
    internal static string Judge(TestGame g, bool next = true)
    {
        Until(g, () => Mark() != null);
        string mark = Mark();
        // It waits until the popup's GAui is fully in. With next false the popup stays open, so
        // the ads and mistake tests can act on it.
        Until(g, () => GameObject.Find("Overlay/Popup")?.GetComponent<GAui>().isIn == true);
        if (next) {
            Tap(g, "NextButton");
        }
        return mark;
    }

    /// <summary>
    /// This is life image i's sprite name, such as main_question_life1 or main_question_life2.
    /// </summary>
    static string Life(int i) => TestGame.Find<Image>("Root/LifeImage" + i).sprite.name;

    [Theory]
    [InlineData(0, 32)]  // 2 a right answer at level 0, 8 right, doubled for all right
    public void EveryTypeAnsweredRightReachesScore(int level, int points)
    {
        using var game = new TestGame();
        // One quiz of each scene type: choice, text input, multi, yes/no, 4 and 8 photos, order, blank.
        Play(game, level, 1, 5, 7, 9, 17, 18, 11, 3);
        for (int i = 0; i < 8; i++) {
            Answer(game);
            Assert.Equal("seikai001", Judge(game));
        }
        Score(game);
        Assert.Equal(points + " pt", game.Text("Score/Text1"));
        Assert.Equal("100 %", game.Text("Score/Text2"));
        Assert.Equal("8 問", game.Text("Score/Text3"));
        Assert.Equal(points.ToString(), game.Stored("total_point"));
        Assert.Equal("8", game.Stored("answer_correct_count"));
        Assert.Equal("1", game.Stored("total_quiz_try_count"));
        // A full first run at level 0 leaves one try and unlocks level 1.
        Assert.Equal((level + 1).ToString(), game.Stored("unlocked_level_id"));
    }

    [Fact]
    public void WrongPassAndTimeOutAreLoggedAtTheEnd()
    {
        using var game = new TestGame();
        // Quizzes 1, 2 and 5 are played at level 3, starting with one pass.
        Play(game, 3, 1, 2, 5);
        Assert.Equal("1 / 1", game.Text("Root/PassText"));
        Answer(game, false);
        Assert.Equal("huseikai001", Judge(game));
        // Each outcome changes one life image. The wrong answer leaves image 3 at
        // main_question_life2, the pass leaves image 2 at main_question_life1, and the time-out
        // turns image 2 to main_question_life2.
        Assert.Equal("main_question_life2", Life(3));
        Until(game, () => View() != null);
        Tap(game, "TypeChoice4View/PassButton");
        Assert.Equal("", Judge(game));
        Assert.Equal("0 / 1", game.Text("Root/PassText"));
        Assert.Equal("main_question_life1", Life(2));
        // No passes left: the next view's button is off. Level 3 halves the text input's 10 s.
        Until(game, () => View() != null);
        Assert.Contains("PassButton is not interactable", game.Run("tap TypeTextInput/PassButton"));
        // Half of 10 s is 5 s. At 4.9 s there is no mark yet, and by 5.1 s the time-out shows the
        // wrong mark.
        game.Wait(4.9);
        Assert.Null(Mark());
        game.Wait(0.2);
        Assert.Equal("huseikai001", Judge(game));
        Assert.Equal("main_question_life2", Life(2));
        Score(game);
        // Text4 counts the wrong answer and the time-out together as 2, and Text5 counts the one
        // pass.
        Assert.Equal(new[] { "0 pt", "0 %", "0 問", "2 問", "1 問" },
            Enumerable.Range(1, 5).Select(i => game.Text("Score/Text" + i)));
        // complete, continues, level, then quiz id, type id, result (0 wrong, 2 pass) a step
        Assert.Equal(("1", "1,0,3,1,1,0,2,1,2,5,4,0"), game.Server.Logs.Single());
    }

    [Fact]
    public void GameOverAfterNextThenContinue()
    {
        using var game = new TestGame();
        game.Store("continue_point", "2");
        // The pass on quiz 2 leaves "2 / 3", then three wrong answers on quiz 1 use up the lives.
        Play(game, 0, 2, 1, 1, 1, 5);
        Until(game, () => View() != null);
        Tap(game, "TypeChoice4View/PassButton");
        Judge(game);
        Assert.Equal("2 / 3", game.Text("Root/PassText"));
        for (int i = 0; i < 3; i++) {
            Answer(game, false);
            // Next is held back on the third wrong answer, so the test can check that game over
            // comes only once Next is tapped.
            Judge(game, i < 2);
        }
        GAui gameOver = TestGame.Find<GAui>("Canvas/GameOver");
        Assert.False(gameOver.isIn);
        Tap(game, "NextButton");
        Assert.True(gameOver.isIn);
        // The game over's coin makes 3, enough for one continue.
        Assert.Contains("所持コイン：3枚", game.Text("ContinuePopup/Text"));
        Tap(game, "ContinuePopup/YesButton");
        // The continue takes all 3 coins, leaving "0", and brings back 3 / 3 passes and all three
        // lives.
        Assert.Equal("0", game.Stored("continue_point"));
        Assert.Equal("3 / 3", game.Text("Root/PassText"));
        Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal("main_question_life1", Life(i)));
        Tap(game, "NextButton");
        Answer(game);
        Assert.Equal("seikai001", Judge(game));
        Score(game);
        // The log traced: head 1,1,0, then quiz 2 pass (2,1,2), quiz 1 wrong three times (1,1,0),
        // and quiz 5 type 4 right (5,4,1).
        Assert.Equal("1,1,0,2,1,2,1,1,0,1,1,0,1,1,0,5,4,1", game.Server.Logs.Single().log);
    }

    // The banner steps aside for the answer and comes back; the rectangle shows only meanwhile.
    [Fact]
    public void AdsStepAsideForTheAnswerAndGoForSubscribers()
    {
        using (var game = new TestGame()) {
            Play(game, 0, 1, 5);
            var banner = TestGame.Find<ZucksBanner>("ZucksBanner");
            var rectangle = TestGame.Find<ZucksRectangle>("ZucksRectangle");
            Answer(game);
            // Without Next the popup stays open; there the banner is hidden and the rectangle
            // shown, and Next plus 0.5 s swaps them back.
            Judge(game, false);
            Assert.False(banner.isShown);
            Assert.True(rectangle.isShown);
            Tap(game, "NextButton");
            game.Wait(0.5);
            Assert.True(banner.isShown);
            Assert.False(rectangle.isShown);
        }
        using (var game = new TestGame()) {
            game.Store("subscribing", "1");
            // A subscribing user with today's date gets neither a banner nor an interstitial
            // object.
            game.Store("today", TestGame.Day(0));
            Play(game, 0, 1);
            Assert.Null(GameObject.Find("ZucksBanner"));
            Assert.Null(GameObject.Find("ZucksInterstitial"));
        }
    }

    [Fact]
    public void MistakeReportReachesServer()
    {
        using var game = new TestGame();
        Play(game, 0, 9);
        Answer(game, false);
        Judge(game, false);
        Tap(game, "ReportMistakeButton");
        Until(game, () => GameObject.Find("YesPopup(Clone)/Text") != null);
        Assert.Equal("間違い報告ありがとうございました！", game.Text("YesPopup(Clone)/Text"));
        // The server records a single report pairing "1" with quiz id 9.
        Assert.Equal(("1", "9"), game.Server.Mistakes.Single());
    }

    [Fact]
    public void TimeLimitPerTypeShorterOnLevels3And5()
    {
        using var game = new TestGame();
        // The list is loaded once and played at three levels in turn, with Score reached before
        // each next Level.
        Load(game, 1, 5, 7, 9, 17, 18, 11, 3);
        // Seconds by scene type; levels 3 and 5 halve them, but order and blank get two thirds.
        var limits = new[] { "10.00", "10.00", "20.00", "30.00", "10.00", "20.00", "10.00", "10.00" };
        var shorter = new[] { "5.00", "5.00", "10.00", "15.00", "5.00", "10.00", "6.67", "6.67" };
        foreach (int level in new[] { 0, 3, 5 }) {
            Level(game, level);
            for (int i = 0; i < 8; i++) {
                Until(game, () => game.Text("Root/StepText") == i + 1 + " / 8");
                // Limits show with two decimals and "sec". For example, order at level 3 is 10 ×
                // 2/3 = 6.67.
                Assert.Equal((level == 0 ? limits : shorter)[i] + "sec", game.Text("Root/TimeLimitText"));
                Answer(game);
                Judge(game);
            }
            Score(game);
        }
    }

    [Fact]
    public void PointsPerLevelAndUnlockFromTheHighestLevel()
    {
        using var game = new TestGame();
        game.Store("unlocked_level_id", "3");
        Play(game, 1, 1, 2);
        Answer(game);
        Judge(game);
        Answer(game, false);
        Judge(game);
        Score(game);
        // 4 a right answer at level 1, not doubled; level 1 is below the unlocked 3.
        Assert.Equal("4 pt", game.Text("Score/Text1"));
        Assert.Equal("3", game.Stored("unlocked_level_id"));
        Level(game, 3);
        for (int i = 0; i < 2; i++) {
            Answer(game);
            Judge(game);
        }
        Score(game);
        Assert.Equal("40 pt", game.Text("Score/Text1"));
        // Clearing the unlocked level 3 raises the unlock to 4, and total_point sums both runs: 4
        // + 40 = 44.
        Assert.Equal("4", game.Stored("unlocked_level_id"));
        Assert.Equal("44", game.Stored("total_point"));
    }

    [Fact]
    public void InitQuizDrawsAndLoadChoiceGroups()
    {
        using var game = new TestGame();
        Load(game, Enumerable.Range(1, 30).ToArray());
        AppManager.useDemoQuizList = false;
        // Nonzero counters show that InitQuiz zeroes them.
        AppManager.answerCorrectCount = 5;
        AppManager.plusPoint = 9;
        AppManager.InitQuiz();
        Assert.Equal((0, 0), (AppManager.answerCorrectCount, AppManager.plusPoint));
        var drawn = Enumerable.Range(0, AppManager.GetQuizStepNum()).Select(_ => AppManager.GetQuiz().id).ToList();
        // Without the demo list, InitQuiz draws 10 distinct quizzes that are not simply the first
        // ten in order.
        Assert.Equal(10, drawn.Count);
        Assert.Equal(drawn, drawn.Distinct());
        Assert.NotEqual(Enumerable.Range(1, 10), drawn);
        // With only 4 quizzes left, the step count follows the list size.
        AppManager.quizList.RemoveRange(4, 26);
        AppManager.InitQuiz();
        Assert.Equal(4, AppManager.GetQuizStepNum());
        AppManager.useDemoQuizList = true;
        AppManager.quizList.Reverse();
        AppManager.InitQuiz();
        Assert.Equal(new[] { 4, 3, 2, 1 }, Enumerable.Range(0, 4).Select(_ => AppManager.GetQuiz().id));

        Func<string, string, ChoiceData> c = (id, text) => new ChoiceData { choice_id = id, choice = text };
        // LoadChoice groups choices by choice_id in their given order, so "a" gets x and then z.
        AppManager.LoadChoice(new QuizResponseData { choice = new[] { c("a", "x"), c("b", "y"), c("a", "z") } });
        Assert.Equal(new[] { "x", "z" }, AppManager.GetGroup("a"));
        Assert.Equal(new[] { "y" }, AppManager.GetGroup("b"));
    }
}
