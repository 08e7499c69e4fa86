using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The player's record for one challenge reward (the reward_id a claim sends); state 1 means it
	/// was received.
	/// </summary>
	[Serializable]
	public class QuestChallengeRewardState
	{
		public int	reward_id;	// 報酬ID
		public int	state;		// 1:受け取り済み
	}
}
