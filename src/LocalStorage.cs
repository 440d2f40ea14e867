using UnityEngine;

/// <summary>
/// Component form of LocalStorageUtils, for controllers that reach the store through
/// GetComponent; both share the same files.
/// </summary>
public class LocalStorage : MonoBehaviour
{
    public void Save(string key, string value)
    {
        LocalStorageUtils.Save(key, value);
    }

    public string Load(string key)
    {
        return LocalStorageUtils.Load(key);
    }

    public T LoadWithDefault<T>(string key, T defaultValue)
    {
        string value = LocalStorageUtils.Load(key);
        if (value == string.Empty)
        {
            return defaultValue;
        }
        return (T)(object)value;
    }
}
