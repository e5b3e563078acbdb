/*
 * One step on the undo stack: the cell, the number it held and the notes it had. Steps that are
 * not the last of a move (lastStep false) are undone together with the step below them.
 */
public class UndoItem
{
	public int x;
	public int y;
	public int previousNumber;
	public bool[] markups;
	public bool markupOnly = false;
	public bool skip = false;
	public bool lastStep = true;
}
