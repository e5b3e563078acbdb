/*
 * Holds the fixed table of languages, picks the active one when constructed and lets the player
 * step through it. The start choice is the save game's id when it holds one, otherwise the device
 * language, which is then written back to the save. A step changes the saved and current id
 * together, reloads the text table, tells the goal system and re-runs Setup on each non-null
 * anchor in listGuiAnchor. GetCurrentLanguageString gives the text loader the name of the file it
 * loads.
 */
using Norvitia;
using UnityEngine;
using System.Collections.Generic;

public class LanguageManager {

	public enum LanguageCode
	{
		de = 6,
		fr = 7,
		es = 9,
		pt = 10
	}

	/// <summary>
	/// Ids run 1 to 15 without gaps; stepping adds or subtracts one, so they must stay consecutive
	/// for each step to land on an entry.
	/// </summary>
	LanguageData[] languages = new LanguageData[] {
		new LanguageData(1, "English", "english"),
		new LanguageData(2, "Norsk", "norwegian"),
		new LanguageData(3, "Dansk", "danish"),
		new LanguageData(4, "Suomi", "finnish"),
		new LanguageData(5, "Svenska", "swedish"),
		new LanguageData(6, "Deutsch", "german"),
		new LanguageData(7, "Français", "french"),
		new LanguageData(8, "Italiano", "italian"),
		new LanguageData(9, "Español", "spanish"),
		new LanguageData(10, "Português", "portugese-br"),
		new LanguageData(11, "Русский", "russian"),
		new LanguageData(12, "日本人", "japanese"),
		new LanguageData(13, "中文", "chinese"),
		new LanguageData(14, "Nederlands", "dutch"),
		new LanguageData(15, "한국어", "korean")
	};
	
	/// <summary>
	/// Start values lie outside any real id, so the first entry replaces both; with this table they
	/// end at 15 and 1.
	/// </summary>
	int lastID						= 0;
	int firstID 					= 0x7fffffff;
		
	int currentLanguage				= -1;
	
	public List<GuiAnchor> listGuiAnchor = new List<GuiAnchor>();

	public LanguageManager () {
		
		if (languages == null) {
			Globals.Log("WARNING - No languages set!");
			return;
		}
		
		for (int i=0; i<languages.Length; i++) {
			if (languages[i] == null) {
				Globals.Log("WARNING - Not all languages filled in: " + i);
				return;
			}
			if (languages[i].langID > lastID) {
				lastID = languages[i].langID;
			}
			if (languages[i].langID < firstID) {
				firstID = languages[i].langID;
			}
		}
		
		// A saved id of -1 means none has been chosen.
		if (Globals.savegame != null && Globals.savegame.langId != -1) {
			// we already have one, so use that
			currentLanguage = Globals.savegame.langId;
		} else {
			// no IAP file, let's check system language - this is IOS specific
			switch (Application.systemLanguage) {			// SystemLanguage codes as documented on http://docs.unity3d.com/Documentation/ScriptReference/SystemLanguage.html
			// Unlisted device languages fall to id 1, the same as English.
			case SystemLanguage.English:
			default:
				currentLanguage = 1;
				break;
			case SystemLanguage.Norwegian:
				currentLanguage = 2;
				break;
			case SystemLanguage.Danish:
				currentLanguage = 3;
				break;
			case SystemLanguage.Finnish:
				currentLanguage = 4;
				break;
			case SystemLanguage.Swedish:
				currentLanguage = 5;
				break;
			case SystemLanguage.German:
				currentLanguage = 6;
				break;
			case SystemLanguage.French:
				currentLanguage = 7;
				break;
			case SystemLanguage.Italian:
				currentLanguage = 8;
				break;
			case SystemLanguage.Spanish:
				currentLanguage = 9;
				break;
			case SystemLanguage.Portuguese:
				currentLanguage = 10;
				break;
			case SystemLanguage.Russian:
				currentLanguage = 11;
				break;
			case SystemLanguage.Japanese:
				currentLanguage = 12;
				break;
			case SystemLanguage.Chinese:
				currentLanguage = 13;
				break;
			case SystemLanguage.Dutch:
				currentLanguage = 14;
				break;
			case SystemLanguage.Korean:
				currentLanguage = 15;
				break;
			}
			
			if (Globals.savegame != null) {
				Globals.savegame.langId = currentLanguage;
			}
		}
	}
	
	// return the current language id
	public int currentLangId {
		get {return currentLanguage;}
	}
	
	// get current language display
	public string GetLanguageNativeName(int langid = -1) {
		if (langid == -1) {
			langid = currentLanguage;
		}			
		LanguageData languageData = GetLanguage(langid);
		if (languageData != null) {
			return languageData.nativeName;
		} else {
			return string.Empty;
		}
	}
	
	public void SelectNextLanguage() {
		SwitchLanguage(1);
	}
	
	public void SelectPrevLanguage() {
		SwitchLanguage(-1);
	}
	
	private void SwitchLanguage(int plus) {
		
		if (languages == null) return;
		
		// Steps from the saved id: saved 15 plus 1 gives 16, above lastID, so it wraps to firstID
		// 1, and saved 1 minus 1 wraps to 15.
		int oldLangId = Globals.savegame.langId;
		int newLangId = Globals.savegame.langId + plus;
		
		if (newLangId > lastID) {
			newLangId = firstID;
		} else if (newLangId < firstID) {
			newLangId = lastID;
		}
		
		for (int i=0; i<languages.Length; i++) {
			if (languages[i] != null && languages[i].langID == Globals.savegame.langId) {
				// currentLanguage is set before the refresh because the text loader finds its file
				// through GetCurrentLanguageString, which reads it.
				Globals.savegame.langId = currentLanguage = newLangId;
				
				// Text
				Globals.textManager.Refresh();
				
				// Update Goals
				Globals.goalBehavior.OnLanguageChanged(oldLangId, newLangId);
				
				UpdateLanguageFields();
				break;
			}
		}
	}
	
	public void UpdateLanguageFields() {
		for (int i=0; i<listGuiAnchor.Count; i++) {
			GuiAnchor anchor = listGuiAnchor[i];
			if (anchor != null) {
				// Exceptions are swallowed per anchor so one failing anchor does not stop the
				// rest.
				try {
					anchor.Setup();
				} catch {
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search; -1 means the current language, and an id not in the table gives null.
	/// </summary>
	private LanguageData GetLanguage(int langid = -1) {
		if (langid == -1) {
			langid = currentLanguage;
		}			
		for (int i=0; i<languages.Length; i++) {
			if (languages[i].langID == langid) {
				return languages[i];
			}
		}
		return null;		
	}
	
	public string GetCurrentLanguageString(int langid = -1) {
		if (langid == -1) {
			langid = currentLanguage;
		}				
		LanguageData languageData = GetLanguage(langid);
		if (languageData != null) {
			return languageData.stringName;
		} else {
			return string.Empty;
		}
	}
}
