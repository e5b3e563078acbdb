/*
 * The connect screen: the ways to follow and share the game; back returns to the screen it was
 * opened from.
 */
using UnityEngine;
using Norvitia;

public class MenuConnect : MenuBaseBehavior
{
	private MenuAdminBehavior.MenuType backTo = MenuAdminBehavior.MenuType.Main;

	public override void OnBackButtonPressed()
	{
		if (Globals.messageBoxBehavior.isActive)
		{
			Globals.messageBoxBehavior.Hide();
			return;
		}
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Connect, backTo);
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
		backTo = from;
	}
}
