/*
 * Drives the upgrade menu. On entry it shows the trial minutes left and the price text, and it
 * shows a code button beside the restore button when an online code is configured. A purchase goes
 * through the in-app purchase system, or opens a web page on desktop builds. attemptingPurchase
 * blocks repeated buy requests until FinishThePurchase clears it. Codes are typed into an
 * on-screen keyboard that Update polls each frame; a matching code unlocks the purchase as a
 * restore and leads back to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Norvitia;

public class MenuUpgrade : MenuBaseBehavior 
{
	public tk2dTextMesh textUpgradeMessage;
	public ProgressButton progressIcon;
	public tk2dTextMesh textTrialMinutes;

    public Transform transButtonCode;
    public GuiAnchor anchorButtonRestore;
	public GameObject goButtonRestore;
	public GameObject goUpgradeVersion;
	public GameObject goWebVersion;

	[HideInInspector] public bool isNag;

    [HideInInspector] public bool wasFullscreen;
    [HideInInspector] public bool attemptingPurchase;
    [HideInInspector] private bool didFinishPurchase;

    /// <summary>
    /// Update polls this reference while it is non-null and sets it back to null once input is
    /// done.
    /// </summary>
    private TouchScreenKeyboard keyboard;

    public override void OnBackButtonPressed()
    {
        // Ignores the back button while a message box is open, so the menu does not change
        // underneath the dialog.
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Upgrade, MenuAdminBehavior.MenuType.Main, 0.0f, false);
    }

	public override void OnMenuButtonPressed() 
	{
		if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }
	}

	void ButtonBack()
	{
		OnBackButtonPressed();
	}

    void ButtonCode()
    {
        OpenKeyboard();
    }

	public void OpenKeyboard()
	{
        // Autocorrection, multiline, secure and alert are all off, and the initial text is empty;
        // the typed result is read later in Update, not here.
        keyboard = TouchScreenKeyboard.Open(
            Globals.textManager.GetText("ENTER CODE", " "), 
            TouchScreenKeyboardType.Default,
            false, // autocorrection
            false, // multiline
            false, // secure
            false, // alert
            "" // text
        );
	}

    void Update()
    {
        if (keyboard != null)
        {
            if (keyboard.done)
            {
                // Normalises the input before matching it: lower case with every space removed, so
                // "AB C1" becomes "abc1".
                string key = keyboard.text.ToLower().Replace(" ", string.Empty).Trim();
                if (IsValid(key))
                {
                    // Passing restoring = true skips the thank-you dialog and the analytics.
                    // FinishThePurchase then stops the progress icon and clears
                    // attemptingPurchase.
                    PurchaseWasSuccessful(true);
                    FinishThePurchase();

                    string message = OnlineOptions.codeMessage;

                    // Uses the online codeMessage only when it passes kTools.IsValidString with 2;
                    // otherwise it uses a localised default.
                    if (!kTools.IsValidString(message, 2))
                    {
                        message = Globals.textManager.GetText("VALID CODE");
                    }

                    Globals.messageBoxBehavior.Show(
                        MessageBoxBehaviour.MSGBOX_TYPE.OK,
                        message,
                        Globals.textManager.GetText("OK"), string.Empty,
                        (MessageBoxBehaviour.MSGBOX_RESULT result) =>
                        {
                            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, 0.0f);

                            return;
                        }
                    );
                }
                else if (!keyboard.wasCanceled)
                {
                    Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                        Globals.textManager.GetText("WRONG CODE"),
                        Globals.textManager.GetText("OK"),
                        string.Empty
                        );
                }

                // Clearing the reference stops Update from handling the same input again on the
                // next frame.
                keyboard = null;
            }
        }
    }

	/// <summary>
	/// Does nothing on desktop builds. On other builds it shows the progress icon and asks the
	/// purchase system to restore items.
	/// </summary>
	public void ButtonRestore()
	{
		if(NorvitiaPlatform.IsDesktopBuild())
		{
			return;
		}

		progressIcon.StartProgress(false);

		NorvitiaIapSystem.Instance.RestoreItems();
	}

	public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) 
	{
		int minutes = 0;

		if(NorvitiaPlatform.IsTrialMode())
		{
			if(Globals.demoTimer != null)
			{
				// Remaining time is the phase length minus the whole seconds elapsed, divided down
				// to whole minutes. A remainder of 1 to 59 seconds shows 1 instead of 0; for
				// example, 150 seconds left gives 2 and 45 gives 1.
				int seconds = (int)(Globals.demoTimer.GetCurrentPhaseLength() - Globals.demoTimer.GetClockSeconds());
				minutes = seconds / 60; 
				
				if((seconds>=1 && seconds<=59))
				{
					minutes = 1;
				}
			}

			// The "#" in the localised text is replaced by the minute count.
			textTrialMinutes.text = Globals.textManager.GetText("MINUTES LEFT").Replace("#", minutes.ToString());
			textTrialMinutes.Commit();
		}
		else
		{
			textTrialMinutes.text = string.Empty;
			textTrialMinutes.Commit();
		}
		

		bool tempForceForPaid = true;
		if(tempForceForPaid)
		{
			// Uses the price the store reports for pack1, and falls back to a fixed string when
			// that price is null or empty.
			string priceString = NorvitiaIapSystem.Instance.GetItemPrice("pack1");
			if(string.IsNullOrEmpty(priceString))
			{
				priceString = "$2.95";
			}
			textUpgradeMessage.text = Globals.textManager.GetText("BENEFIT 6").Replace("#" , priceString);
			// maxChars is set to the substituted text's length so the mesh holds the whole
			// message.
			textUpgradeMessage.maxChars = textUpgradeMessage.text.Length;
			textUpgradeMessage.Commit();
		}
		else if(NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web)
		{
			goUpgradeVersion.SetActive(false);
			goWebVersion.SetActive(true);
		}
		else
		{
			textUpgradeMessage.text = Globals.textManager.GetText("BENEFIT 6").Replace("#" , "$2.95");
			textUpgradeMessage.maxChars = textUpgradeMessage.text.Length;
			textUpgradeMessage.Commit();
		}

        // The code button appears only when the online code passes kTools.IsValidString with 3.
        // The restore button's anchor then moves to -160, and it goes back to 0 otherwise.
        bool isValidCode = kTools.IsValidString(OnlineOptions.code, 3);

        if (isValidCode)
        {
            anchorButtonRestore.anchorOffset.x = -160;
            transButtonCode.gameObject.SetActive(true);            
        }
        else
        {
            anchorButtonRestore.anchorOffset.x = 0;
            transButtonCode.gameObject.SetActive(false);
        }
	}

	public bool IsShowingNag()
	{
		// True only in trial mode, with isNag set, while the upgrade menu is the current menu.
		if(NorvitiaPlatform.IsTrialMode() && isNag && Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Upgrade)
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// Accepts any key that contains the configured code; for example, code "abc" matches "xabcx".
    /// Every key is rejected when the code fails the validity check.
    /// </summary>
    bool IsValid(string key)
    {
        if (!kTools.IsValidString(OnlineOptions.code, 3))
        {
            return false;
        }
        if (key.Contains(OnlineOptions.code))
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// On desktop builds it leaves fullscreen and opens the web page, with the platform name in
	/// lower case as the query. Without internet reachability it shows a message box. Otherwise it
	/// starts buying pack1, unless a purchase is already under way.
	/// </summary>
	void ButtonUpgrade()
	{
		if(NorvitiaPlatform.IsDesktopBuild())
		{
			if(Screen.fullScreen)
			{
				Screen.fullScreen = false;
			}
			Application.OpenURL("http://www.puzzlehouse.example/sudokuepic/?" + NorvitiaPlatform.platformType.ToString().ToLower());
		}
		else if(Application.internetReachability == NetworkReachability.NotReachable)
        {
			Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
				Globals.textManager.GetText("INTERNET UNAVAILABLE"),
				Globals.textManager.GetText("OK"),
				string.Empty
			);
        }
        else
        {
            if (attemptingPurchase == false)
            {
				Debug.Log("Attempting purchase.");
                attemptingPurchase = true;
				// The progress icon is skipped on the two web platform types.
				if(NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.ChromeWebStore &&
					NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.Web)
				{
					progressIcon.StartProgress(false);
				}
				NorvitiaIapSystem.Instance.BuyItem("pack1");
            }
        }
	}

	/// <summary>
	/// Marks the purchase as done and unlocks it. A real purchase (restoring false) also thanks the
	/// user, returns to the main menu on OK, and logs today's date value minus installDate to both
	/// analytics calls.
	/// </summary>
	public void PurchaseWasSuccessful(bool restoring)
    {
        didFinishPurchase = true;
        Globals.adminBehavior.UnlockPurchase();

        if (!restoring)
        {
			Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
				Globals.textManager.GetText("THANKS FOR YOUR PURCHASE"),
				Globals.textManager.GetText("ok"),
				string.Empty,
				MessageBoxPurchasedReply
			);

            Globals.adminBehavior.AnalyticsLogEventWithParameters("Purchase After Days", "Days", Globals.GetTodaysDateAsInt() - Globals.savegame.installDate);
            Globals.adminBehavior.UnityAnalyticsLogEventWithParameters("Purchase After Days", new Dictionary<string, object>(){
                { "Days", Globals.GetTodaysDateAsInt() - Globals.savegame.installDate } // number of days its been since install
			});
        }
    }

	/// <summary>
	/// Stops and hides the progress icon and clears attemptingPurchase, so a new buy request is
	/// accepted again.
	/// </summary>
	public void FinishThePurchase()
    {
        progressIcon.StopProgress();
        progressIcon.DisableIndicator();

        if (didFinishPurchase)
        {
            didFinishPurchase = false;
        }

        attemptingPurchase = false;
    }

	/// <summary>
	/// Follows the same flow as ButtonUpgrade, except that the progress icon is shown on every
	/// platform and the no-internet text key differs.
	/// </summary>
	public void PurchasePremium()
	{
		if(NorvitiaPlatform.IsDesktopBuild())
		{
			if(Screen.fullScreen)
			{
				Screen.fullScreen = false;
			}
			Application.OpenURL("http://www.puzzlehouse.example/sudokuepic/?" + NorvitiaPlatform.platformType.ToString().ToLower());
		}
		else if(Application.internetReachability == NetworkReachability.NotReachable)
        {
			Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
				Globals.textManager.GetText("internet unavailable"),
				Globals.textManager.GetText("OK"),
				string.Empty
			);
        }
        else
        {
            if (attemptingPurchase == false)
            {
				Debug.Log("Attempting purchase.");
                attemptingPurchase = true;
				progressIcon.StartProgress(false);
				NorvitiaIapSystem.Instance.BuyItem("pack1");
            }
        }
	}

	public void MessageBoxPurchasedReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, 0.0f);
	}

	public void MessageBoxKeyReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
	}

}
