/// <summary>
/// Fixed game settings. The two addresses are settings so that a host can point them at its own
/// server; both end in "/".
/// </summary>
public static class AppSettings
{
    /// <summary>
    /// The members of the election, placeholder names.
    /// </summary>
    public static readonly string[] kMemberNames = {
        "メンバーA",
        "メンバーB",
        "メンバーC",
        "メンバーD",
        "メンバーE",
        "メンバーF",
        "メンバーG"
    };

    public static string apiBaseUrl = "https://quiz-api.example/";

    public static string photoBaseUrl = "https://quiz-images.example/quiz/photos/";
}
