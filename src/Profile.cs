/*
 * Shows quiz statistics on two groups of Text labels found by child name. It reads the stored
 * counters from a LocalStorage component on the same GameObject and the point total from
 * AppManager. Start fills the labels with zeros, fills them again through UpdateParams, and wires
 * the reset button. Resetting clears only the second group's three counters and leaves the point
 * total and both all-time totals as they are.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Profile : MonoBehaviour
{
    void Start()
    {
        this.SetParams1("0", "0", "0");
        this.SetParams2("0", "0", "0", "0");
        this.UpdateParams();

        // Transform.Find returns null when no child has that name, so without a ResetButton child
        // this line throws and no listener is added.
        Button resetButton = this.gameObject.transform.Find ("ResetButton").GetComponent<Button>();
        resetButton.onClick.AddListener(delegate(){
            SoundManager.Instance.PlayClickSound();
            this.ResetParams();
        });
    }

    public void UpdateParams()
    {
        string userPoint = AppManager.userPoint.ToString();
        // Each counter is loaded as a string with "0" as the fallback, so a key that was never
        // saved shows as zero. The strings go to the labels as they are, except correct and
        // incorrect, which GetCorrectRate parses.
        string totalQuizTryCount = this.GetComponent<LocalStorage>().LoadWithDefault<string>("total_quiz_try_count", "0");
        string totalCorrectCount = this.GetComponent<LocalStorage>().LoadWithDefault<string>("total_answer_correct_count", "0");
        this.SetParams1(userPoint, totalQuizTryCount, totalCorrectCount);

        string correctCount = this.GetComponent<LocalStorage>().LoadWithDefault<string>("answer_correct_count", "0");
        string incorrectCount = this.GetComponent<LocalStorage>().LoadWithDefault<string>("answer_incorrect_count", "0");
        string passCount = this.GetComponent<LocalStorage>().LoadWithDefault<string>("answer_pass_count", "0");
        string correctRate = this.GetCorrectRate(correctCount, incorrectCount);
        this.SetParams2(correctRate, correctCount, incorrectCount, passCount);
    }

    public void ResetParams()
    {
        this.GetComponent<LocalStorage>().Save("answer_correct_count", "0");
        this.GetComponent<LocalStorage>().Save("answer_incorrect_count", "0");
        this.GetComponent<LocalStorage>().Save("answer_pass_count", "0");
        // The labels are set directly instead of being reread from storage; a rate of 0 % matches
        // the zero-answer case in GetCorrectRate.
        this.SetParams2("0", "0", "0", "0");
    }
    /* ============================= PRIVATE ============================= */
    private void SetParams1(string point, string quizTryCount, string totalCorrectCount)
    {
        this.gameObject.transform.Find ("Text1_1").GetComponent<Text>().text = point + " pt";
        this.gameObject.transform.Find ("Text1_2").GetComponent<Text>().text = quizTryCount + " 回";
        this.gameObject.transform.Find ("Text1_3").GetComponent<Text>().text = totalCorrectCount + " 問";
    }

    private void SetParams2(string correctRate, string correctCount, string incorrectCount, string passCount)
    {
        this.gameObject.transform.Find ("Text2_1").GetComponent<Text>().text = correctRate + " %";
        this.gameObject.transform.Find ("Text2_2").GetComponent<Text>().text = correctCount + " 問";
        this.gameObject.transform.Find ("Text2_3").GetComponent<Text>().text = incorrectCount + " 問";
        this.gameObject.transform.Find ("Text2_4").GetComponent<Text>().text = passCount + " 問";
    }

    private string GetCorrectRate(string correctCount, string incorrectCount)
    {
        // Passes are not part of the rate. For 3 correct and 1 incorrect the total is 4 and the
        // rate is 75. For 2 and 1 the rate is 66.67, which the int cast truncates to "66".
        // Non-numeric stored text makes int.Parse throw.
        int totalCount = int.Parse(correctCount) + int.Parse(incorrectCount);
        float rate = 0f;
        // When nothing has been answered, the rate stays 0 instead of dividing by zero.
        if (totalCount != 0)
        {
            rate = (float.Parse(correctCount) / totalCount) * 100;
        }
        return ((int)rate).ToString();
    }
}
