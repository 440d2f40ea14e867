/// <summary>
/// The game's key-value store, one file a key through LocalFileRepository; an empty value reads
/// as missing.
/// </summary>
public static class LocalStorageUtils
{
    static LocalFileRepository repository = new LocalFileRepository();

    public static void Save(string key, string value)
    {
        repository.SaveData(key, value);
    }

    /// <summary>
    /// Empty when nothing is stored.
    /// </summary>
    public static string Load(string key)
    {
        return repository.LoadData(key);
    }

    public static string LoadWithDefault(string key, string defaultValue)
    {
        return repository.LoadDataWithDefault(key, defaultValue);
    }
}
