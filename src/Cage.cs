/*
 * Represents a killer cage: a group of cells whose values must add up to sum. It also carries a
 * display colour, the candidate digit combinations and its on-screen sum label, and it answers how
 * much of the sum is still open and whether a digit is used or possible.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cage
{
    public List<CageCell> cells;
    public int id;
    public int sum;
    /// <summary>
    /// Each channel is a random 0–255 value divided by 255, which maps it into Unity's 0..1 colour
    /// range.
    /// </summary>
    public Color color = new Color(Norvitia.kTools.Random(0, 255) / 255f, Norvitia.kTools.Random(0, 255) / 255f, Norvitia.kTools.Random(0, 255) / 255f);
    public List<int[]> combinations;

    public KillerSumBehavior sumObject;

    public int GetRemainingSum()
    {
        int currentSum = 0;
        for (int i = 0; i < cells.Count; i++)
        {
            // A cell whose value does not parse counts as 0 through the fallback argument. For a
            // cage with sum 10 and cells "3", "" and "4", the method returns 3.
            currentSum += Norvitia.kTools.TryParseInt(cells[i].cellValue, 0);
        }
        return sum - currentSum;

    }

    public bool CombinationsContains(int number)
    {
        for (int i = 0; i < combinations.Count; i++)
        {
            for (int j = 0; j < combinations[i].Length; j++)
            {
                if (combinations[i][j] == number)
                    return true;
            }
        }

        return false;
    }

    public bool CheckContainsNumber(int number)
    {
        // 0 counts as an empty cell, so it never matches, and a cage without cells never contains
        // anything.
        if (cells != null && number != 0)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                if (number == cells[i].cellValueInt)
                    return true;
            }
        }
        return false;
    }
}
