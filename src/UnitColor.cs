/// <summary>
/// Book colour of a unit enemy; NONE (0) means it shows no book.
/// </summary>
public enum UnitColor
{
	NONE = 0,
}
