using System;

/// <summary>
/// The day the store was last started; a store started on an earlier day counts as expired.
/// </summary>
public class AppQuitModel
{
    AppQuitRepository repository = new AppQuitRepository();

    public void SetIAPInitDate()
    {
        repository.Update(Today());
    }

    public bool IsIAPInstanceExipred()
    {
        // The fixed-width date sorts as text, so an earlier day compares lower.
        string date = repository.Get();
        return string.CompareOrdinal(date, Today()) < 0;
    }

    static string Today()
    {
        return DateTime.Now.ToString("yyyy/MM/dd");
    }
}
