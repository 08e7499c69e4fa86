using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The player's record for one challenge of one quest; state 1 means it was cleared.
	/// </summary>
	[Serializable]
	public class QuestChallengeState
	{
		public int	quest_id;		// クエストID
		public int	challenge_id;	// チャレンジID
		public int	state;			// 1:クリア済み
	}
}
