/*
 * Shows the pack choices for the type and difficulty already copied into
 * Globals.gameBehavior.puzzleSetup; back returns to mode selection unless a message box is open.
 */
using UnityEngine;
using Norvitia;

public class MenuSelectPack : MenuBaseBehavior
{

    public GameObject goBasicPacks;
    public GameObject goPremiumPacks;
    public tk2dTextMesh textDescription;

    //-----------------------------------------------------
    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) {
            return;
        }
        
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectPack,
                                                    MenuAdminBehavior.MenuType.SelectMode);
    }

    //-----------------------------------------------------
    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) {
            return;
        }
    }
            
    //-----------------------------------------------------
    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // The #1 and #2 placeholders become the setup's type and difficulty text, and maxChars is
        // set to the resulting length before Commit so the whole string is kept.
        textDescription.text = Globals.textManager.GetText("PACKS INTRO DESC").Replace("#1", Globals.gameBehavior.puzzleSetup.GetTypeText()).Replace("#2",
            Globals.gameBehavior.puzzleSetup.GetDifficultyText());
        textDescription.maxChars = textDescription.text.Length;
        textDescription.Commit();
        // Basic packs are always turned on; premium packs are turned on only in the premium
        // version and are not turned off here.
        goBasicPacks.SetActive(true);
        if (Globals.norvitiaPlatform.IsPremiumVersion()) {
            goPremiumPacks.SetActive(true);
        }

    }

}
