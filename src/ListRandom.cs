using System.Collections.Generic;

/// <summary>
/// Hands out 0..n-1 in random order, each once.
/// </summary>
public static class ListRandom
{
    static List<int> ids = new List<int>();

    public static void InitRandom(int n)
    {
        ids.Clear();
        for (int i = 0; i < n; i++)
        {
            ids.Add(i);
        }
        ids.Shuffle();
    }

    public static int GetRandomId()
    {
        int id = ids[0];
        ids.RemoveAt(0);
        return id;
    }
}
