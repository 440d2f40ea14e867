using System;

/// <summary>
/// Continue coins: at most 30 are kept and never fewer than 0.
/// </summary>
public class ContinuePointModel
{
    const int MAX_POINT = 30;

    ContinuePointRepository repository = new ContinuePointRepository();

    public int GetPoint()
    {
        return int.Parse(repository.Get());
    }

    public void AddPoint(int point)
    {
        repository.Update(Math.Min(GetPoint() + point, MAX_POINT).ToString());
    }

    public void RemovePoint(int point)
    {
        repository.Update(Math.Max(GetPoint() - point, 0).ToString());
    }
}
