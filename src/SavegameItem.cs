/// <summary>
/// Pairs a savegame key string with an untyped stored value.
/// </summary>
public class SavegameItem {
	public string 	ID;
	public object 	Value;

	public SavegameItem(string theID, object theValue) {
		ID 			= theID;
		Value 		= theValue;
	}

}
