/*
 * The how-to-play screen. It opens at the section asked for (0 the general rules, 1 Wordoku,
 * 2 Killer) and goes back to the screen it was opened from.
 */
using UnityEngine;
using System.Collections;
using Norvitia;

public class MenuHelpGameplay : MenuBaseBehavior
{
	public GameObject[] goSections;

	[HideInInspector]
	public bool preventDoubleLoad;

	private MenuAdminBehavior.MenuType backTo = MenuAdminBehavior.MenuType.HelpSelectMode;

	public IEnumerator StartTransitionToSpecial(MenuAdminBehavior.MenuType from, int scrollToHeading)
	{
		preventDoubleLoad = true;
		backTo = from;
		for (int i = 0; i < goSections.Length; i++)
		{
			goSections[i].SetActive(i == scrollToHeading);
		}
		Globals.menuAdminBehavior.StartTransition(from, MenuAdminBehavior.MenuType.HelpGameplay);
		yield break;
	}

	public override void OnBackButtonPressed()
	{
		if (Globals.messageBoxBehavior.isActive)
		{
			Globals.messageBoxBehavior.Hide();
			return;
		}
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HelpGameplay, backTo);
	}

	public override void OnMenuButtonPressed()
	{
	}

	void ButtonBack()
	{
		OnBackButtonPressed();
	}

	public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		preventDoubleLoad = false;
	}
}
