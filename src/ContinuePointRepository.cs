/*
 * Stores the "continue_point" value in a text file; Get returns "0" when the file is missing or
 * empty, so Delete effectively resets it to "0".
 */
using UnityEngine;

public class ContinuePointRepository : LocalFileRepository
{
    const string key = "continue_point";

    public string Get()
    {
        return LoadDataWithDefault(key, "0");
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
