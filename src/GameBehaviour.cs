using System.Collections.Generic;
using UnityEngine;

public class GameBehaviour
{
    /// <summary>
    /// A random number from 0 to max, both included, that is not yet in used; it is added to used.
    /// Throws once every number is used, so a caller's loop cannot spin for ever.
    /// </summary>
    public static int UniqueRandomNumber(int max, List<int> used)
    {
        List<int> free = new List<int>();
        for (int i = 0; i <= max; i++)
        {
            if (!used.Contains(i)) free.Add(i);
        }
        if (free.Count == 0) throw new System.InvalidOperationException("Every number from 0 to " + max + " is used.");
        int number = free[Random.Range(0, free.Count)];
        used.Add(number);
        return number;
    }
}
