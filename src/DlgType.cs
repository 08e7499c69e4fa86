/// <summary>
/// How many buttons a Dialog shows: none (a connecting or loading notice) up to four.
/// </summary>
public enum DlgType
{
	NoButton,
	Button1,
	Button2,
	Button3,
	Button4,
}
