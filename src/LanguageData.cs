 
/// <summary>
/// Plain record pairing a numeric language ID with its native and string names.
/// </summary>
public class LanguageData
{
	public string nativeName;
	public string stringName;
	public int langID;
	
	public LanguageData()  { }
	
	public LanguageData(int id, string nname, string stringNme)
	{
		langID = id;
		nativeName = nname;
		stringName = stringNme;
	}
}
