/*
 * The credits screen: the game's name, its version and its maker. Back returns to the help menu.
 */
using UnityEngine;
using Norvitia;

public class MenuCredits : MenuBaseBehavior
{
	public tk2dTextMesh textCredits;

	public override void OnBackButtonPressed()
	{
		if (Globals.messageBoxBehavior.isActive)
		{
			Globals.messageBoxBehavior.Hide();
			return;
		}
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Credits, MenuAdminBehavior.MenuType.HelpSelectMode);
	}

	public override void OnMenuButtonPressed()
	{
	}

	void ButtonBack()
	{
		OnBackButtonPressed();
	}

	public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		textCredits.text = Globals.GAMENAME + "\n" + Globals.VERSION + "\n" + Globals.COMPANY;
		textCredits.maxChars = textCredits.text.Length;
		textCredits.Commit();
	}
}
