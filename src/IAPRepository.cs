/*
 * Persists the "subscribing" value as a text file; Get returns an empty string both after Delete
 * and before anything is saved.
 */
using UnityEngine;

public class IAPRepository : LocalFileRepository
{
    const string key = "subscribing";

    public string Get()
    {
        return LoadData(key);
    }

    public void Update(string newValue)
    {
        SaveData(key, newValue);
    }

    public void Delete()
    {
        SaveData(key, string.Empty);
    }
}
