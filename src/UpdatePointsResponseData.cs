using System;

/// <summary>
/// ret 1 when the member's points were added; ret_user 1 when the user's points were added too.
/// </summary>
[Serializable]
public class UpdatePointsResponseData
{
    public int ret;
    public int ret_user;
}
