using UnityEngine;

/// <summary>
/// The challenge dialog of an area category's next reward: what it is and how many more
/// challenges are to be cleared for it.
/// </summary>
public sealed class DialogChallengeNext : Challenge.ChalllengeDialog
{
	public UILabel m_RewardLabel;

	public UILabel m_RestLabel;

	public override void Init( ChallengeMenu challenge )
	{
		MasterDataRTD.QuestChallengeRewardMaster reward = ClientData.GetNextAreaRewardMaster( challenge.m_AreaCategory );
		challenge.m_ChallengeRewardMaster = reward;
		if( null == reward )
		{
			m_RewardLabel.text = string.Empty;
			m_RestLabel.text = string.Empty;
			return;
		}
		m_RewardLabel.text = DialogChallengePresent.GetRewardText( reward );
		int rest = Mathf.Max( 0, reward.clear_num - challenge.m_ClearTotalNumber );
		m_RestLabel.text = string.Format( GameText.Get( "CHALLENGE_NEXT" ), rest );
	}
}
