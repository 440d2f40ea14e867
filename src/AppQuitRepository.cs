/*
 * Reads and writes the "app_quit" text file; Delete writes an empty string, which Get returns just
 * as it does for a missing file.
 */
using UnityEngine;

public class AppQuitRepository : LocalFileRepository
{
    const string key = "app_quit";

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
