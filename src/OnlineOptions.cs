/*
 * Holds remotely tuned settings as static fields with built-in defaults. ProcessText parses text
 * of semicolon-separated key=value pairs, assigns the known keys, and then saves every field
 * through NorvitiaSave. _Load reads the fields back and passes their current values as defaults.
 * For example, "showad1=0;code=abc" sets showad1 to 0 and code to "abc" and leaves everything else
 * unchanged.
 */
using Norvitia;

public class OnlineOptions
{
	public static int showad1 = 1;
	public static int showad2 = 1;
	public static int showad3 = 1;
    public static int showad4 = 1;
    public static int showad4_Min = 10;
	public static int showrating = 0;
	public static int forceUpdateVersion = 0;
	public static int interstitialsetup = 0;
    public static string interstitialsetup2 = "admob,chartboost,applovin";

	public static string urlOnlineHelp = "http://www.puzzlehouse.example/sudokuepic/help.php";

    /// <summary>
    /// MenuUpgrade matches typed codes against code and shows codeMessage when one matches.
    /// </summary>
    public static string code = string.Empty;
    public static string codeMessage = string.Empty;

	public static void ProcessText(string text)
	{
		// Saves even when the text is null or empty, in which case the current values are written
		// unchanged.
		ParseText(text);
		Save ();
	}

	private static void ParseText(string text)
	{
		if(string.IsNullOrEmpty(text))
		{
			return;
		}
		
		// Line breaks are removed before splitting, so a pair may span lines. Entries without "="
		// are skipped, and anything after a second "=" is dropped; for example, "a=b=c" gives key
		// a and value b.
		string[] lines = text.Replace("\n",string.Empty).Replace("\r",string.Empty).Split(';');
		foreach(string line in lines)
		{
			string[] item = line.Split('=');
			if(item.GetUpperBound(0)>=1)
			{
				RetrieveValue(item[0].Trim(), item[1].Trim());
			}
		}
	}

	/// <summary>
	/// Text that does not parse becomes 0 instead of keeping the old value; for example,
	/// "showad1=yes" sets showad1 to 0.
	/// </summary>
	static int TryParseInt(string s)
	{
		int num = 0;
		if(int.TryParse(s,out num))
		{
			return num;
		}
		return 0;
	}

	private static void RetrieveValue(string key, string value)
	{
		// Keys are matched case-sensitively, and unknown keys are only logged.
		switch(key)
		{
			case "showad1": showad1 = TryParseInt(value); break;
			case "showad2": showad2 = TryParseInt(value); break;
			case "showad3": showad3 = TryParseInt(value); break;
			case "showad4": showad4 = TryParseInt(value); break;
			case "showrating": showrating = TryParseInt(value); break;
			case "forceUpdateVersion": forceUpdateVersion = TryParseInt(value); break;
            case "showad4_Min": showad4_Min = TryParseInt(value); break;
            case "interstitialsetup": interstitialsetup = TryParseInt(value); break;
			case "interstitialsetup2": interstitialsetup2 = value; break;
			case "urlOnlineHelp": urlOnlineHelp = value; break;
            case "code": code = value; break;
            case "codeMessage": codeMessage = value; break;
			default: Globals.Log("Invalid Update: " + key + ": " + value); break;
		}
	}

	static void Save()
	{
        // Writes every field, not just the ones parsed, so the stored copy mirrors the current
        // static state.
        NorvitiaSave.SetInt("s.oo.showad1", showad1); 
        NorvitiaSave.SetInt("s.oo.showad2", showad2);
        NorvitiaSave.SetInt("s.oo.showad3", showad3);
        NorvitiaSave.SetInt("s.oo.showad4", showad4);
        NorvitiaSave.SetInt("s.oo.showad4_Min", showad4_Min);
        NorvitiaSave.SetInt("s.oo.showrating", showrating);
        NorvitiaSave.SetInt("s.oo.forceUpdateVersion", forceUpdateVersion);
        NorvitiaSave.SetInt("s.oo.interstitialsetup", interstitialsetup);
        NorvitiaSave.SetString("s.oo.interstitialsetup2", interstitialsetup2);
        NorvitiaSave.SetString("s.oo.urlOnlineHelp", urlOnlineHelp);
        NorvitiaSave.SetString("s.oo.code", code);
        NorvitiaSave.SetString("s.oo.codeMessage", codeMessage); 
	}

	public static void _Load()
	{	
        showad1 = NorvitiaSave.GetInt("s.oo.showad1", showad1);
        showad2 = NorvitiaSave.GetInt("s.oo.showad2", showad2);
        showad3 = NorvitiaSave.GetInt("s.oo.showad3", showad3);
        showad4 = NorvitiaSave.GetInt("s.oo.showad4", showad4);
        showad4_Min = NorvitiaSave.GetInt("s.oo.showad4_Min", showad4_Min);
        showrating = NorvitiaSave.GetInt("s.oo.showrating", showrating);
        forceUpdateVersion = NorvitiaSave.GetInt("s.oo.forceUpdateVersion", forceUpdateVersion);
        interstitialsetup = NorvitiaSave.GetInt("s.oo.interstitialsetup", interstitialsetup);
        interstitialsetup2 = NorvitiaSave.GetString("s.oo.interstitialsetup2", interstitialsetup2);
        urlOnlineHelp = NorvitiaSave.GetString("s.oo.urlOnlineHelp", urlOnlineHelp);
        code = NorvitiaSave.GetString("s.oo.code", code);
        codeMessage = NorvitiaSave.GetString("s.oo.codeMessage", codeMessage);
	}
}
