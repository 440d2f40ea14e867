using System;
using UnityEngine;
using UniRx;

/// <summary>
/// Talks to the game's web server: each call is one GET to AppSettings.apiBaseUrl + endpoint with
/// escaped query values, and the JSON reply is read into its response class.
/// </summary>
public class ApiManager : MonoBehaviour
{
    public IObservable<UserResponseData> GetAddUser(string userPoint)
    {
        return Get<UserResponseData>("add_user", "point", userPoint);
    }

    public IObservable<UserResponseData> GetEditUserName(string userId, string userName)
    {
        return Get<UserResponseData>("edit_user_name", "user_id", userId, "name", userName);
    }

    public IObservable<CheckUpdateResponseData> GetCheckUpdate()
    {
        return Get<CheckUpdateResponseData>("check_update");
    }

    public IObservable<QuizResponseData> GetQuizData()
    {
        return Get<QuizResponseData>("quiz");
    }

    // The latest finished election.
    public IObservable<ElectionResponseData> GetElectionResultData()
    {
        return Get<ElectionResponseData>("election_result");
    }

    // The running election.
    public IObservable<ElectionResponseData> GetElectionNowData()
    {
        return Get<ElectionResponseData>("election_now");
    }

    public IObservable<ElectionResponseData> GetElectionData(string number)
    {
        return Get<ElectionResponseData>("election", "number", number);
    }

    public IObservable<ElectionHistoryResponseData> GetElectionHistoryData()
    {
        return Get<ElectionHistoryResponseData>("election_history");
    }

    // Adds sharePoint to the member in the running election and userPoint to the user.
    public IObservable<UpdatePointsResponseData> GetUpdatePoints(string memberName, string sharePoint, string userId, string userPoint)
    {
        return Get<UpdatePointsResponseData>("update_points", "member", memberName, "point", sharePoint, "user_id", userId, "user_point", userPoint);
    }

    public IObservable<ResponseData> GetLog(string userId, string log)
    {
        return Get<ResponseData>("log", "user_id", userId, "log", log);
    }

    public IObservable<ResponseData> GetReportMistake(string userId, string quizId)
    {
        return Get<ResponseData>("report_mistake", "user_id", userId, "quiz_id", quizId);
    }

    // keyValues: name, value, name, value, ...
    private IObservable<T> Get<T>(string endpoint, params string[] keyValues)
    {
        string url = AppSettings.apiBaseUrl + endpoint;
        for (int i = 0; i < keyValues.Length; i += 2)
        {
            url += (i == 0 ? "?" : "&") + keyValues[i] + "=" + Uri.EscapeDataString(keyValues[i + 1]);
        }
        return ObservableWWW.Get(url).Select(json => JsonUtility.FromJson<T>(json));
    }
}
