/*
 * Keeps sound effect and BGM settings in "sound_se.txt" and "sound_bgm.txt"; either getter returns
 * an empty string until a value is saved, or when reading fails.
 */
using UnityEngine;

public class SoundRepository : LocalFileRepository
{
    const string keySe = "sound_se";
    const string keyBgm = "sound_bgm";

    public string GetSe()
    {
        return LoadData(keySe);
    }

    public void UpdateSe(string newValue)
    {
        SaveData(keySe, newValue);
    }

    public string GetBgm()
    {
        return LoadData(keyBgm);
    }

    public void UpdateBgm(string newValue)
    {
        SaveData(keyBgm, newValue);
    }
}
