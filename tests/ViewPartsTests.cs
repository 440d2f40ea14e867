/*
 * Each test builds a bare GameObject tree inside a TestGame, attaches one view component, sets its
 * fields directly or via Scenes.Set, then advances time with Wait and checks the text, size or
 * child rows that result. Child parents a new object without keeping its world position.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewPartsTests
{
    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void BoardWrapsOnceItsTextHasLeft()
    {
        using var game = new TestGame();
        var go = new GameObject("Board");
        var board = go.AddComponent<Board>();
        Text text = Child("Text", go).AddComponent<Text>();
        board.contentText = text.gameObject;
        game.Wait(0.1);
        board.SetText("abcdefghij");
        float width = text.preferredWidth;
        // 750 is the design width, so a different value shows the size below came from the text
        // itself.
        Assert.NotEqual(750, width);
        Assert.Equal(width, text.rectTransform.sizeDelta.x);
        // It scrolls left 5 units a frame and starts again at 800 after passing -width.
        float least = 800, x = 0;
        // The loop ends on the first frame back at 800, capped at 600 frames (20 s at 30 a second)
        // so a board that never wraps fails instead of hanging.
        for (int frame = 0; frame < 600 && x != 800; frame++) {
            game.Wait(1 / 30.0);
            x = text.rectTransform.anchoredPosition.x;
            least = System.Math.Min(least, x);
        }
        Assert.Equal(800, x);
        // With 5-unit steps, the last position before the reset lies within one step of -width,
        // never past it.
        Assert.InRange(least, -width, -width + 5);
    }

    [Fact]
    public void TextAnimAddsOneLetterAnIntervalThenFinishesOnce()
    {
        using var game = new TestGame();
        var go = new GameObject("Question");
        Text text = go.AddComponent<Text>();
        var anim = go.AddComponent<TextAnim>();
        anim.textAnimInterval = 0.1f;
        int finished = 0;
        anim.onAnimFinished = () => finished++;
        // The first letter shows at once, each later one 0.1 s after the previous, and
        // onAnimFinished fires one interval after the last.
        anim.StartAnim("abc");
        Assert.Equal("a", text.text);
        game.Wait(0.05);
        Assert.Equal("a", text.text);
        game.Wait(0.05);
        Assert.Equal("ab", text.text);
        game.Wait(0.1);
        Assert.Equal("abc", text.text);
        Assert.Equal(0, finished);
        game.Wait(0.1);
        Assert.Equal(1, finished);
        game.Wait(1);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void BgImageCoversTallerAndWiderScreens()
    {
        using var game = new TestGame();
        // Against the 750 x 1334 design: a taller screen keeps the width, a wider one the height.
        foreach (var (w, h, x, y) in new[] { (500, 1200, 750f, 1800f), (1000, 1000, 1334f, 1334f), (750, 1334, 750f, 1334f) }) {
            UnityEngine.Screen.width = w;
            UnityEngine.Screen.height = h;
            var bg = new GameObject("BgImage");
            bg.AddComponent<BgImage>();
            game.Wait(0.01);
            Vector2 size = ((RectTransform)bg.transform).sizeDelta;
            Assert.Equal(x, size.x, 0.01f);
            Assert.Equal(y, size.y, 0.01f);
        }
    }

    [Fact]
    public void ScrollViewManagerFillsFifteenRows()
    {
        using var game = new TestGame();
        var cell = new GameObject("Cell");
        Child("Label", cell).AddComponent<Text>();
        var list = new GameObject("List");
        // The cell's Label Text is where each row's text is read, expected "item:0" to "item:14"
        // in child order.
        Scenes.Set(list.AddComponent<ScrollViewManager>(), "prefab", cell.transform);
        game.Wait(0.01);
        Assert.Equal(Enumerable.Range(0, 15).Select(i => "item:" + i),
            Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).GetComponentInChildren<Text>().text));
    }
}
