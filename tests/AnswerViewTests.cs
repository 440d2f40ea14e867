using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static QuizTests;

public class AnswerViewTests
{
    // Turns on the open view's shown toggles whose labels pass, then taps OK.
    static void Pick(TestGame g, Func<string, bool> on)
    {
        Until(g, () => View() != null);
        GameObject v = View();
        foreach (Toggle t in Shown<Toggle>(v, "Toggle").Where(t => on(Label(t))).ToList()) {
            Tap(g, v.name + "/" + t.name);
        }
        Tap(g, v.name + "/OkButton");
    }

    static string Form(GameObject v, string path) => v.transform.Find(path).GetComponent<Text>().text;

    [Fact]
    public void ChoiceIsRightWhenOnlyTheAnswersToggleIsOn()
    {
        using var game = new TestGame();
        Play(game, 2, 1, 1, 1); // level 2 shows four toggles
        string answer = AppManager.quizList[0].answer;
        // The answer's toggle with another on is wrong, and so are all the others.
        int others = 0;
        Pick(game, l => l == answer || others++ == 0);
        Assert.Equal("huseikai001", Judge(game));
        Pick(game, l => l != answer);
        Assert.Equal("huseikai001", Judge(game));
        Until(game, () => View() != null);
        Tap(game, "TypeChoice4View/Toggle1");
        Tap(game, "TypeChoice4View/ClearButton");
        Assert.False(TestGame.Find<Toggle>("TypeChoice4View/Toggle1").isOn);
        Pick(game, l => l == answer);
        Assert.Equal("seikai001", Judge(game));
    }

    [Fact]
    public void MultiAndPhotoViewsWantExactlyTheShownAnswers()
    {
        using var game = new TestGame();
        Load(game, 7, 17, 20);
        // The multi view, the 4-photo view (one answer) and the 8-photo view (two answers), three
        // times each: all shown answers, one left out, one decoy more.
        foreach (AppManager.Quiz q in AppManager.quizList.ToList()) {
            AppManager.quizList.Clear();
            AppManager.quizList.AddRange(new[] { q, q, q });
            Level(game, 0);
            var answers = q.answer.Split(';');
            Pick(game, l => answers.Contains(l));
            Assert.Equal("seikai001", Judge(game));
            int n = 0;
            Pick(game, l => answers.Contains(l) && n++ > 0);
            Assert.Equal("huseikai001", Judge(game));
            n = 0;
            Pick(game, l => answers.Contains(l) || n++ == 0);
            Assert.Equal("huseikai001", Judge(game, false));
        }
    }

    // A group of eight holding five answers (multi view, eight asked for at level 2) and the seven
    // members holding six (8-photo view): four answers are shown, with only the decoys that are left.
    [Fact]
    public void MultiViewsShowNoMoreDecoysThanTheGroupHolds()
    {
        using var game = new TestGame();
        Load(game, 7, 20);
        AppManager.quizList[0].choiceId = "animals";
        AppManager.quizList[0].answer = "ねずみ;うさぎ;ねこ;いぬ;ひつじ";
        AppManager.quizList[1].answer = "メンバーA;メンバーB;メンバーC;メンバーD;メンバーE;メンバーF";
        Level(game, 2);
        foreach (int shown in new[] { 7, 5 }) {
            Until(game, () => View() != null);
            var answers = Current(game).answer.Split(';');
            Toggle[] toggles = Shown<Toggle>(View(), "Toggle");
            Assert.Equal(shown, toggles.Length);
            Assert.Equal(4, toggles.Count(t => answers.Contains(Label(t))));
            Pick(game, l => answers.Contains(l));
            Assert.Equal("seikai001", Judge(game));
        }
    }

    [Fact]
    public void YesNoShownStatementDecides()
    {
        using var game = new TestGame();
        Play(game, 0, 9, 10, 9, 10, 9, 10, 9);
        var seen = new HashSet<bool>();
        for (int i = 0; i < 7; i++) {
            Until(game, () => View() != null);
            AppManager.Quiz q = Current(game);
            bool shownTrue = game.Text("Root/QuestionText") == q.question + q.answer + q.questionExt;
            seen.Add(shownTrue);
            // The sixth is answered the other way, the last both ways.
            Tap(game, "TypeYesNoView/" + (shownTrue == (i < 5) ? "Toggle1" : "Toggle2"));
            if (i == 6) {
                Tap(game, "TypeYesNoView/" + (shownTrue ? "Toggle1" : "Toggle2"));
            }
            Tap(game, "TypeYesNoView/OkButton");
            Assert.Equal(i < 5 ? "seikai001" : "huseikai001", Judge(game, i < 6));
        }
        Assert.Equal(2, seen.Count);
    }

    [Fact]
    public void TextInputNeedsAnExactAnswerOrAnyOneOfMany()
    {
        using var game = new TestGame();
        Play(game, 0, 5, 5, 15);
        foreach (var (typed, mark) in new[] { ("7", "seikai001"), ("7人", "huseikai001"), ("メンバーC", "seikai001") }) {
            Until(game, () => View() != null);
            game.Run("type " + typed);
            Assert.Equal(typed, game.Text("TypeTextInput/FormImage/Text"));
            Tap(game, "TypeTextInput/OkButton");
            Assert.Equal(mark, Judge(game));
        }
    }

    [Fact]
    public void OrderHintsAreSkippedAndAPartlyFilledFormIsWrong()
    {
        using var game = new TestGame();
        // The first is left partly filled; the others are filled, cleared and filled again.
        Play(game, 0, 11, 13, 11, 13, 11);
        for (int step = 0; step < 5; step++) {
            Until(game, () => View() != null);
            game.Wait(0.2);
            GameObject v = View();
            List<Button> order = InOrder(Current(game), v);
            Func<int, string> slot = i => Form(v, "FormImage/Text" + (i + 1));
            // Level 0 fills two slots with the letter of the button that belongs there, greyed out.
            var hints = Enumerable.Range(0, 4).Where(i => slot(i) != "").ToList();
            Assert.Equal(2, hints.Count);
            Assert.All(hints, i => Assert.Equal(order[i].name, "Button" + (slot(i)[0] - 'A' + 1)));
            Assert.All(hints, i => Assert.False(order[i].interactable));
            var rest = Enumerable.Range(0, 4).Except(hints).ToList();
            foreach (int i in step > 0 ? rest : rest.Take(1)) {
                Tap(game, "TypeOrderView/" + order[i].name);
                Assert.Equal(order[i].name, "Button" + (slot(i)[0] - 'A' + 1));
            }
            if (step > 0) {
                // Two clears take back the two taps, stepping back over the hints to the start;
                // the form is then filled again.
                Tap(game, "TypeOrderView/ClearButton");
                Tap(game, "TypeOrderView/ClearButton");
                Assert.All(rest, i => Assert.Equal("", slot(i)));
                Assert.False(TestGame.Find<Button>("TypeOrderView/ClearButton").interactable);
                rest.ForEach(i => Tap(game, "TypeOrderView/" + order[i].name));
            }
            Tap(game, "TypeOrderView/OkButton");
            Assert.Equal(step > 0 ? "seikai001" : "huseikai001", Judge(game));
        }
    }

    [Fact]
    public void BlankFillsInOrderClearUndoesTheLastAndDecoysDifferFromTheAnswer()
    {
        using var game = new TestGame();
        Play(game, 2, 3, 4);
        for (int step = 0; step < 2; step++) {
            Until(game, () => View() != null);
            GameObject v = View();
            string answer = Current(game).answer;
            Button[] buttons = Shown<Button>(v, "Button");
            Assert.Equal(18, buttons.Select(Label).Distinct().Count());
            Assert.Equal(answer.Length, buttons.Count(b => answer.Contains(Label(b))));
            // The first word is typed in order, the second backwards: each letter fills the next slot.
            string typed = step == 0 ? answer : new string(answer.Reverse().ToArray());
            for (int i = 0; i < typed.Length; i++) {
                Tap(game, "TypeBlankView/" + buttons.First(b => Label(b) == typed[i].ToString()).name);
                Assert.Equal(typed[i].ToString(), Form(v, "FormImage/Form/Blank" + (i + 1) + "/Text"));
            }
            if (step == 0) {
                Tap(game, "TypeBlankView/ClearButton");
                Assert.Equal("", Form(v, "FormImage/Form/Blank" + typed.Length + "/Text"));
                Assert.Equal(typed[typed.Length - 2].ToString(), Form(v, "FormImage/Form/Blank" + (typed.Length - 1) + "/Text"));
                Tap(game, "TypeBlankView/" + buttons.First(b => Label(b) == typed[typed.Length - 1].ToString()).name);
            }
            Tap(game, "TypeBlankView/OkButton");
            Assert.Equal(step == 0 ? "seikai001" : "huseikai001", Judge(game));
        }
    }
}
