/// <summary>
/// SE and BGM switches; each is on unless "0" is stored.
/// </summary>
public class SoundModel
{
    SoundRepository repository = new SoundRepository();

    public bool IsSeOn()
    {
        return repository.GetSe() != "0";
    }

    public void SetSeOn(bool isOn)
    {
        repository.UpdateSe(isOn ? "1" : "0");
    }

    public bool IsBgmOn()
    {
        return repository.GetBgm() != "0";
    }

    public void SetBgmOn(bool isOn)
    {
        repository.UpdateBgm(isOn ? "1" : "0");
    }
}
