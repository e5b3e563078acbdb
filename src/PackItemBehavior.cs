/*
 * Menu tile for one puzzle pack. When enabled, it shows the pack's letter and the share of its
 * puzzles marked in two progress stores; a tap stores the pack in the shared puzzleSetup and opens
 * the level list. Packs above 9 use level set 1 and the rest level set 0. A press counts as a tap
 * either through the click event or when it is released within half a second. didClickThisFrame
 * stops OnRelease from repeating a click the click event already handled for the same press.
 */
using UnityEngine;

public class PackItemBehavior : NorvitiaMonoBehaviour
{
	public const float MOVE_LENGTH = 10f;
	
	public tk2dUIItem uiItem;
	public tk2dTextMesh textDescription;
	public tk2dTextMesh textHeading;

	public int packNumber = 1;

	private float downTime;

	private bool didClickThisFrame = false;
	
	void SetCorrectDescription()
	{
		// levelSet is written first, before the progress stores are fetched, using the same rule
		// as OnClick.
		if (packNumber > 9)
			Norvitia.Globals.gameBehavior.puzzleSetup.levelSet = 1;
		else
			Norvitia.Globals.gameBehavior.puzzleSetup.levelSet = 0;
		
		BitStore firstStarBits = Norvitia.Globals.gameBehavior.GetCurrentBitStore(0);
		BitStore secondStarBits = Norvitia.Globals.gameBehavior.GetCurrentBitStore(1);

		// Each pack owns 100 consecutive bits. Pack 3 starts at 201, so the loop reads bits 200 to
		// 299 in both stores.
		int packsStart = ((packNumber - 1) * 100) + 1;
		
		int starsEarned = 0;
		
		for (int i = 0; i < 100; i++)
		{
			if (firstStarBits.GetBit(i + packsStart-1))
				starsEarned++;
			if (secondStarBits.GetBit(i + packsStart-1))
				starsEarned++;
		}

		// The total is out of 200 puzzles across both stores; for example, 57 set bits give 28.5,
		// which is cut to 28.
		float currentPercent = ((float)starsEarned / 200f) * 100f;

		// 198 and 199 would truncate to 99 anyway. A single set bit would truncate to 0 and is
		// raised to 1, so a started pack never shows 0% and only 200 shows 100%.
		if (starsEarned == 199 || starsEarned == 198)
			currentPercent = 99f;
		else if (starsEarned == 1)
			currentPercent = 1f;
		else 
			currentPercent = (int)currentPercent;
					

		textDescription.text = currentPercent + "%";
		textDescription.Commit();

        // Packs 1 to 18 get the letters A to R in order; any other number keeps the heading's
        // existing text.
        if (packNumber == 1)
            textHeading.text = "A";
        if (packNumber == 2)
            textHeading.text = "B";
        if (packNumber == 3)
            textHeading.text = "C";
        if (packNumber == 4)
            textHeading.text = "D";
        if (packNumber == 5)
            textHeading.text = "E";
        if (packNumber == 6)
            textHeading.text = "F";
        if (packNumber == 7)
            textHeading.text = "G";
        if (packNumber == 8)
            textHeading.text = "H";
        if (packNumber == 9)
            textHeading.text = "I";
        if (packNumber == 10)
            textHeading.text = "J";
        if (packNumber == 11)
            textHeading.text = "K";
        if (packNumber == 12)
            textHeading.text = "L";
        if (packNumber == 13)
            textHeading.text = "M";
        if (packNumber == 14)
            textHeading.text = "N";
        if (packNumber == 15)
            textHeading.text = "O";
        if (packNumber == 16)
            textHeading.text = "P";
        if (packNumber == 17)
            textHeading.text = "Q";
        if (packNumber == 18)
            textHeading.text = "R";
		textHeading.Commit();
	}
	
	void OnEnable() {
		// Subscribe to tk2dUIItem events
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
		
		// Progress is recomputed on every enable, so the percentages are fresh each time the menu
		// reappears.
		SetCorrectDescription();
	}
	
	void OnDisable() {
		// Release tk2dUIItem event subscription
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}
	
	void OnDown(tk2dUIItem theUIItem) {
		didClickThisFrame = false;
		downTime = Time.time;
	}
	
	void OnRelease(tk2dUIItem theUIItem) {
		// A press released less than 0.5 seconds after OnDown, with no click handled since, is
		// treated as a click.
		if (!didClickThisFrame && (Time.time - downTime < 0.5f))
			OnClick(theUIItem);
	}
	
	void OnClick(tk2dUIItem theUIItem)
	{
		if (packNumber > 9)
			Norvitia.Globals.gameBehavior.puzzleSetup.levelSet = 1;
		else
			Norvitia.Globals.gameBehavior.puzzleSetup.levelSet = 0;
		
		// Pack and level set are stored before the transition from pack selection to level
		// selection starts.
		Norvitia.Globals.gameBehavior.puzzleSetup.packNo = packNumber;
		
		Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectPack, MenuAdminBehavior.MenuType.SelectLevel, 0f, false);
		
		// Marks the press as handled so a following release in the same press does not select
		// again.
		didClickThisFrame = true;
	}
}
