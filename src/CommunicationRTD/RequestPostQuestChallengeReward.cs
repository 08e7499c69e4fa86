using System.Collections.Generic;

namespace CommunicationRTD
{
	/// <summary>
	/// Claims a quest challenge reward. It carries the hashes of the masters kept here (MASTERDB
	/// number to hash) so the server can ask for newer masters first (RESTART).
	/// </summary>
	public class RequestPostQuestChallengeReward : RequestCommon
	{
		public string						reward_id;	// 報酬ID
		public Dictionary<string, string>	hashes;		// マスター番号 -> ハッシュ

		public RequestPostQuestChallengeReward(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// The reward records after the claim; the reward itself goes to the present box.
	/// </summary>
	public class ResponsePostQuestChallengeReward : ResponseCommon
	{
		public struct Result
		{
			public QuestChallengeRewardState[]	quest_challenge_reward_state;
		}

		public Result result;
	}
}
