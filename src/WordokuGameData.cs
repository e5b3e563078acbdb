/*
 * Plain holder for a Wordoku game's letter and number arrays.
 */
using UnityEngine;

public class WordokuGameData {
	public char[] letters;
	public int[] numbers;
}
