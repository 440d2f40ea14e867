using System;

/// <summary>
/// One election; ranking is sorted by points, so index 0 is the center.
/// </summary>
[Serializable]
public class ElectionResponseData
{
    public int ret;
    public string number;
    public string period;
    public MemberData[] ranking;
}
