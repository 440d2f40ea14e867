using System;

/// <summary>
/// Reply to add_user and edit_user_name: ret 1 done, 110 unknown user, 111 name taken, 112 over 40 letters.
/// </summary>
[Serializable]
public class UserResponseData
{
    public int ret;
    public string user_id;
}
