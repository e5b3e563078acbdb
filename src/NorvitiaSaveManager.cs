/*
 * Keeps key/value save items in two lists, one local and one cloud. The local list is written to
 * PlayerPrefs as JSON passed through kEncryption with a one-character key, and either copy can be
 * read back. Save and Load are the catch-all entry points that also drive the savegame, daily
 * manager, online options and goal state in a fixed order. Items are merged by ID, so loading
 * again updates values instead of adding duplicates.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using Norvitia;

public class NorvitiaSaveManager 
{
	public int CurrentPlayer;
	public const char ENCRYPT_KEY = 'w';
	public List<SavegameItem> ListSaveItems = new List<SavegameItem>();
	public List<SavegameItem> ListCloudSaveItems = new List<SavegameItem>();
	public NorvitiaSave save;
	
	public const string SAVE_KEY = "save";
	public const string PLAYER_FILE = "player";	
	public const string SAVEGAME_FILE = "game.dat";
	public const string MAIN_FILE = "main.dat";
	public const string NAME_FILE = "name";
	
	public NorvitiaSaveManager()
	{
		save = new NorvitiaSave();
	}

	#region catch-alls
	
	/// <summary>
	/// This is the catch-all save function. Please use key and values
	/// instead of setting the savegame.dat file directly. Also this
	/// function saves several things like the daily manager, the save items, etc
	/// </summary>
	public void Save(bool saveCloud = true)
	{
		Norvitia.Globals.savegame._Save();
		Norvitia.Globals.dailyManager.Save("s");
		SaveItems(saveCloud);
		SaveMain();	
	}
	
	/// <summary>
	/// This is the catch-all load function. Please use key and values
	/// instead of setting the savegame.dat file directly. Also this
	/// function load several things like the daily manager, the goals, etc
	/// </summary>
	/// <param name="checkIcloud">If set to <c>true</c> check icloud.</param>
	public void Load(bool checkIcloud)
	{
		LoadMain();
		LoadItems(checkIcloud);
		Norvitia.Globals.savegame._Load(checkIcloud);
		OnlineOptions._Load();
		Norvitia.Globals.dailyManager.Load("s",checkIcloud);
		
		// Goals load last and only once the goal component has registered itself, so Load can run
		// before that component exists.
		if(Norvitia.Globals.goalBehavior != null)
		{
			Norvitia.Globals.goalBehavior.Load(Savegame.GoalSaveStringPrefix,checkIcloud);
		}
	}
	#endregion
	#region save and load NorvitiaSave
		public void LoadMain()
		{
		}
		
		public void SaveMain()
		{
		}
	#endregion
		
	#region player name
		public string LoadPlayerName(int num)
		{
			return "Player";
		}
		
		public void SavePlayerName(int num, string name)
		{
		}
	#endregion
		
		public string GetSaveGameFileName(int num)
		{
			// Portal builds get one file per player number (2 gives "player2.dat"); all other
			// builds share a single file name.
			if(NorvitiaPlatform.IsPortalBuild() == true)
				return PLAYER_FILE + num + ".dat";
			
			return SAVEGAME_FILE;
		}
		
		public string GetPlayerNameFileName(int num)
		{
			return NAME_FILE + num + ".dat";
		}
		#region Save items
						
		public void LoadItems(bool checkCloud)
		{			
			// The cloud copy lives under the "c."-prefixed key. A missing key yields an empty
			// string, which ParseJson ignores, and parsed items go into the list that matches
			// checkCloud.
			string theData = kEncryption.Decrypt(PlayerPrefs.GetString(checkCloud ? "c."+SAVE_KEY : SAVE_KEY,string.Empty),ENCRYPT_KEY);
			ParseJson(theData,checkCloud);
		}
		
		public void SaveItems(bool saveCloud)
		{
			string saveString = kEncryption.Encrypt(Json.encode(ListSaveItems),ENCRYPT_KEY);
			
			PlayerPrefs.SetString(SAVE_KEY,saveString);
			return;
		}
		
		public string GetSaveAsString()
		{
			return kEncryption.Encrypt(Json.encode(ListSaveItems),ENCRYPT_KEY);
		}
	
		/// <summary>
		/// Expects a JSON array of objects with "ID" and "Value" fields, and ignores anything that
		/// does not decode to an array. A row without "ID" gets an empty ID, and one without
		/// "Value" gets a null value.
		/// </summary>
		public void ParseJson(string theString, bool checkCloud)
		{
			if(string.IsNullOrEmpty(theString))
				return;
			
			var dict = Json.decode(theString);
			var ary = dict as List<object>;       
			
			if (ary != null)
			{
				foreach (var row in ary)
				{
					var dictRow = row as Dictionary<string,object>;
					
					string id = string.Empty;
					object valueToSet = null;
					
					foreach (var pair in dictRow)
					{				
						if (pair.Key == "ID")
						{
							id = pair.Value as string;
						}
						
						if (pair.Key == "Value")
						{
							valueToSet = pair.Value;
						}
					}
					
					AddSavegameItem(new SavegameItem(id,valueToSet),checkCloud);
				}
			}
		}
		
		public void AddSavegameItem(SavegameItem newItem, bool checkCloud = false)
		{
			if(newItem == null)
				return;
			
			// An existing ID in the chosen list has its value replaced in place, so each ID
			// appears at most once through this method; null items are ignored.
			SavegameItem theItem = GetSavegameItem(newItem.ID, checkCloud);
			
			if(theItem != null)
			{
				theItem.Value = newItem.Value;
				return;
			}
			
			if(checkCloud) 
				ListCloudSaveItems.Add(newItem);
			else
				ListSaveItems.Add(newItem);
		}
		
		public SavegameItem GetSavegameItem(string key, bool checkCloud = false)
		{
			List<SavegameItem> theList = checkCloud ? ListCloudSaveItems : ListSaveItems;
			
			for(int i=0;i<theList.Count;i++)
			{
				SavegameItem theItem = theList[i];
				
				if(theItem.ID == key)
				{
					return theItem;
				}
			}
		
			return null;
		}
	
		public void DeleteSavegameItem(string key, bool checkCloud = false)
		{
			List<SavegameItem> theList = checkCloud ? ListCloudSaveItems : ListSaveItems;
			
			// Removes only the first item with the key, and the break also stops the loop right
			// after the list changes.
			for(int i=0;i<theList.Count;i++)
			{
				SavegameItem theItem = theList[i];
				
				if(theItem.ID == key)
				{
					theList.Remove(theItem);
					break;
				}
			}
		}
	
		public void ClearSavegameItems()
		{
			ListCloudSaveItems.Clear();
			ListSaveItems.Clear();
		}
		#endregion 
}
