/*
 * Fills a challenge completion dialog with per-row totals, per-row clear counts, and the overall
 * clear count taken from a ChallengeMenu.
 */
using UnityEngine;

public sealed class DialogChallengeComp : Challenge.ChalllengeDialog
{
	public UILabel[] m_MaxChallengeNum;

	public UILabel[] m_CurrentChallengeNum;

	public UILabel m_TotalChallengeNum;

	public DialogChallengeComp()
	{
	}

	public override void Init(ChallengeMenu challenge)
	{
		// The loop is fixed at three rows, so both label arrays and both menu arrays need at least
		// three entries.
		for (int i = 0; i < 3; i++)
		{
			this.m_MaxChallengeNum[i].text = challenge.m_TotalNumber[i].ToString();
			this.m_CurrentChallengeNum[i].text = challenge.m_ClearNumber[i].ToString();
		}
		this.m_TotalChallengeNum.text = challenge.m_ClearTotalNumber.ToString();
	}
}
