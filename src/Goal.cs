/*
 * Tracks one goal's progress toward a target value and reports its completion once. It saves or
 * loads its obtained flag, progress and reported count under keys built from a prefix and its
 * internal ID.
 */
using UnityEngine;

public class Goal 
{
	public int goalValue; // the value to make it complete
	public string textID = string.Empty;
	public bool obtained;
	public int starReward; // the reward once give
	public bool showProgress = false;
	public int progress;
	public GoalItem goalItem;
	public string gameservicesID = string.Empty;
	public string description = string.Empty;
	public int hiddenGoalAppearValue = -1;
	public int reported;
	
	public int _internalID = -1;

	
	/// <summary>
	/// Returns true only while the goal is not yet obtained and progress has reached goalValue:
	/// goalValue 10 with progress 10 gives true until SetObtained is called, and false after that.
	/// </summary>
	public bool CheckJustCompleted() {
		if (obtained) return false;
		
		return progress >= goalValue;
	}
	
	public void SetObtained() {
		obtained = true;
	}
	
	
	#region goal saving
	
	public void Save(string prefix) {
		// Keys are prefix, ID, a dot and the field name: prefix "g." and ID 3 give "g.3.progress".
		// Goals left at ID -1 under the same prefix write the same keys.
		var sv = prefix + _internalID + ".";

		NorvitiaSave.SetBool(sv + "obtained", obtained);
		NorvitiaSave.SetInt(sv + "progress", progress);
		NorvitiaSave.SetInt(sv + "reported", reported);
	}

	public void Load(string prefix, bool checkIcloud) {
		var sv = prefix + _internalID + ".";

		// With checkIcloud set, obtained is ORed with the cloud copy and progress takes the higher
		// of the two values; reported is always read locally.
		obtained = NorvitiaSave.GetBool(sv + "obtained", false, checkIcloud);
		progress = NorvitiaSave.GetInt(sv + "progress", 0, checkIcloud);
		reported = NorvitiaSave.GetInt(sv + "reported");
	}
	#endregion
	
}
