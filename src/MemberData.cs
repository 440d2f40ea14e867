using System;

/// <summary>
/// One member's line of an election ranking, as the server sends it.
/// </summary>
[Serializable]
public class MemberData
{
    public string name;
    public string point;
    public string ranking;
}
