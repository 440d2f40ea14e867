/*
 * Continue coins, kept as text in the repository; adding caps the count at 30, and removing
 * subtracts the given amount.
 */
using System;

/// <summary>
/// Continue coins: at most 30 are kept.
/// </summary>
public class ContinuePointModel
{
    const int MAX_POINT = 30;

    ContinuePointRepository repository = new ContinuePointRepository();

    public int GetPoint()
    {
        // int.Parse throws when the stored text is not a number.
        return int.Parse(repository.Get());
    }

    public void AddPoint(int point)
    {
        // For example, 28 coins plus 5 stores 30.
        repository.Update(Math.Min(GetPoint() + point, MAX_POINT).ToString());
    }

    public void RemovePoint(int point)
    {
        repository.Update((GetPoint() - point).ToString());
    }
}
