namespace NetworkLib
{
	/// <summary>
	/// Who an event is sent to: every player in the room including this one, or the others only.
	/// </summary>
	public enum SendTarget
	{
		All,
		Others,
	}
}
