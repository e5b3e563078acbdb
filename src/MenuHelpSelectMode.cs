/*
 * Routes taps on the help menu to other menus through Globals.menuAdminBehavior, each transition
 * naming HelpSelectMode as its source. Back does nothing while the message box is active, and
 * how-to-play does nothing while a transition or an earlier load is active. Credits and connect
 * start their transitions without those checks.
 */
using UnityEngine;
using Norvitia;

public class MenuHelpSelectMode : MenuBaseBehavior
{
	
    //-----------------------------------------------------
    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) {
            return;
        }
        
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HelpSelectMode,
                                                   MenuAdminBehavior.MenuType.Main);
    }

    //-----------------------------------------------------
    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) {
            return;
        }
    }
    
    //-----------------------------------------------------
    void ButtonBack()
    {
        OnBackButtonPressed();
    }

    //-----------------------------------------------------
    void ButtonHowToPlay()
    {
        if (Globals.menuAdminBehavior.isDoingTransition || Globals.menuHelpGameplay.preventDoubleLoad) {
            return;
        }
        // Set before the coroutine starts, so a second tap meanwhile hits the check above and
        // starts no second load; this class never clears the flag.
        Globals.menuHelpGameplay.preventDoubleLoad = true;
        StartCoroutine(Globals.menuHelpGameplay.StartTransitionToSpecial(MenuAdminBehavior.MenuType.HelpSelectMode, 0));
    }

    //-----------------------------------------------------
    void ButtonCredits()
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HelpSelectMode,
                                                  MenuAdminBehavior.MenuType.Credits);
    }
    
    //-----------------------------------------------------
    void ButtonConnect()
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HelpSelectMode,
                                                 MenuAdminBehavior.MenuType.Connect);
    }
}
