/*
 * Fills the level list for the pack held in Globals.gameBehavior.puzzleSetup each time the menu
 * opens, reusing pooled row objects, and shows a one-time help box once the opening transition
 * ends. Each of the 100 rows shows its global level number, a stored best time and two stars read
 * from two bit stores. Leaving the menu resets the scroll value to 0, and back returns to pack
 * selection.
 */
using System;
using Norvitia;
using UnityEngine;
using PathologicalGames;

public class MenuSelectLevel : MenuBaseBehavior
{
    public tk2dUIScrollableArea scrollAreaLevels;
    public Transform prefabLevelItem;
    public tk2dSpriteCollectionData scMain;
    public ScrollHelperBehavior scrollHelper;
    /// <summary>
    /// Looked up by name on the first opening rather than set in the inspector.
    /// </summary>
    [NonSerialized]
    public SpawnPool poolLevelItems;

    //-----------------------------------------------------
    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) {
            return;
        }

        Globals.menuAdminBehavior.StartTransition(
            MenuAdminBehavior.MenuType.SelectLevel,
            MenuAdminBehavior.MenuType.SelectPack);
    }
    
    //-----------------------------------------------------
    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) {
            return;
        }
    }

    //-----------------------------------------------------
    public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // Resets the scroll value while leaving, so the next opening starts from 0 again.
        scrollAreaLevels.Value = 0;
    }

    //-----------------------------------------------------
    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        if (poolLevelItems == null) {
            poolLevelItems = PoolManager.Pools["Level Items"];
        }

        SelectLevelItem newLevel;

        Transform transItems = scrollAreaLevels.contentContainer.transform;
            
        int starSmallId = scMain.GetSpriteIdByName("Star Small");
        int starSmallOffId = scMain.GetSpriteIdByName("Star Small Off");
        BitStore level1Store = Globals.gameBehavior.GetCurrentBitStore(0);
        BitStore level2Store = Globals.gameBehavior.GetCurrentBitStore(1);

        // Rows from a previous opening go back to the pool first; without this each opening would
        // add another 100 rows.
        poolLevelItems.DespawnAll();
		
        // Create new ones for currently selected pack
        for (int i = 0; i < 100; i++) {
            newLevel = poolLevelItems.Spawn(prefabLevelItem).GetComponent<SelectLevelItem>();
            newLevel.trans.parent = transItems;
            newLevel.name = i.ToString();
            newLevel.trans.localScale = Vector3.one;
            // The shown number counts across packs: pack 2 with row index 4 gives (2-1)*100+5 =
            // 105.
            newLevel.textLevelNo.text = ((Globals.gameBehavior.puzzleSetup.packNo
                                          - 1) * 100 + (i + 1)).ToString();
            newLevel.textLevelNo.Commit();
            int theTime = Globals.gameBehavior.LoadLevelTime(Globals.gameBehavior.puzzleSetup.packNo, i);
            // Times of 999999 or more are treated as 0 before formatting, and a formatted string
            // that fails IsValidString(2) is shown as --:--.
            if (theTime >= 999999) {
                theTime = 0;
            }
            string theTimeStr = theTime.ConvertSecondsToClock();
            if (!theTimeStr.IsValidString(2)) {
                theTimeStr = "--:--";
            }
            newLevel.textTime.text = theTimeStr;
            newLevel.textTime.Commit();

            // See if we completed this level!
            if (level1Store.GetBit(((Globals.gameBehavior.puzzleSetup.packNo - 1) * 100 + i))) {
                newLevel.spriteStar1.SetSprite(starSmallId);
            } else {
                newLevel.spriteStar1.SetSprite(starSmallOffId);
            }
            if (level2Store.GetBit(((Globals.gameBehavior.puzzleSetup.packNo - 1) * 100 + i))) {
                newLevel.spriteStar2.SetSprite(starSmallId);
            } else {
                newLevel.spriteStar2.SetSprite(starSmallOffId);
            }
            
            // Rows stack downward 64 units apart, starting one step below the container origin:
            // index 0 sits at y -64 and index 99 at y -6400.
            newLevel.trans.localPosition = Vector3.zero - new Vector3(0, (((i + 1) * 64f)), 0);
        }
		
        // Update UI
        scrollHelper.SetupMasksAndScrollbar();
        scrollHelper.FadeInScrollbar(1.5f);
	}

    //-----------------------------------------------------
    public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        if (!Globals.savegame.hasShownLevelSelectHelp) {
            Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                            Globals.textManager.GetText("LEVEL SELECT HELP"),
                                            Globals.textManager.GetText("OK"));
            // The flag is set right after Show, so later openings skip the box.
            Globals.savegame.hasShownLevelSelectHelp = true;
        }
    }

    //-----------------------------------------------------
    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(2.0f);
    }
	
    //-----------------------------------------------------
    void ButtonBack()
    {
        OnBackButtonPressed();
    }

	// end of class
}
