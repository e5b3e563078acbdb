/*
 * Runs the settings menu, which shows and edits options kept in the shared savegame: toggle
 * switches, the gameplay colour scheme and the language. When the menu opens, OnTransitionToStart
 * records which menu it came from, copies saved values into the controls and refreshes the colour
 * label and flag. Controls write straight back into the savegame; ToggleOption saves at once,
 * while colour and language changes rely on the save made in OnTransitionFromStart as the menu
 * closes. Changing the invalid-number highlight and the first language change both pass through a
 * yes/no message box before they take effect.
 */
using System;
using UnityEngine;

public class MenuSettings : MenuBaseBehavior
{
	public tk2dTextMesh textLanguage;

	public tk2dTextMesh textColorScheme;

	public ScrollHelperBehavior scrollHelper;

	public tk2dUIToggleButton toggleCompleteSet;

	public tk2dUIToggleButton toggleInvalidNumbers;

	public tk2dUIToggleButton toggleDoubleNumbers;

	public tk2dUIToggleButton toggleShowTime;

	public tk2dUIToggleButton toggleRemainingSum;

	public tk2dUIToggleButton toggleFillNotesStart;

	public tk2dUIToggleButton toggleInputMethod;

	public tk2dUIToggleButton toggleUpdateNotes;

	public tk2dUIToggleButton toggleMarkNumberButton;

	public tk2dSprite spriteFlag;

	/// <summary>
	/// Set after the first confirmed language change, so later arrow presses switch language
	/// without asking again while this instance lives.
	/// </summary>
	private bool askedChangeLanguage = false;
	// The button that asked the question; the confirmed reply moves the language that way.
	private bool askedPrevLanguage = false;

	/// <summary>
	/// SetLanguageFlag may run before Start has filled the sprite ids, so it uses this flag to look
	/// them up on demand.
	/// </summary>
	private bool hasSetFlagIds = false;

	/// <summary>
	/// Sprite ids are looked up by name once in SetFlagIds and reused each time the flag changes.
	/// </summary>
	private int spriteIdAmericanSpanish;

	private int spriteIdBrazilPortugese;

	private int spriteIdChina;

	private int spriteIdDanish;

	private int spriteIdDutch;

	private int spriteIdEnglish;

	private int spriteIdFinnish;

	private int spriteIdFrench;

	private int spriteIdGerman;

	private int spriteIdItalian;

	private int spriteIdJapanese;

	private int spriteIdKorean;

	private int spriteIdNorwegian;

	private int spriteIdRussian;

	private int spriteIdSwedish;

	/// <summary>
	/// Menu to return to on Back; filled in OnTransitionToStart from the menu that opened settings.
	/// </summary>
	private MenuAdminBehavior.MenuType previousMenu;

	private void Start()
	{
		this.SetFlagIds();
	}

	private void SetFlagIds()
	{
		this.spriteIdAmericanSpanish = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-american_spanish");
		this.spriteIdBrazilPortugese = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-brazil_portuguese");
		this.spriteIdChina = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-china");
		this.spriteIdDanish = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-danish");
		this.spriteIdDutch = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-dutch");
		this.spriteIdEnglish = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-english");
		this.spriteIdFinnish = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-finnish");
		this.spriteIdFrench = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-french");
		this.spriteIdGerman = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-german");
		this.spriteIdItalian = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-italian");
		this.spriteIdJapanese = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-japanese");
		this.spriteIdKorean = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-korean");
		this.spriteIdNorwegian = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-norwegian");
		this.spriteIdRussian = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-russian");
		this.spriteIdSwedish = Norvitia.Globals.adminBehavior.spriteCollectionMain.GetSpriteIdByName("flag-swedish");
		this.hasSetFlagIds = true;
	}

	public override void OnBackButtonPressed()
	{
		// While a message box is open, Back only closes it and the menu stays put.
		if (Norvitia.Globals.messageBoxBehavior.isActive)
		{
			Norvitia.Globals.messageBoxBehavior.Hide(false);
		}
		else
		{
			// With no recorded source menu, Back goes to the main menu.
			if (this.previousMenu == MenuAdminBehavior.MenuType.None)
			{
				this.previousMenu = MenuAdminBehavior.MenuType.Main;
			}
			Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Settings, this.previousMenu, 0f, false);
		}
	}

	public override void OnMenuButtonPressed()
	{
		if (Norvitia.Globals.messageBoxBehavior.isActive)
		{
			return;
		}
	}

	private void SetOptions()
	{
		this.toggleCompleteSet.IsOn = Norvitia.Globals.savegame.highlightCompleteSet;
		this.toggleInvalidNumbers.IsOn = Norvitia.Globals.savegame.highlightInvalidNumbers;
		this.toggleDoubleNumbers.IsOn = Norvitia.Globals.savegame.highlightDoubleNumbers;
		this.toggleShowTime.IsOn = Norvitia.Globals.savegame.showTime;
		this.toggleRemainingSum.IsOn = Norvitia.Globals.savegame.showRemainingSum;
		this.toggleFillNotesStart.IsOn = Norvitia.Globals.savegame.fillNotesStart;
		this.toggleInputMethod.IsOn = Norvitia.Globals.savegame.inputMethod;
		this.toggleUpdateNotes.IsOn = Norvitia.Globals.savegame.updateNotes;
		this.toggleMarkNumberButton.IsOn = Norvitia.Globals.savegame.markNumberButton;
		// The language label is taken from the saved langId.
		this.textLanguage.text = Norvitia.Globals.languageManager.GetLanguageNativeName(Norvitia.Globals.savegame.langId);
		this.textLanguage.Commit();
	}

	public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		// Every change made on this screen is saved here as the menu closes, including colour and
		// language, which are not saved when changed.
		Norvitia.Globals.saveManager.Save(true);
		Norvitia.Globals.menuAdminBehavior.FadeOutDarkBackground();
	}

	public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		// Recorded first, so Back knows where to go even if a later step fails.
		this.previousMenu = from;
		// Controls are filled before the scroll helper sets up masks and scrollbar over them.
		this.SetOptions();
		this.scrollHelper.SetupMasksAndScrollbar();
		this.scrollHelper.FadeInScrollbar(1.5f);
		Norvitia.Globals.menuAdminBehavior.FadeInDarkBackground();
		this.UpdateColorText();
		this.SetLanguageFlag();
	}

	public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
	{
		// Refreshes on-screen text once the incoming transition ends, so a language chosen here
		// reaches the other text fields.
		Norvitia.Globals.languageManager.UpdateLanguageFields();
	}

	/// <summary>
	/// Copies every toggle into the savegame and saves. Turning invalid-number highlighting on
	/// while it is saved as off needs confirmation; turning it off does not.
	/// </summary>
	private void ToggleOption()
	{
		Norvitia.Globals.savegame.highlightCompleteSet = this.toggleCompleteSet.IsOn;
		if (this.toggleInvalidNumbers.IsOn && !Norvitia.Globals.savegame.highlightInvalidNumbers)
		{
			// The toggle is put back off at once, so the screen shows the saved state while the
			// question is open.
			this.toggleInvalidNumbers.IsOn = false;
			Norvitia.Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Norvitia.Globals.textManager.GetText("ASK ENABLE SHOW INVALID", string.Empty), Norvitia.Globals.textManager.GetText("YES", string.Empty), Norvitia.Globals.textManager.GetText("NO", string.Empty), delegate(MessageBoxBehaviour.MSGBOX_RESULT result)
			{
				// Only a confirmed answer turns the option on. The callback runs after this method
				// has already saved and makes no save itself, so the confirmed value is written on
				// the next save, such as the one when the menu closes.
				if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
				{
					this.toggleInvalidNumbers.IsOn = true;
					Norvitia.Globals.savegame.highlightInvalidNumbers = this.toggleInvalidNumbers.IsOn;
				}
			}, null, false);
		}
		else
		{
			Norvitia.Globals.savegame.highlightInvalidNumbers = this.toggleInvalidNumbers.IsOn;
		}
		Norvitia.Globals.savegame.highlightDoubleNumbers = this.toggleDoubleNumbers.IsOn;
		Norvitia.Globals.savegame.showTime = this.toggleShowTime.IsOn;
		Norvitia.Globals.savegame.showRemainingSum = this.toggleRemainingSum.IsOn;
		Norvitia.Globals.savegame.fillNotesStart = this.toggleFillNotesStart.IsOn;
		Norvitia.Globals.savegame.inputMethod = this.toggleInputMethod.IsOn;
		Norvitia.Globals.savegame.updateNotes = this.toggleUpdateNotes.IsOn;
		Norvitia.Globals.savegame.markNumberButton = this.toggleMarkNumberButton.IsOn;
		Norvitia.Globals.saveManager.Save(false);
	}

	private void OnScrollBarScrolling()
	{
		this.scrollHelper.FadeInScrollbar(2f);
	}

	private void ButtonPrevLanguage()
	{
		// Until the player confirms once, the button shows a question instead of changing
		// language.
		if (!this.askedChangeLanguage)
		{
			this.askedPrevLanguage = true;
			Norvitia.Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Norvitia.Globals.textManager.GetText("CHANGE LANGUAGE", string.Empty), Norvitia.Globals.textManager.GetText("Yes", string.Empty), Norvitia.Globals.textManager.GetText("No", string.Empty), new Action<MessageBoxBehaviour.MSGBOX_RESULT>(this.MessageBoxChangeLanguageReply), null, false);
		}
		else
		{
			this.PrevLanguage();
		}
	}

	private void ButtonNextLanguage()
	{
		if (!this.askedChangeLanguage)
		{
			this.askedPrevLanguage = false;
			Norvitia.Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Norvitia.Globals.textManager.GetText("CHANGE LANGUAGE", string.Empty), Norvitia.Globals.textManager.GetText("Yes", string.Empty), Norvitia.Globals.textManager.GetText("No", string.Empty), new Action<MessageBoxBehaviour.MSGBOX_RESULT>(this.MessageBoxChangeLanguageReply), null, false);
		}
		else
		{
			this.NextLanguage();
		}
	}

	public void MessageBoxChangeLanguageReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		// Any reply other than CONFIRM changes nothing, so the question comes back on the next
		// press.
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			this.askedChangeLanguage = true;
			if (this.askedPrevLanguage)
			{
				this.PrevLanguage();
			}
			else
			{
				this.NextLanguage();
			}
		}
	}

	private void NextLanguage()
	{
		Norvitia.Globals.languageManager.SelectNextLanguage();
		// Passes -1 rather than the saved langId used in SetOptions.
		this.textLanguage.text = Norvitia.Globals.languageManager.GetLanguageNativeName(-1);
		this.textLanguage.Commit();
		this.SetLanguageFlag();
		// Colour names come from textManager, so they must be fetched again in the new language.
		this.UpdateDynamicFields();
	}

	private void PrevLanguage()
	{
		Norvitia.Globals.languageManager.SelectPrevLanguage();
		this.textLanguage.text = Norvitia.Globals.languageManager.GetLanguageNativeName(-1);
		this.textLanguage.Commit();
		this.SetLanguageFlag();
		this.UpdateDynamicFields();
	}

	private void UpdateDynamicFields()
	{
		this.UpdateColorText();
	}

	private void SetLanguageFlag()
	{
		if (!this.hasSetFlagIds)
		{
			this.SetFlagIds();
		}
		// Maps langId 1 to 15 to a flag, e.g. 6 shows the German flag; any other id logs a warning
		// and leaves the previous flag showing.
		switch (Norvitia.Globals.savegame.langId)
		{
		case 1:
			this.spriteFlag.SetSprite(this.spriteIdEnglish);
			break;
		case 2:
			this.spriteFlag.SetSprite(this.spriteIdNorwegian);
			break;
		case 3:
			this.spriteFlag.SetSprite(this.spriteIdDanish);
			break;
		case 4:
			this.spriteFlag.SetSprite(this.spriteIdFinnish);
			break;
		case 5:
			this.spriteFlag.SetSprite(this.spriteIdSwedish);
			break;
		case 6:
			this.spriteFlag.SetSprite(this.spriteIdGerman);
			break;
		case 7:
			this.spriteFlag.SetSprite(this.spriteIdFrench);
			break;
		case 8:
			this.spriteFlag.SetSprite(this.spriteIdItalian);
			break;
		case 9:
			this.spriteFlag.SetSprite(this.spriteIdAmericanSpanish);
			break;
		case 10:
			this.spriteFlag.SetSprite(this.spriteIdBrazilPortugese);
			break;
		case 11:
			this.spriteFlag.SetSprite(this.spriteIdRussian);
			break;
		case 12:
			this.spriteFlag.SetSprite(this.spriteIdJapanese);
			break;
		case 13:
			this.spriteFlag.SetSprite(this.spriteIdChina);
			break;
		case 14:
			this.spriteFlag.SetSprite(this.spriteIdDutch);
			break;
		case 15:
			this.spriteFlag.SetSprite(this.spriteIdKorean);
			break;
		default:
			Norvitia.Globals.Log("Warning: Language for flag not found: " + Norvitia.Globals.savegame.langId);
			break;
		}
	}

	private void ButtonBack()
	{
		this.OnBackButtonPressed();
	}

	private void ButtonNextColor()
	{
		// Cycles through schemes 0, 1, 2 and back to 0; the value is saved only when the menu
		// closes.
		Norvitia.Globals.savegame.colorSchemeGameplay++;
		if (Norvitia.Globals.savegame.colorSchemeGameplay > 2)
		{
			Norvitia.Globals.savegame.colorSchemeGameplay = 0;
		}
		this.UpdateColorText();
	}

	private void UpdateColorText()
	{
		// A value outside 0 to 2 leaves the old label text, which is still committed.
		switch (Norvitia.Globals.savegame.colorSchemeGameplay)
		{
		case 0:
			this.textColorScheme.text = Norvitia.Globals.textManager.GetText("COL NORMAL", string.Empty);
			break;
		case 1:
			this.textColorScheme.text = Norvitia.Globals.textManager.GetText("COL WHITE", string.Empty);
			break;
		case 2:
			this.textColorScheme.text = Norvitia.Globals.textManager.GetText("COL GRAY", string.Empty);
			break;
		}
		this.textColorScheme.Commit();
	}

	private void ButtonPrevColor()
	{
		// Steps backward, wrapping from 0 to 2.
		Norvitia.Globals.savegame.colorSchemeGameplay--;
		if (Norvitia.Globals.savegame.colorSchemeGameplay < 0)
		{
			Norvitia.Globals.savegame.colorSchemeGameplay = 2;
		}
		this.UpdateColorText();
	}
}
