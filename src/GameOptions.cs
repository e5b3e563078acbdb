/// <summary>
/// Static marking options; switching auto markup off while it is on first clears every markup on
/// the board.
/// </summary>
public class GameOptions
{
	public static bool allowManualMarkup = true;

	private static bool _enableAutoMarkup = false;
	public static bool enableAutoMarkup
	{
		get { return _enableAutoMarkup;}
		set
		{
			if (!value && _enableAutoMarkup)
			{
				Norvitia.Globals.gameBehavior.ClearAllMarkups();
			}
			_enableAutoMarkup = value;
		}
	}

	public static bool markupModeOn = false;
}
