/*
 * Plain serializable holders for a quiz response: a result code and a mode, an array of quizzes
 * and an array of choices, all as public string or int fields with no behavior.
 */
using System;
using UnityEngine;

[Serializable]
public class QuizResponseData
{
    public int ret;
    public int mode;
    public QuizData[] quiz;
    public ChoiceData[] choice;
}

[Serializable]
public class QuizData
{
    public string id;
    public string type;
    public string question;
    public string question_ext;
    public string choice_id;
    public string answer;
    public string question_image;
    public string answer_image;
    public string group;
}

[Serializable]
public class ChoiceData
{
    public string choice_id;
    public string choice;
}
