/*
 * One cell of a killer cage. Its value is read from the board as it stands.
 */
using Norvitia;

public class CageCell
{
	public int x;
	public int y;

	public CageCell(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public string cellValue
	{
		get { return Globals.gameBehavior.CellNumberGetNumber(x, y); }
	}

	public int cellValueInt
	{
		get { return Globals.gameBehavior.CellNumberGetNumberInt(x, y); }
	}
}
