/*
 * Persists the "today" value as a text file; after Delete, Get returns an empty string, just as it
 * does for a missing file.
 */
using UnityEngine;

public class DateRepository : LocalFileRepository
{
    const string key = "today";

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
