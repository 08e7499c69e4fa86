/// <summary>
/// The party list screen's state shared with the other screens: QUEST_CONFIRM_MODE_6 is true while
/// the list is used from the six-member quest confirm (the list then keeps the quest's party), and
/// mb_SelectEmptyMember while an empty member slot is being filled.
/// </summary>
public class MMUnitPartyList : MMUnitPartyBase
{
	public static bool QUEST_CONFIRM_MODE_6 = false;
	public static bool mb_SelectEmptyMember = false;
}
