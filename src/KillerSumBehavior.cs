/*
 * Holds the text mesh for a cage's sum label and the grid cell it sits on.
 */
using UnityEngine;
public class KillerSumBehavior : NorvitiaMonoBehaviour
{
    public tk2dTextMesh textSum;
    public int cellx;
    public int celly;
}
