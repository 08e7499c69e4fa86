namespace NetworkLib
{
	/// <summary>
	/// How a room was found, kept in the room property "match_type": by random matching, through a
	/// friend, or by password.
	/// </summary>
	public enum MatchingType
	{
		RANDOM		= 0,
		FRIEND		= 1,
		PASSWORD	= 2,
	}
}
