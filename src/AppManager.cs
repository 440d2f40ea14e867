/*
 * Static play state that every scene reads and changes. LoadQuiz turns the server's quiz rows into
 * Quiz objects and picks the scene for each type number, and LoadChoice groups the reply's choices
 * by choice id. Before each play, InitQuiz must run after LoadQuiz: it zeroes the counters and
 * picks this play's quizzes. GetQuiz then hands them out one per call. The member icons are found
 * by each name's position in AppSettings.kMemberNames.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Play state shared by every screen: the user, the loaded quizzes and choices, and the current
/// play's quizzes, level and answer counts.
/// </summary>
public static class AppManager
{
    /// <summary>
    /// Order of CHOICE_LIMIT_TIME and sceneTypeViews in QuizViewController.
    /// </summary>
    public enum QuizSceneType
    {
        Choice,
        TextInput,
        Multi,
        YesNo,
        Multi4Image,
        Multi8Image,
        Order,
        Blank
    }

    /// <summary>
    /// Values are the numbers of QuizData.type and of the play log's type_id.
    /// </summary>
    public enum QuizType
    {
        Choice = 1,
        Multi4ImageMosaic = 2,
        Blank = 3,
        TextInput = 4,
        Multi = 5,
        YesNo = 6,
        Order = 7,
        OrderBottom = 8,
        MultiTextInput = 9,
        Multi8ImageMosaic = 10,
        Multi4Image2Photo = 11,
        Multi8Image2Photo = 12,
        Multi4ImageBarVMask = 13,
        Multi8ImageBarVMask = 14,
        Multi4ImageBarHMask = 15,
        Multi8ImageBarHMask = 16,
        Multi4ImageCircleMask = 17,
        Multi8ImageCircleMask = 18,
        Multi4Image2BarVMask = 19,
        Multi8Image2BarVMask = 20,
        Multi4Image2BarHMask = 21,
        Multi8Image2BarHMask = 22
    }

    /// <summary>
    /// One quiz as the game uses it: typeId and sceneTypeId come from the server's type number, and
    /// the other fields are copied as sent.
    /// </summary>
    public class Quiz
    {
        public int id;
        public QuizType typeId;
        public QuizSceneType sceneTypeId;
        public string question;
        public string questionExt;
        public string answer;
        /// <summary>
        /// Key into the groups built by LoadChoice, read back through GetGroup.
        /// </summary>
        public string choiceId;
        public string questionImage;
        public string answerImage;
    }

    /// <summary>
    /// The most quizzes in one play; a shorter quizList gives a shorter play.
    /// </summary>
    private const int QUIZ_STEP_NUM = 10;

    public static string userId = string.Empty;
    public static string userName = string.Empty;
    public static string userMemberName = string.Empty;
    public static int userPoint;
    /// <summary>
    /// InitQuiz zeroes plusPoint and the correct, incorrect and pass counts; it leaves
    /// tempPlusPoint and answerPassRemainCount alone.
    /// </summary>
    public static int plusPoint;
    public static int tempPlusPoint;
    public static int answerCorrectCount;
    public static int answerIncorrectCount;
    public static int answerPassCount;
    public static int answerPassRemainCount;
    public static bool doRequestInterstitialAd;
    public static string checkUpdateDate = string.Empty;
    public static int localQuizUpdateId;
    public static int userRankingType;
    public static bool useDemoQuizList;

    /// <summary>
    /// Decoy letters for the blank view's buttons: the basic hiragana.
    /// </summary>
    public static readonly string[] randomLetterList = {
        "あ", "い", "う", "え", "お", "か", "き", "く", "け", "こ",
        "さ", "し", "す", "せ", "そ", "た", "ち", "つ", "て", "と",
        "な", "に", "ぬ", "ね", "の", "は", "ひ", "ふ", "へ", "ほ",
        "ま", "み", "む", "め", "も", "や", "ゆ", "よ",
        "ら", "り", "る", "れ", "ろ", "わ", "を", "ん"
    };

    /// <summary>
    /// Every loaded quiz, in data order; the host reads it for the photos to load.
    /// </summary>
    public static List<Quiz> quizList = new List<Quiz>();

    /// <summary>
    /// choice_id to its choices, in the order the reply lists them.
    /// </summary>
    private static Dictionary<string, List<string>> mChoiceGroups = new Dictionary<string, List<string>>();
    private static List<Quiz> mPlayQuizList = new List<Quiz>();
    /// <summary>
    /// Index into mPlayQuizList of the quiz the next GetQuiz call returns.
    /// </summary>
    private static int mQuizStep;
    private static int mQuizLevel;
    private static string mPrevSceneName = string.Empty;

    /// <summary>
    /// Replaces quizList with the reply's quizzes. int.Parse throws on an id or type that is not a
    /// number, and the quizzes read before it stay in the list.
    /// </summary>
    public static void LoadQuiz(QuizResponseData data)
    {
        quizList.Clear();
        foreach (QuizData d in data.quiz)
        {
            Quiz quiz = new Quiz();
            quiz.id = int.Parse(d.id);
            quiz.typeId = (QuizType)int.Parse(d.type);
            quiz.sceneTypeId = GetSceneType(quiz.typeId);
            quiz.question = d.question;
            quiz.questionExt = d.question_ext;
            quiz.answer = d.answer;
            quiz.choiceId = d.choice_id;
            quiz.questionImage = d.question_image;
            quiz.answerImage = d.answer_image;
            quizList.Add(quiz);
        }
    }

    public static bool IsQuizLoaded()
    {
        return 0 < quizList.Count;
    }

    /// <summary>
    /// Rebuilds the groups; rows sharing a choice_id join one list in reply order, so rows (A,x),
    /// (B,y), (A,z) give A:[x,z] and B:[y].
    /// </summary>
    public static void LoadChoice(QuizResponseData data)
    {
        mChoiceGroups.Clear();
        foreach (ChoiceData d in data.choice)
        {
            if (!mChoiceGroups.ContainsKey(d.choice_id))
            {
                mChoiceGroups.Add(d.choice_id, new List<string>());
            }
            mChoiceGroups[d.choice_id].Add(d.choice);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that LoadChoice did not see. The list returned is the
    /// stored one, so changing it changes the group.
    /// </summary>
    public static List<string> GetGroup(string choiceId)
    {
        return mChoiceGroups[choiceId];
    }

    public static void SetQuizLevel(int level)
    {
        mQuizLevel = level;
    }

    public static int GetQuizLevel()
    {
        return mQuizLevel;
    }

    /// <summary>
    /// Resets the play and draws its quizzes: up to ten at random without repeats, or the first
    /// ones in order when the demo list is in use.
    /// </summary>
    public static void InitQuiz()
    {
        answerCorrectCount = 0;
        answerIncorrectCount = 0;
        answerPassCount = 0;
        plusPoint = 0;
        mQuizStep = 0;

        // Works on a copy, so shuffling leaves quizList in data order.
        List<Quiz> source = new List<Quiz>(quizList);
        if (!useDemoQuizList)
        {
            source.Shuffle();
        }
        // For example, 25 quizzes give 10, 4 give all 4, and none give an empty play.
        mPlayQuizList = source.GetRange(0, System.Math.Min(QUIZ_STEP_NUM, source.Count));
    }

    public static int GetQuizStepNum()
    {
        return mPlayQuizList.Count;
    }

    /// <summary>
    /// Returns the next quiz and moves on. Calling it more often than GetQuizStepNum since InitQuiz
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static Quiz GetQuiz()
    {
        Quiz quiz = mPlayQuizList[mQuizStep];
        mQuizStep++;
        return quiz;
    }

    public static void SetPrevSceneName(string name)
    {
        mPrevSceneName = name;
    }

    public static string GetPrevSceneName()
    {
        return mPrevSceneName;
    }

    public static bool IsPrevSceneName(string name)
    {
        return mPrevSceneName == name;
    }

    /// <summary>
    /// Null for a name that is not one of AppSettings.kMemberNames.
    /// </summary>
    public static Texture2D GetMemberIconImage(string name)
    {
        // The name's position picks the icon, so the first name loads member_icon_1 and the third
        // loads member_icon_3.
        int index = System.Array.IndexOf(AppSettings.kMemberNames, name);
        if (index < 0)
        {
            return null;
        }
        // Resources.Load also gives null when no texture of that name exists.
        return Resources.Load<Texture2D>("member_icon_" + (index + 1));
    }

    public static Texture2D GetUserMemberIconImage()
    {
        return GetMemberIconImage(userMemberName);
    }

    /// <summary>
    /// Several type numbers share one scene: TextInput and MultiTextInput use the text scene, Order
    /// and OrderBottom use the order scene, and each 4-image or 8-image variant uses its image
    /// scene.
    /// </summary>
    private static QuizSceneType GetSceneType(QuizType type)
    {
        switch (type)
        {
            case QuizType.Choice:
                return QuizSceneType.Choice;
            case QuizType.TextInput:
            case QuizType.MultiTextInput:
                return QuizSceneType.TextInput;
            case QuizType.Multi:
                return QuizSceneType.Multi;
            case QuizType.YesNo:
                return QuizSceneType.YesNo;
            case QuizType.Order:
            case QuizType.OrderBottom:
                return QuizSceneType.Order;
            case QuizType.Blank:
                return QuizSceneType.Blank;
            case QuizType.Multi4ImageMosaic:
            case QuizType.Multi4Image2Photo:
            case QuizType.Multi4ImageBarVMask:
            case QuizType.Multi4ImageBarHMask:
            case QuizType.Multi4ImageCircleMask:
            case QuizType.Multi4Image2BarVMask:
            case QuizType.Multi4Image2BarHMask:
                return QuizSceneType.Multi4Image;
            case QuizType.Multi8ImageMosaic:
            case QuizType.Multi8Image2Photo:
            case QuizType.Multi8ImageBarVMask:
            case QuizType.Multi8ImageBarHMask:
            case QuizType.Multi8ImageCircleMask:
            case QuizType.Multi8Image2BarVMask:
            case QuizType.Multi8Image2BarHMask:
            // A type number outside QuizType also ends up here, so an unknown type plays as an
            // 8-image quiz.
            default:
                return QuizSceneType.Multi8Image;
        }
    }
}
