/*
 * Loads the active language's text file into a dictionary keyed by upper-case ids and serves
 * entries by id. Refresh rebuilds it and, when the file loads, has every registered text behaviour
 * set its text again.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Norvitia;

public class TextManager {

	public const string NEWLINE = "\r\n";
	private Dictionary<string, TextCoreItem> textList;
	
	public TextManager () {		
	}
	
	public static List<TextBehavior> ListLocalizeText = new List<TextBehavior>();
	
	public void Refresh() {
		// Replaced before loading, so a missing file leaves it empty and GetText then returns
		// empty for every id.
		textList = new Dictionary<string, TextCoreItem>();
		
		if (ReadFile()) {
			UpdateAllLocalizedText();
		}		
	}
	
	public static void UpdateAllLocalizedText() {
		foreach (TextBehavior item in ListLocalizeText) {
			item.SetLocalizedText();
		}
	}
	
	private bool ReadFile() {
		string[] lines = null;
		string line = string.Empty;

		TextAsset textAsset = (TextAsset) Resources.Load("text/"+Globals.languageManager.GetCurrentLanguageString());
		if (textAsset == null) {
			Globals.Log("WARNING - Could not find language resource: text/"+Globals.languageManager.GetCurrentLanguageString());
			return false;
		}
			
		lines = textAsset.text.Split(new string[] {NEWLINE}, StringSplitOptions.None);
			
		// Blocks are an id line whose first and last characters are dropped, then text lines up to
		// one starting with [ or ###. Example: [play] gives id PLAY; a repeated id makes Add
		// throw.
		int i = 0;
		while (i < lines.GetUpperBound(0)) {
			TextCoreItem newItem = new TextCoreItem();
			line = lines[i];
			newItem.ID = line.Substring(1, line.Length - 2).ToUpper();
			i++;
			
			line = lines[i];
			while (!line.StartsWith("[") && !line.StartsWith("###")) {
				if (newItem.text != string.Empty) {
					newItem.text += NEWLINE;
				}
				newItem.text += line;
				
				i++;
				if (i > lines.GetUpperBound(0)) {
					line = String.Empty;
					break;
				}
				line = lines[i];
			}
				
			while (newItem.text.EndsWith("\r") || newItem.text.EndsWith("\n")) {
				newItem.text = newItem.text.Remove(newItem.text.Length-1);
			}
				
			textList.Add(newItem.ID, newItem);
		}
		

		return true;
	}
	
	public string GetText(string ID, string requireLastCharacter = "") {
		TextCoreItem item = null;
		try {
			item = textList[ID.ToUpper()];
		} catch {
			Globals.Log("Could not find entry in Text Dictionary: " + ID);
			return string.Empty;
		}
		
		if (item != null) {
			// Example: a {red} word gives a ^cred word, and Done with requireLastCharacter . gives
			// Done.
			string foundText = item.text.Replace("{", "^c").Replace("}", string.Empty);
			if (requireLastCharacter != string.Empty && !foundText.EndsWith(requireLastCharacter)) {
				foundText += requireLastCharacter;
			}
			return foundText;
		} else {
			return string.Empty;
		}
	}
}
