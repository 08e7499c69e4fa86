using UnityEngine;

/// <summary>
/// The system cut-in of the multiplayer rest time after a quest clear. It plays its banner
/// animation and stays shown until MultiRestTimeManager hides it.
/// </summary>
public class UIMultiSystemCutIn : QuestUISimple
{
}
