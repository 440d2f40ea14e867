using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static QuizTests;

public class QuizImageTests
{
    // Quiz id, material, then for each parameter: its name, its value when the quiz starts, and
    // its values at the start, middle and end of the time. Bars are 1/15 of the photo wide (1/30
    // when two) and sweep their centres from half a width inside one edge to the other; the
    // mosaic's blocks grow from 15 to 70 by the 1.5th power of the time gone.
    static readonly object[][] Masks = {
        new object[] { 17, "Mosaic", "_BlockNum", 15f, 15f, 34.445f, 70f },
        new object[] { 21, "BarVMask", "_Position", -1f, .0333f, .9667f, .0333f, "_Width", .0667f, .0667f, .0667f, .0667f },
        new object[] { 23, "BarHMask", "_Position", -1f, .0333f, .9667f, .0333f, "_Width", .0667f, .0667f, .0667f, .0667f },
        // Circles: x = cos(2πt)/2 + 1/2, the second 0.1 behind; its y swings a quarter about 1/2.
        new object[] { 25, "CircleMask", "_Point1X", -1f, 1f, 0f, 1f, "_Point2X", -1f, .9045f, .0955f, .9045f,
            "_Point2Y", -1f, .2622f, .2622f, .2622f, "_Radius", .125f, .125f, .125f, .125f },
        new object[] { 27, "TwoBarVMask", "_Position", -1f, .0167f, .5f, .9833f, "_Position2", -1f, .9833f, .0167f, .9833f,
            "_Width", .0333f, .0333f, .0333f, .0333f },
        new object[] { 29, "TwoBarHMask", "_Position", -1f, .0167f, .5f, .9833f, "_Position2", -1f, .9833f, .0167f, .9833f },
    };

    [Fact]
    public void MasksSweepOverTheTimeAndTheAnswerShowsThePhoto()
    {
        using var game = new TestGame();
        Play(game, 0, Masks.Select(m => (int)m[0]).Append(19).ToArray());
        RawImage raw = TestGame.Find<RawImage>("Root/QuestionImage");
        for (int k = 0; k < Masks.Length; k++) {
            object[] m = Masks[k];
            Until(game, () => game.Text("Root/StepText") == k + 1 + " / 7");
            Assert.Equal(m[1], raw.material.name);
            for (int t = -1; t < 3; t++) {
                if (t >= 0) {
                    raw.GetComponent<QuizImage>().UpdateParams(10, new[] { 10f, 5f, 0f }[t]);
                }
                for (int p = 2; p < m.Length; p += 5) {
                    Assert.Equal((float)m[p + 2 + t], raw.material.GetFloat((string)m[p]), 0.001);
                }
            }
            Answer(game);
            Until(game, () => Mark() != null);
            Assert.Equal("UI/Default", raw.material.name);
            Judge(game);
        }
        // Two photos: no mask, and the answer's photo replaces the question's.
        var photos = new QuizImages();
        Until(game, () => game.Text("Root/StepText") == "7 / 7");
        Assert.Equal("UI/Default", raw.material.name);
        Assert.Same(photos.GetTexture("photo03"), raw.texture);
        Answer(game);
        Until(game, () => Mark() != null);
        Assert.Same(photos.GetTexture("photo09"), raw.texture);
        Judge(game);
        Score(game);
    }
}
