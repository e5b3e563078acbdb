/*
 * Main screen behavior. Back quits the application unless a message box is open, the menu key does
 * nothing, and each Button method moves from Main to another screen unless an interstitial is
 * showing. Ending a transition into this screen preloads other menus, and Start decides whether
 * the upgrade button is shown.
 */
using UnityEngine;

public class MenuMain : MenuBaseBehavior
{
	//Inpsector
	public GuiAnchor anchorBottom;
	public GameObject goButtonUpgrade;

	void Start()
	{
        SetUpgradeButton();
	}
	
	#region OnFunctionality
	/// <summary>
	/// Application.Quit has no effect in the editor, only in a built player.
	/// </summary>
	public override void OnBackButtonPressed()
	{
		//If any message box is open, don't do the check
		if (Norvitia.Globals.messageBoxBehavior.isActive)
			return;
		
		Application.Quit();
	}
	
	/// <summary>
	/// Does nothing whether or not a message box is open.
	/// </summary>
	public override void OnMenuButtonPressed()
	{
		//If any message box is open, don't do the check
		if (Norvitia.Globals.messageBoxBehavior.isActive)
			return;
	}
	
	/// <summary>
	/// The button shows only when none of the three checks clears it: full registration, rast set
	/// in the savegame, or the platform type checked below.
	/// </summary>
	public void SetUpgradeButton()
	{
        bool showButton = true;
        if (Norvitia.NorvitiaPlatform.registrationType == Norvitia.NorvitiaPlatform.RegistrationType.Full)
            showButton = false;

        if (Norvitia.Globals.savegame.rast == true) 
            showButton = false;

		//Samsung Apps handles us in their own convenient way...
		if (Norvitia.NorvitiaPlatform.platformType == Norvitia.NorvitiaPlatform.PlatformType.Samsung)
			showButton = false;
		
		goButtonUpgrade.SetActive(showButton);
	}
	
	/// <summary>
	/// Runs on every arrival at the main screen, including returns from other screens, so
	/// PreLoadMenus repeats each time.
	/// </summary>
	public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{				
		//PreLoad Meus
		Norvitia.Globals.menuAdminBehavior.PreLoadMenus();
	}

	public override void OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
	}
	#endregion	

	#region Buttons
	/// <summary>
	/// Main is passed explicitly as from, so MainMenu is used as the outgoing screen even if
	/// currentMenu differs.
	/// </summary>
	private void ButtonPlay()
	{		
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, MenuAdminBehavior.MenuType.SelectMode);
	}
	
	private void ButtonHelp()
	{
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, MenuAdminBehavior.MenuType.HelpSelectMode);
	}
	
	private void ButtonSettings()
	{
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, MenuAdminBehavior.MenuType.Settings);
	}	
	
	private void ButtonUpgrade()
	{
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, MenuAdminBehavior.MenuType.Upgrade);
	}
	
	private void ButtonMoreGames()
	{
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, MenuAdminBehavior.MenuType.Connect);
	}
	#endregion
}
