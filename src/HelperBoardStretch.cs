/*
 * Lays out the sudoku board on screen and maps screen clicks back to cells. Setup first derives a
 * screen scale (aspect) and a top offset from the platform's screen variation. It then stretches
 * the background, which fixes the board and cell sizes that the border, number, markup and tile
 * layout steps all read. A fixed 9x9 grid of tile sprites is built once and reused: 6x6 boards
 * hide the extra rows and columns, and Killer boards tint tiles by cage. The Start*CompleteFlash
 * methods tween tiles to a highlight and back, and OnFlashComplete then settles each tile's final
 * color.
 */
using UnityEngine;
using Norvitia;

public class HelperBoardStretch : MonoBehaviour {
	
	#region Variables
	
	public tk2dTiledSprite spriteBackground;
	public Transform transBottomButtons;
	public Transform transPuzzle;
	public Transform transBorders;
	public Transform transNumbers;
	public Transform transMarkups;
	/// <summary>
	/// Border line sprites. The 9x9-style layout uses indices 0-9 as horizontal lines and 10-19 as
	/// vertical lines, and the 6x6 layout uses 0-6 and 7-13. The array therefore needs at least 20
	/// entries for non-6x6 boards.
	/// </summary>
	public tk2dTiledSprite[] spriteBorders;
	public Transform transKillerBackground;
	public Transform prefabKillerTile;
	
	// Simply modify these color-transforms to adjust the in-game colors of the game board.
	private Color _colorSchemeNormal1 = new Color(230/255.0f, 210/255.0f, 185/255.0f);
	/// <summary>
	/// Each scheme is a pair for color class 0 and class 1 as returned by GetCellColorClass.
	/// GetCurrentColor picks the pair from the saved colorSchemeGameplay value 0, 1 or 2.
	/// </summary>
	private Color _colorSchemeNormal2 = new Color(200/255.0f, 150/255.0f, 70/255.0f);
	private Color _colorSchemeWhite1 = new Color(255/255.0f, 245/255.0f, 235/255.0f);
	private Color _colorSchemeWhite2 = new Color(255/255.0f, 245/255.0f, 235/255.0f);
	private Color _colorSchemeGray1 = new Color(210/255.0f, 210/255.0f, 210/255.0f);
	private Color _colorSchemeGray2 = new Color(160/255.0f, 160/255.0f, 160/255.0f);
	
	/// <summary>
	/// Board side length in layout units, set by StretchBackground from the background sprite's
	/// width; it is 0 until Setup runs.
	/// </summary>
	private float _puzzlePixelSize;
	/// <summary>
	/// Side of one cell: the board size divided by the puzzle width, e.g. 320 / 9 ≈ 35.56 for a 9x9
	/// board 320 units wide.
	/// </summary>
	private float _cellSize;
	
	/// <summary>
	/// Per-cell number and markup transforms indexed [x, y]. They are fetched from gameBehavior on
	/// the first layout and kept for later calls.
	/// </summary>
	private Transform[ , ] transNumbersIndividual;
	private Transform[ , ] transMarkupsIndividual;
	
	/// <summary>
	/// Duration in seconds of each of the two steps of a tile flash, so one full flash lasts 1.4
	/// seconds.
	/// </summary>
	private const float FlashFadeSpeed = 0.70f;
	/// <summary>
	/// One tween chain per cell, kept so that a new flash can destroy a still-running one on the
	/// same tile.
	/// </summary>
	private GoTweenChain[,] tweenTileFlashChains;
	
	/// <summary>
	/// Background tile sprites for every puzzle type, not only Killer. This is always a 9x9 grid,
	/// created by the first Setup*Background call and reused afterwards.
	/// </summary>
	private tk2dSprite[ , ] spriteKillerTiles;

	#endregion
	
	#region Properties
	
	public float puzzlePixelSize 
	{
		get
		{
			return _puzzlePixelSize;
		}
	}
	
	public float cellPixelSize
	{
		get
		{
			return _cellSize;
		}
	}
	
	#endregion
	
	#region Utils
	
	/// <summary>
	/// Converts a horizontal screen position into a fractional column index whose integer part is
	/// the column. Each branch first brings the click into board units and removes the left margin.
	/// The last step then scales by the column count, e.g. 200 units into a 320-wide board with 9
	/// columns gives 5.625, which is column 5. It reads aspect, so Setup must have run.
	/// </summary>
	public float GetClickCellX(float clickedX) 
	{
		float puzzlePixelSize = this.puzzlePixelSize;
		
		if (Globals.norvitiaPlatform.screenVariation == NorvitiaPlatform.ScreenVariation.iPad) {
			clickedX -= 64;
			clickedX -= (Globals.norvitiaPlatform.OriginalScreenWidth - puzzlePixelSize) / 2;
			clickedX -= (Globals.norvitiaPlatform.OriginalScreenWidth - puzzlePixelSize) / 2;
		}
		else if (Globals.norvitiaPlatform.screenVariation == NorvitiaPlatform.ScreenVariation.iPadRetina) {
			clickedX /= 2;
			clickedX -= 64;
			clickedX -= (Globals.norvitiaPlatform.OriginalScreenWidth - puzzlePixelSize) / 2;
			clickedX -= (Globals.norvitiaPlatform.OriginalScreenWidth - puzzlePixelSize) / 2;
		}
		else if (Globals.norvitiaPlatform.screenVariation == NorvitiaPlatform.ScreenVariation.LessThan2_3) {
			// On these screens the board is drawn scaled by aspect and centered in the actual
			// screen width, so the margin is measured in screen pixels.
			puzzlePixelSize = this.puzzlePixelSize * aspect;
			clickedX -= (Globals.norvitiaPlatform.ScreenWidth - puzzlePixelSize) / 2;
		}
		else 
		{
			// Scales the click back into original-layout units. Because StretchBackground makes
			// the board exactly OriginalScreenWidth wide, the margin subtracted next is zero.
			clickedX *= (Globals.norvitiaPlatform.OriginalScreenWidth / Globals.norvitiaPlatform.ScreenWidth);
			clickedX -= (Globals.norvitiaPlatform.OriginalScreenWidth - puzzlePixelSize) / 2;
		}
		
		clickedX = (clickedX / puzzlePixelSize) * Globals.gameBehavior.puzzleSetup.width;
		
		return clickedX;
	}
	
	/// <summary>
	/// Restores a tile's base color: the cage color on Killer boards, and otherwise the scheme
	/// color for the tile's alternating region class.
	/// </summary>
	public void ColorCell(int x, int y) 
	{
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
			ColorCell(x, y, Globals.gameBehavior.currentKiller.cages[Globals.gameBehavior.currentKiller.GetCageId(x, y)].color);
		} else {
			ColorCell(x, y, GetCurrentColor(GetCellColorClass(x, y)));
		}
	}
	
	/// <summary>
	/// Requires the tiles built by Setup; x and y index the fixed 9x9 tile grid.
	/// </summary>
	public void ColorCell(int x, int y, Color c) 
	{
		spriteKillerTiles[x, y].color = c;
	}
	
	/// <summary>
	/// Distance in screen pixels from the top of the screen to the top of the board, set by Setup.
	/// </summary>
	private float puzzleStartY;
	
	/// <summary>
	/// Flips a vertical screen position so it is measured from the top edge, then turns it into a
	/// fractional row index. Example with ScreenHeight 1136, puzzleStartY 88, board 320 and aspect
	/// 2: a click at 900 becomes 236 from the top and 148 into the board. That is 148 / 640 = 0.23
	/// of the board's height, and times 9 rows gives 2.08, which is row 2.
	/// </summary>
	public float GetClickCellY(float clickedY) 
	{
		clickedY = Globals.norvitiaPlatform.ScreenHeight - clickedY;
		
		clickedY -= puzzleStartY;
		
		clickedY /= (puzzlePixelSize * aspect);
		
		clickedY *= Globals.gameBehavior.puzzleSetup.height;
		
		return clickedY;
	}
	
	#endregion
	
	#region Private Methods

	/// <summary>
	/// Scale from original layout units to screen pixels. It is 1 on iPad and 2 on iPad Retina; on
	/// LessThan2_3 screens it is the height ratio, and otherwise the width ratio.
	/// </summary>
	private float aspect;
	
	/// <summary>
	/// Must run before any click conversion, ColorCell or flash. It sets aspect, puzzleStartY, the
	/// board and cell sizes, and the tile arrays that those methods use.
	/// </summary>
	public void Setup() 
	{
		if (Globals.norvitiaPlatform.screenVariation == NorvitiaPlatform.ScreenVariation.iPad) {
			aspect = 1;
			puzzleStartY = 32;
		}
		else if (Globals.norvitiaPlatform.screenVariation == NorvitiaPlatform.ScreenVariation.iPadRetina) {
			aspect = 2;
			puzzleStartY = 64;
		} else {
			if (Globals.norvitiaPlatform.screenVariation == NorvitiaPlatform.ScreenVariation.LessThan2_3) {
				aspect = Globals.norvitiaPlatform.ScreenHeight / Globals.norvitiaPlatform.OriginalScreenHeight;
			}
			else
			{
				aspect = Globals.norvitiaPlatform.ScreenWidth / Globals.norvitiaPlatform.OriginalScreenWidth;
			}
				
			// Centers the scaled layout vertically, so puzzleStartY ends up as (ScreenHeight -
			// aspect * OriginalScreenHeight) / 2. For example, aspect 2, OriginalScreenHeight 480
			// and ScreenHeight 1136 give (1136 - 960) / 2 = 88.
			puzzleStartY = (aspect * Globals.norvitiaPlatform.OriginalScreenHeight);
			puzzleStartY = 1-(puzzleStartY / Globals.norvitiaPlatform.ScreenHeight);
			puzzleStartY *= Globals.norvitiaPlatform.ScreenHeight;
			puzzleStartY /= 2;
			
			// Clamped to 0 when the scaled layout is taller than the screen.
			if (puzzleStartY < 0) {
				puzzleStartY = 0;
			}
		}


		
		// Compute ingame pixel dimensions of background after stretching it to fit with the screen.
		StretchBackground();
		// StretchBackground has to run before this step, because borders, numbers, markups and
		// tiles are all placed from the puzzlePixelSize and cellPixelSize it sets.
		StretchBorders();
		
		// position display numbers
		PositionNumbers();
		
		// position markup numbers
		PositionMarkups();
		
		// create tiles
		switch (Globals.gameBehavior.puzzleSetup.sudokuType) {
			case PuzzleSetup.SudokuType.Sudoku9x9:
			case PuzzleSetup.SudokuType.Sudoku6x6:
			case PuzzleSetup.SudokuType.Wordoku:
				SetupRegularBackground();
				break;
			case PuzzleSetup.SudokuType.Killer:
				SetupKillerBackground();
				break;
		}
	}
	
	private void SetupRegularBackground() 
	{
		// The first call builds all 81 tiles. Later calls reuse them and only recolor them and
		// toggle their visibility, so tile positions and scale stay as first computed.
		bool createObjects = false;
		if (spriteKillerTiles == null) {
			createObjects = true;
			spriteKillerTiles = new tk2dSprite[9, 9];
		}

		if (tweenTileFlashChains == null) {
			tweenTileFlashChains = new GoTweenChain[9, 9];
		}
		
		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 9; y++) {
				
				Transform go = null;
				if (createObjects) {
					go = Instantiate(prefabKillerTile) as Transform;				
					
					go.parent = transKillerBackground;
					
					go.localPosition = Vector3.zero;
					// Tiles are laid out left to right and downward, one cell apart. The parent is
					// shifted afterwards to center the grid.
					go.localPosition = new Vector3(Mathf.RoundToInt(x * cellPixelSize)-1, Mathf.RoundToInt(-y * cellPixelSize),
						transKillerBackground.localPosition.z - 0.1f);
									
					// Scales the tile relative to a 32-unit base, e.g. a 35.56-unit cell gives a
					// scale of about 1.11.
					float tileScale = cellPixelSize / 32;
					
					go.localScale = new Vector3(tileScale, tileScale, tileScale);

					spriteKillerTiles[x, y] = go.GetComponent<tk2dSprite>();
				} 
				else {
					go = spriteKillerTiles[x, y].transform;
				}				
				
				spriteKillerTiles[x, y].color = GetCurrentColor(GetCellColorClass(x, y));
			}
		}
		
		// Shifts the grid so it is centered on the parent. With a 320 board and 35.56 cells, the
		// first tile center sits at -round(160 - 17.78) = -142.
		transKillerBackground.SetX(-Mathf.RoundToInt(puzzlePixelSize / 2 - cellPixelSize / 2));
		// 6x6 boards are aligned from the board size alone; other types follow the background
		// sprite's y.
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			transKillerBackground.SetY(Mathf.RoundToInt(puzzlePixelSize / 2 - cellPixelSize / 2));
		} 
		else {
			transKillerBackground.SetY(Mathf.RoundToInt(spriteBackground.transform.localPosition.y - cellPixelSize / 2));
		}
		
		// The grid is always 9x9, so a 6x6 board hides the tiles outside its first six rows and
		// columns. Other types re-enable those same tiles, which a 6x6 setup on the reused grid
		// may have hidden.
		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 9; y++) {
				if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {	
					if (x >= 6 || y >= 6) {
						spriteKillerTiles[x, y].gameObject.SetActive(false);
					}
				} 
				else if (x >= 6 || y >= 6) {
					spriteKillerTiles[x, y].gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Splits regions into two alternating color classes. On 9x9-style boards, even region numbers
	/// get class 0 and odd ones get class 1. On 6x6 boards, regions 1, 4 and 5 get class 0 and the
	/// rest get class 1.
	/// </summary>
	private int GetCellColorClass(int x, int y) 
	{
		int blockNumber = Globals.gameBehavior.GetRegion(x, y);
		
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			if (blockNumber == 1 || blockNumber == 4 || blockNumber == 5) {
				return 0;
			}
			return 1;
		}
		
		if (blockNumber % 2 == 0) {
			return 0;
		}
		return 1;
	}
	
	/// <summary>
	/// Maps a color class to the color pair for the saved gameplay scheme. An unknown scheme value
	/// logs a warning and falls back to the first normal color.
	/// </summary>
	private Color GetCurrentColor(int cellClass) {
		if (Globals.savegame.colorSchemeGameplay == 0) {
			if (cellClass == 0) {
				return _colorSchemeNormal1;
			}
			return _colorSchemeNormal2;
		} 
		else if (Globals.savegame.colorSchemeGameplay == 1) {
			if (cellClass == 0) {
				return _colorSchemeWhite1;
			}
			return _colorSchemeWhite2;
		} 
		else if (Globals.savegame.colorSchemeGameplay == 2) {
			if (cellClass == 0) {
				return _colorSchemeGray1;
			}
			return _colorSchemeGray2;
		}
		
		Globals.Log("Warning GetCurrentColor(): legg inn fargesett!");
		return _colorSchemeNormal1;
	}
	
	
	/// <summary>
	/// Unlike the regular setup, this re-parents, repositions and rescales every tile on each call.
	/// It then paints each cell listed in a cage with that cage's color. A cell that no cage lists
	/// keeps its previous color.
	/// </summary>
	private void SetupKillerBackground() 
	{
		bool createObjects = false;
		if (spriteKillerTiles == null) {
			createObjects = true;
		}
		
		if (createObjects) {
			spriteKillerTiles = new tk2dSprite[9, 9];
		}
		
		if (tweenTileFlashChains == null) {
			tweenTileFlashChains = new GoTweenChain[9, 9];
		}
		
		for (int x = 0; x < 9; x++) {
			for (int y = 0; y < 9; y++) {
				
				Transform go = null;
				if (createObjects) {
					go = Instantiate(prefabKillerTile) as Transform;
				}
				else {
					go = spriteKillerTiles[x, y].transform;
				}
				
				go.parent = transKillerBackground;
				
				go.localPosition = new Vector3(Mathf.RoundToInt(x * cellPixelSize)-1, Mathf.RoundToInt(-y * cellPixelSize),
					transKillerBackground.localPosition.z - 0.1f);
								
				float tileScale = cellPixelSize / 32;
				
				go.localScale = new Vector3(tileScale, tileScale, tileScale);
				
				if (createObjects) {
					spriteKillerTiles[x, y] = go.GetComponent<tk2dSprite>();
				}
			}
		}
		
		transKillerBackground.SetX(-Mathf.RoundToInt(puzzlePixelSize / 2 - cellPixelSize / 2));
		transKillerBackground.SetY(Mathf.RoundToInt(spriteBackground.transform.localPosition.y - cellPixelSize / 2));
		
		// Here x walks the cages and y walks each cage's cells; they are not board coordinates.
		for (int x = 0; x < Globals.gameBehavior.currentKiller.cages.Count; x++) {
			for (int y = 0; y < Globals.gameBehavior.currentKiller.cages[x].cells.Count; y++) {
				spriteKillerTiles[Globals.gameBehavior.currentKiller.cages[x].cells[y].x, Globals.gameBehavior.currentKiller.cages[x].cells[y].y].color = 
					Globals.gameBehavior.currentKiller.cages[x].color;
			}
		}
	}

	/// <summary>
	/// Places the markup grid's parent at the board's left edge and each cell's markup block at its
	/// cell, shifted by fixed offsets (-30, +40) from the cell center. On 6x6 boards the whole grid
	/// is raised by half the board size.
	/// </summary>
	private void PositionMarkups() 
	{
		if (transMarkupsIndividual == null) {
			transMarkupsIndividual = Globals.gameBehavior.GetMarkupsTrans();
		}
		
		float yOffset = 0;
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			yOffset = puzzlePixelSize / 2;
		}
		
		transMarkups.SetX(Mathf.Floor(-(puzzlePixelSize / 2f))-2);
		transMarkups.SetY(Mathf.Floor(transPuzzle.localPosition.y + spriteBackground.transform.localPosition.y)-6 + yOffset);		
		
		for (int y = 0; y < 9; y++) {
			for (int x = 0; x < 9; x++) {
				transMarkupsIndividual[x, y].localPosition = new Vector3
					(Mathf.Floor(cellPixelSize * x + cellPixelSize / 2) - 30, 
						Mathf.Floor(cellPixelSize * -y - cellPixelSize / 2) + 40,
						-0.1f);
			}
		}
	}
	
	/// <summary>
	/// Places each cell's number at its cell center. The parent sits at the board's left edge (plus
	/// 1 on Killer boards) and 5 units above the background's y, plus half the board on 6x6.
	/// </summary>
	private void PositionNumbers() 
	{
		if (transNumbersIndividual == null) {
			transNumbersIndividual = Globals.gameBehavior.GetNumbersTrans();
		}
		
		float yOffset = 0;
		float xOffset = 0;
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			yOffset = puzzlePixelSize / 2;
		}
		yOffset += 5;

		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
			xOffset += 1;
		}
		
		transNumbers.SetX(Mathf.Floor(-(puzzlePixelSize / 2f)) + xOffset);
		transNumbers.SetY(Mathf.Floor(transPuzzle.localPosition.y + spriteBackground.transform.localPosition.y + yOffset));		
		
		for (int y = 0; y < 9; y++) {
			for (int x = 0; x < 9; x++) {
				transNumbersIndividual[x, y].localPosition = new Vector3
					(Mathf.Floor(cellPixelSize * x + cellPixelSize / 2), 
						Mathf.Floor(cellPixelSize * -y - cellPixelSize / 2),
						-0.1f);

				// position killer number
				if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
					Cage c = Globals.gameBehavior.currentKiller.cages[Globals.gameBehavior.currentKiller.GetCageId(x, y)];
					// In the cell that hosts a cage's sum label, a two-digit sum pushes the cell's
					// number 4 units to the right.
					if (c.sum > 9) {
					
						KillerSumBehavior killerSumBehavior = c.sumObject;
						if (killerSumBehavior.cellx == x && killerSumBehavior.celly == y) {
							// Killer cage display
							transNumbersIndividual[x, y].SetX(transNumbersIndividual[x, y].localPosition.x + 4);
						}
					}
				}

			}
		}
	}
	
	private void StretchBorders() 
	{
		transBorders.localPosition = spriteBackground.transform.localPosition;			
		transBorders.SetZ(0);
		
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			
			for (int i = 7; i < 14; i++) {
				spriteBorders[i].dimensions = new Vector2(spriteBorders[i].dimensions.x, puzzlePixelSize);
				spriteBorders[i].transform.SetX(Mathf.Floor((i - 10) * cellPixelSize));
			}
			
			for (int i = 0; i < 7; i++) {
				int xoffset = 0;
				// The outer horizontal lines are 2 units longer than the board.
				if (i == 6 || i == 0) {
					xoffset = 2;
				}
				spriteBorders[i].dimensions = new Vector2(puzzlePixelSize + xoffset, spriteBorders[i].dimensions.y);
				spriteBorders[i].transform.SetY(Mathf.Floor(i * -cellPixelSize + puzzlePixelSize / 2));
			}

		} 
		else {
			
			for (int i = 10; i < 20; i++) {
				spriteBorders[i].dimensions = new Vector2(spriteBorders[i].dimensions.x, puzzlePixelSize);
				spriteBorders[i].transform.SetX(Mathf.Floor((i - 10) * cellPixelSize - puzzlePixelSize / 2));
			}
			
			for (int i = 0; i < 10; i++) {
				int xoffset = 0;
				if (i == 9 || i == 0) {
					xoffset = 2;
				}
				spriteBorders[i].dimensions = new Vector2(puzzlePixelSize + xoffset, spriteBorders[i].dimensions.y);
				spriteBorders[i].transform.SetY(Mathf.Floor(i * -cellPixelSize));
			}
		}
	}
	
	/// <summary>
	/// Both variants stretch the background to a square OriginalScreenWidth wide. The board size
	/// therefore equals that width, and the cell size is that width divided by the column count,
	/// e.g. 320 / 6 ≈ 53.33 on 6x6.
	/// </summary>
	private void StretchBackground() 
	{
		if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Sudoku6x6) {
			StretchBackground6x6();
		} 
		else {
			StretchBackground9x9();
		}
		
		_puzzlePixelSize = spriteBackground.dimensions.x;
		_cellSize = puzzlePixelSize / (float)Globals.gameBehavior.puzzleSetup.width;			   
	}
	
	private void StretchBackground9x9() 
	{
		spriteBackground.dimensions = new Vector3(Globals.norvitiaPlatform.OriginalScreenWidth,
		                                          Globals.norvitiaPlatform.OriginalScreenWidth, 1f);
	
		transPuzzle.SetY(160f);
	}
	
	private void StretchBackground6x6() 
	{		
		spriteBackground.dimensions = new Vector3(Globals.norvitiaPlatform.OriginalScreenWidth,
		                                          Globals.norvitiaPlatform.OriginalScreenWidth, 1f);

		transPuzzle.SetY(160f);
	}
	
	/// <summary>
	/// Flashes the first width tiles of row y. Each tile fades to the highlight color and then to
	/// its resting color, FlashFadeSpeed seconds per step, after which OnFlashComplete settles its
	/// color. It needs tweenTileFlashChains from Setup, and width must not exceed 9.
	/// </summary>
	public void StartRowCompleteFlash(int y, int width) 
	{
		for (int i = 0; i < width; i++) {

			// A still-running flash on this tile is destroyed first, so that two chains never
			// tween the same color at once.
			if (tweenTileFlashChains[i, y] != null && tweenTileFlashChains[i, y].state == GoTweenState.Running) {
				tweenTileFlashChains[i, y].destroy();
				tweenTileFlashChains[i, y] = null;
			}			

			// The resting color is the cage color on Killer boards, the existing-number color when
			// the cell holds the selected number, and otherwise the scheme color.
			Color endColor;
			if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
				endColor = Globals.gameBehavior.currentKiller.cages[Globals.gameBehavior.currentKiller.GetCageId(i, y)].color;
			}
			else if (Globals.gameBehavior.CellNumberGetNumberInt(i, y) > 0 && 
				Globals.gameBehavior.currentSelectedNumber == Globals.gameBehavior.CellNumberGetNumberInt(i, y)) {
				endColor = Globals.gameBehavior.ColorCellExistingNumber;
			}
			else {
				endColor = GetCurrentColor(GetCellColorClass(i, y));
			}
			
			// Copies made for the callback. The for-loop variable is shared across iterations, so
			// capturing i directly would hand every callback its final value.
			int tempx = i;
			int tempy = y;
			tweenTileFlashChains[i, y] = new GoTweenChain();
			tweenTileFlashChains[i, y].append(new GoTween(spriteKillerTiles[i, y], FlashFadeSpeed, new GoTweenConfig()
			  			.colorProp("color", Globals.gameBehavior.ColorHighlightComplete, false)));
			tweenTileFlashChains[i, y].append(new GoTween(spriteKillerTiles[i, y], FlashFadeSpeed, new GoTweenConfig() 
			                                  	.colorProp("color", endColor, false)
			                                  	.onComplete(at => {OnFlashComplete(tempx, tempy);})
			                                  ));
			tweenTileFlashChains[i, y].play();
		}
	}
	
	/// <summary>
	/// Same two-step flash as the row version, applied to the first height tiles of column x.
	/// </summary>
	public void StartColumnCompleteFlash(int x, int height) 
	{
		for (int i = 0; i < height; i++) {
			
			if (tweenTileFlashChains[x, i] != null && tweenTileFlashChains[x, i].state == GoTweenState.Running) {
				tweenTileFlashChains[x, i].destroy();
				tweenTileFlashChains[x, i] = null;
			}			
						
			Color endColor;
			if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
				endColor = Globals.gameBehavior.currentKiller.cages[Globals.gameBehavior.currentKiller.GetCageId(x, i)].color;
			}
			else if (Globals.gameBehavior.CellNumberGetNumberInt(x, i) > 0 && 
			    Globals.gameBehavior.currentSelectedNumber == Globals.gameBehavior.CellNumberGetNumberInt(x, i)) {
				endColor = Globals.gameBehavior.ColorCellExistingNumber;
			}
			else {
				endColor = GetCurrentColor(GetCellColorClass(x, i));
			}
			
			int tempx = x;
			int tempy = i;
			tweenTileFlashChains[x, i] = new GoTweenChain();
			tweenTileFlashChains[x, i].append(new GoTween(spriteKillerTiles[x, i], FlashFadeSpeed, new GoTweenConfig()
			                                .colorProp("color", Globals.gameBehavior.ColorHighlightComplete, false)));
			tweenTileFlashChains[x, i].append(new GoTween(spriteKillerTiles[x, i], FlashFadeSpeed, new GoTweenConfig() 
			                                 	.colorProp("color", endColor, false)
			                                  	.onComplete(at => {OnFlashComplete(tempx, tempy);})
			                                  ));
			tweenTileFlashChains[x, i].play();
		}
	}
	
	/// <summary>
	/// Flashes the rectangle of tiles starting at (startx, starty) and spanning width columns and
	/// height rows, e.g. (3, 6, 3, 3) covers x 3-5 and y 6-8.
	/// </summary>
	public void StartRegionCompleteFlash(int startx, int starty, int width, int height) 
	{		
		for(int i = startx; i < startx + width; i++) {
			for (int j = starty; j < starty + height; j++) {
				if (tweenTileFlashChains[i, j] != null && tweenTileFlashChains[i, j].state == GoTweenState.Running) {
					tweenTileFlashChains[i, j].destroy();
					tweenTileFlashChains[i, j] = null;
				}			
				
				Color endColor;
				if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
					endColor = Globals.gameBehavior.currentKiller.cages[Globals.gameBehavior.currentKiller.GetCageId(i, j)].color;
				}
				else if (Globals.gameBehavior.CellNumberGetNumberInt(i, j) > 0 && 
				    Globals.gameBehavior.currentSelectedNumber == Globals.gameBehavior.CellNumberGetNumberInt(i, j)) {
					endColor = Globals.gameBehavior.ColorCellExistingNumber;
				}
				else {
					endColor = GetCurrentColor(GetCellColorClass(i, j));
				}
				
				int tempx = i;
				int tempy = j;
				tweenTileFlashChains[i, j] = new GoTweenChain();
				tweenTileFlashChains[i, j].append(new GoTween(spriteKillerTiles[i, j], FlashFadeSpeed, new GoTweenConfig()
				                                .colorProp("color", Globals.gameBehavior.ColorHighlightComplete, false)));
				tweenTileFlashChains[i, j].append(new GoTween(spriteKillerTiles[i, j], FlashFadeSpeed, new GoTweenConfig() 
				                                 	.colorProp("color", endColor, false)
				                                  	.onComplete(at => {OnFlashComplete(tempx, tempy);})
				                                  ));
				tweenTileFlashChains[i, j].play();
			}
		}
	}
	
	/// <summary>
	/// Recomputes the resting color when the flash ends, so a change of the selected number during
	/// the 1.4-second flash is reflected. When the saved inputMethod flag is set, the game can then
	/// reapply its cell-selection colors.
	/// </summary>
	private void OnFlashComplete(int x, int y) 
	{
		if (Globals.gameBehavior.CellNumberGetNumberInt(x, y) == 0 
		    || Globals.gameBehavior.currentSelectedNumber != Globals.gameBehavior.CellNumberGetNumberInt(x, y)) {
			if (Globals.gameBehavior.puzzleSetup.sudokuType == PuzzleSetup.SudokuType.Killer) {
				spriteKillerTiles[x, y].color = Globals.gameBehavior.currentKiller.cages[Globals.gameBehavior.currentKiller.GetCageId(x, y)].color;
			} 
			else {
				spriteKillerTiles[x, y].color = GetCurrentColor(GetCellColorClass(x, y));
			}
		}
		else if (Globals.gameBehavior.CellNumberGetNumberInt(x, y) > 0 && 
			Globals.gameBehavior.currentSelectedNumber == Globals.gameBehavior.CellNumberGetNumberInt(x, y)) {
			spriteKillerTiles[x, y].color = Globals.gameBehavior.ColorCellExistingNumber;
		}
		
		if (Globals.savegame.inputMethod) {
			Globals.gameBehavior.CheckRevertToCellSelectionColors(x, y);
		}
	}
	
	#endregion
}
