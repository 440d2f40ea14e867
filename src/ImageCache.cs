using System.IO;
using UnityEngine;

/// <summary>
/// The ImageCache folder under the persistent data path.
/// </summary>
public static class ImageCache
{
    static string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, "ImageCache");
    }

    public static void CreateCacheDirectory()
    {
        Directory.CreateDirectory(GetPath());
    }

    /// <summary>
    /// Empties the folder and keeps it.
    /// </summary>
    public static void ClearCache()
    {
        DirectoryInfo directory = new DirectoryInfo(GetPath());
        if (!directory.Exists)
        {
            return;
        }
        foreach (FileInfo file in directory.GetFiles())
        {
            file.Delete();
        }
        foreach (DirectoryInfo child in directory.GetDirectories())
        {
            child.Delete(true);
        }
    }
}
