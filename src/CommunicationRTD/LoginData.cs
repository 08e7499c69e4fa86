using System;

namespace CommunicationRTD
{
	/// <summary>
	/// What the server answers at login: the server's local time, login days and bonuses, the
	/// friend points helpers earned, the challenge records and the unit library entries; it keeps
	/// the library up to date as units are gained.
	/// </summary>
	[Serializable]
	public class LoginData
	{
		public string	sv_local_now_date;		// サーバーのローカル現在時刻
		public int		login_days;				// 累計ログイン日数
		public int		sequence_login_days;	// 連続ログイン日数
		public bool		login_bonus;			// ログインボーナスがあるか
		public bool		review_bonus;			// レビューボーナスを受け取ったか
		public int		friend_point;			// フレンドポイント(受け取り後の合計)
		public int		received_friend_point;	// 助っ人で受け取ったフレンドポイント
		public int		help_count;				// 助っ人に選ばれた回数
		public QuestChallengeState[]		quest_challenge_state;			// クリアしたチャレンジ記録
		public QuestChallengeRewardState[]	quest_challenge_reward_state;	// 受け取ったチャレンジ報酬の記録
		public UnitCollection[]	unit_collection;	// 図鑑

		/// <summary>
		/// True when the challenge of the quest has been cleared.
		/// </summary>
		public bool GetQuesutChallengeFlag( int questId, int challengeId )
		{
			if( quest_challenge_state == null ){
				return false;
			}
			for( int i = 0; i < quest_challenge_state.Length; i++ ){
				QuestChallengeState st = quest_challenge_state[i];
				if( st != null && st.quest_id == questId && st.challenge_id == challengeId ){
					return st.state == 1;
				}
			}
			return false;
		}

		/// <summary>
		/// Records a gained unit in the library: its entry is released and keeps the highest level
		/// seen; a unit not yet listed gets a new entry.
		/// </summary>
		public void AddCollectData( uint unitId, byte level )
		{
			if( unit_collection == null ){
				unit_collection = new UnitCollection[0];
			}
			for( int i = 0; i < unit_collection.Length; i++ ){
				UnitCollection col = unit_collection[i];
				if( col != null && col.unit_id == unitId ){
					if( col.status == 0 ){
						col.status = 1;
					}
					if( col.level < level ){
						col.level = level;
					}
					return;
				}
			}
			UnitCollection add = new UnitCollection();
			add.unit_id = unitId;
			add.status = 1;
			add.level = level;
			Array.Resize( ref unit_collection, unit_collection.Length + 1 );
			unit_collection[unit_collection.Length - 1] = add;
		}
	}
}
