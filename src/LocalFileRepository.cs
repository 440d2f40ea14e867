/*
 * Saves and loads one string per key as "<key>.txt" under Application.persistentDataPath, giving
 * subclasses a simple key-value store.
 */
using System.IO;
using UnityEngine;

public class LocalFileRepository
{
    public void SaveData(string dataName, string text)
    {
        dataName += ".txt";
        // Write errors are not caught here and reach the caller; an existing file is overwritten.
        File.WriteAllText(GetPath() + dataName, text);
    }

    public string LoadData(string dataName)
    {
        dataName += ".txt";

        try
        {
            return File.ReadAllText(GetPath() + dataName);
        }
        catch (FileNotFoundException)
        {
            // データが無ければ空
            return string.Empty;
        }
        catch (System.Exception)
        {
            // Any read failure, not only a missing file, yields an empty string, so callers cannot
            // tell an error from an absent or blank value.
            return string.Empty;
        }
    }

    public string LoadDataWithDefault(string dataName, string defaultValue)
    {
        string text = LoadData(dataName);
        // A stored empty string and a missing file both fall back to defaultValue.
        if (text == string.Empty)
        {
            return defaultValue;
        }
        return text;
    }

    private string GetPath()
    {
        return Application.persistentDataPath + "/";
    }
}
