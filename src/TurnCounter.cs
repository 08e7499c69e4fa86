using UnityEngine;

/// <summary>
/// The template of the enemy turn counter: BattleManager copies its UITurnCounter for each enemy
/// gauge, and counts here the turns the party has fought on the current screen.
/// </summary>
public class TurnCounter : MonoBehaviour
{
	private int m_BattleTurn = 0;

	public void CountUp()
	{
		m_BattleTurn++;
	}

	public void ResetCount()
	{
		m_BattleTurn = 0;
	}
}
