/*
 * A number-picker button that registers itself with the game in Awake and uses a small grid of
 * markings to show which regions already hold its number. Awake lays the markings out once, and
 * InitBeforeGame sets the label as a digit or a Wordoku letter. UpdateMarkings recolors the
 * markings and the button from the game's current state.
 */
using UnityEngine;
using Norvitia;

public class NumberButton : NorvitiaMonoBehaviour {

	public Transform transMarkings;
	public Transform transMarkings6x6;
	public GameObject goIcon;
	public int number;
	public tk2dTextMesh textNumber;
	public tk2dSlicedSprite spriteButton;
	
	/// <summary>
	/// Marking sprites in child order; index i stands for region i when UpdateMarkings queries
	/// CheckRegionContains.
	/// </summary>
	private tk2dTiledSprite[] spriteMarkings;
	private tk2dTiledSprite[] spriteMarkings6x6;

	#region Norvitia implementation

	private void Awake() 
	{
		// The 6x6 markings are optional. When transMarkings6x6 is null, the 6x6 array stays null
		// and every 6x6 path skips it.
		spriteMarkings = new tk2dTiledSprite[transMarkings.childCount];
		if (transMarkings6x6 != null) {
			spriteMarkings6x6 = new tk2dTiledSprite[transMarkings6x6.childCount];
		}
		
		// Lays the children out row by row in three columns at x -9, 0 and 9, moving down 9 per
		// row, and names them 1, 2, 3 and so on.
		float xPosition = -9;
		float yPosition = 9;
		
		// Display region mark up
		for (int i = 0; i < transMarkings.childCount; i++) {
			Transform content = transMarkings.GetChild(i);
			content.name = (i + 1).ToString();
			
			content.localPosition = new Vector3(xPosition, yPosition, 0);
			
			xPosition += 9;
			if (xPosition > 9) {
				xPosition = -9;
				yPosition -= 9;
			}

			spriteMarkings[i] = content.GetComponent<tk2dTiledSprite>();
		}
		
		if (transMarkings6x6 != null) {
			// Two columns here, at x -8 and then 4. The next step to 16 passes 5, so the layout
			// wraps to a new row.
			xPosition = -8;
			yPosition = 9;
			for (int i = 0; i < transMarkings6x6.childCount; i++) {
				Transform content = transMarkings6x6.GetChild(i);
				content.name = (i + 1).ToString();
				
				content.localPosition = new Vector3(xPosition, yPosition, 0);
				
				xPosition += 12;
				if (xPosition > 5) {
					xPosition = -8;
					yPosition -= 9;
				}
				
				spriteMarkings6x6[i] = content.GetComponent<tk2dTiledSprite>();
				
			}
		}

		SetNumberMode();
		
		// Registers with gameBehavior, which must already exist when this Awake runs.
		Globals.gameBehavior.AddNumberButton(this);
	}
	
	public void InitBeforeGame() 
	{
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Wordoku) {
			textNumber.text = Globals.gameBehavior.GetWordokuLetter(number);
		}
		else {
			textNumber.text = number.ToString();
		}
		// Commit makes tk2d rebuild the text mesh with the new text.
		textNumber.Commit();
	}
	
	public void SetNotesMode() 
	{
		goIcon.SetActive(true);
	}
	
	public void SetNumberMode() 
	{
		goIcon.SetActive(false);
	}
	
	/// <summary>
	/// Paints each region marking black when that region already contains this number, and brown
	/// otherwise; isComplete stays true only if every region contains it. Green, shown when
	/// markNumberButton is on and the number is complete, takes priority over red for the selected
	/// number. A 6x6 board without 6x6 markings never counts as complete.
	/// </summary>
	public void UpdateMarkings() 
	{
		Color color = new Color(200/255.0f, 150/255.0f, 70/255.0f);
		bool isComplete = false;
		
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			if (transMarkings6x6 != null) {
				isComplete = true;
				for (int i = 0; i < spriteMarkings6x6.Length; i++) {
					if (Globals.gameBehavior.CheckRegionContains(number, i)) {
						spriteMarkings6x6[i].color = Color.black;
					}
					else {
						spriteMarkings6x6[i].color = color;
						isComplete = false;
					}
				}
			}
		}
		else {		
			isComplete = true;
			for (int i = 0; i < spriteMarkings.Length; i++) {
				if (Globals.gameBehavior.CheckRegionContains(number, i)) {
					spriteMarkings[i].color = Color.black;
				}
				else {
					spriteMarkings[i].color = color;
					isComplete = false;
				}
			}
		}
		
		if (Globals.savegame.markNumberButton && isComplete) {
			spriteButton.color = Color.green;
		}
		else if (Globals.gameBehavior.currentSelectedNumber == number) {
			spriteButton.color = Color.red;
		} 
		else {
			spriteButton.color = Color.white;
		}
	}
	#endregion
}
