// Stand-in for the Adjust SDK's AdjustConfig and AdjustEvent. src only names these types (in
// com.adjust.sdk.IAdjust) and reads no member, so they are empty data holders; nothing is ever
// sent to Adjust.
namespace com.adjust.sdk
{
	/// <summary>
	/// Carries no settings.
	/// </summary>
	public class AdjustConfig
	{
	}

	/// <summary>
	/// Carries no event data.
	/// </summary>
	public class AdjustEvent
	{
	}
}
