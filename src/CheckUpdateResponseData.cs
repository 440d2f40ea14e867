/*
 * The check_update reply, read by JsonUtility into these field names.
 */
using System;

[Serializable]
public class CheckUpdateResponseData
{
    public int ret;
    public string app_version;
    public string quiz_update;
    public string app_release;
}
