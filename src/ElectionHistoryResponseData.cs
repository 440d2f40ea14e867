using System;

/// <summary>
/// Finished elections, newest first.
/// </summary>
[Serializable]
public class ElectionHistoryResponseData
{
    public int ret;
    public ElectionHistoryData[] history;
}

[Serializable]
public class ElectionHistoryData
{
    public string number;
    public string period;
    /// <summary>
    /// The winner's name.
    /// </summary>
    public string name;
}
