namespace CommunicationRTD
{
	/// <summary>
	/// Starts a quest: the quest, the helper's user (0: none) and the helper's unit.
	/// </summary>
	public class RequestOrderQuest : RequestCommon
	{
		public int	quest_id;
		public int	helper_user_id;
		public int	helper_unit_id;

		public RequestOrderQuest(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// The ordered quest: the enemies the server placed and the player's status after paying.
	/// </summary>
	public class ResponseOrderQuest : ResponseCommon
	{
		public struct Result
		{
			public EnemyInfo[]		enemy_info;
			public ComPlayerData	player;
		}

		public Result result;
	}

	public class RequestCheckMultiplayMaintenance : RequestCommon
	{
		public RequestCheckMultiplayMaintenance(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
