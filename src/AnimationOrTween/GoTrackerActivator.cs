/*
 * Animation playback enums: the play direction, and whether a target is enabled before playing or
 * disabled afterwards.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// Current animation direction.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	public enum DisableCondition
	{
		/// <summary>
		/// The signs match Direction: -1 means after reverse play, 1 after forward play.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
