/// <summary>
/// Helper selection constants.
/// </summary>
public static class MMHelper
{
	/// <summary>Helper index meaning no fixed helper is selected.</summary>
	public const byte FIX_HELPER_NONSELECT_INDEX = 255;
}
