/// <summary>
/// What the gacha screens share across scenes: RESULT_MODE is true when the main menu is entered to
/// show a draw's result, false for a plain entry (the tutorial's draw sets it false).
/// </summary>
public static class MMGachaCommon
{
	public static bool RESULT_MODE = false;
}
