using UnityEngine;
using Norvitia;

public class CurrentPuzzle {
	public int width;
	public int height;
	public int regionWidth;
	public int regionHeight;
	
	/// <summary>
	/// The original puzzle.
	/// </summary>
	public int[,] original;
	
	/// <summary>
	/// The current solution state
	/// </summary>
	public int[,] current;
	
	/// <summary>
	/// The correct solution
	/// </summary>
	public int[,] correct;

	/// <summary>
	/// Ranges from 0 to 8, the 9 markup numbers in the 9x9 sudoku. Saves a bool for each number if active/inactive.
	/// </summary>
	public int[,,] markup;
	
	/// <summary>
	/// 0 or 1, contains only information whether a cell has been marked up or not.
	/// </summary>
	public bool[,] wasMarkupChanged;
	
	public int numberCount {
		get {
			return regionHeight * regionWidth;
		}
	}
}
