using UnityEngine;

/// <summary>
/// The challenge dialog of a reward the cleared challenges have reached and that is still to be
/// received: what it is. The reward is kept on the menu (m_ChallengeRewardMaster) for receiving.
/// </summary>
public sealed class DialogChallengePresent : Challenge.ChalllengeDialog
{
	public UILabel m_RewardLabel;

	public override void Init( ChallengeMenu challenge )
	{
		MasterDataRTD.QuestChallengeRewardMaster reward = ClientData.GetNextAreaRewardMaster( challenge.m_ClearTotalNumber, challenge.m_AreaCategory );
		challenge.m_ChallengeRewardMaster = reward;
		challenge.m_ChallengeDialog = this;
		m_RewardLabel.text = ( null != reward ) ? GetRewardText( reward ) : string.Empty;
	}

	/// <summary>The reward in words: "CHALLENGE_REWARD_&lt;kind&gt;" with its amount, or a unit's name.</summary>
	public static string GetRewardText( MasterDataRTD.QuestChallengeRewardMaster reward )
	{
		string format = GameText.Get( "CHALLENGE_REWARD_" + reward.present_type );
		if( reward.present_type == (int)ItemIcon.ItemKind.UNIT )
		{
			MasterDataRTD.UnitMaster unit = ClientData.GetUnitMasterRecord( reward.present_param_0 );
			return string.Format( format, ( null != unit ) ? unit.name : string.Empty );
		}
		return string.Format( format, reward.present_param_0 );
	}
}
