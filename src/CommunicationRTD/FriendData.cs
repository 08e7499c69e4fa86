using System;

namespace CommunicationRTD
{
	/// <summary>
	/// One entry of the friend list as the server sends it (friend, applying or applied to), plus
	/// the unit built from it on the client and a favourite mark.
	/// </summary>
	[Serializable]
	public class FriendData
	{
		public uint		user_id;			// ユーザーID
		public string	user_name;			// ユーザー名
		public int		rank;				// ランク
		public int		friend_status;		// 0:フレンド 1:申請中 2:申請され中
		public int		invite_flag;		// 招待フラグ
		public DateTime	update_date;		// 更新日時
		public DateTime	last_play_date;		// 最終プレイ日時(UTC)
		public int		unit_id;			// リーダーのユニットID
		public int		unit_level;			// リーダーのレベル
		public int		unit_bonus_life;	// リーダーの生命力ボーナス
		public int		unit_bonus_attack;	// リーダーの力ボーナス
		public int		unit_bonus_heal;	// リーダーの回復ボーナス
		public int[]	equip_acce;			// リーダーが装備しているアクセサリーID

		// クライアント側で設定する
		public MasterDataRTD.UnitData	unit;	// リーダーのユニット
		public bool		isFavorite;			// お気に入り

		/// <summary>
		/// True when the name holds a character that takes four bytes in UTF-8 (a surrogate pair),
		/// which the label must draw with encoding support.
		/// </summary>
		public bool isInvalid
		{
			get
			{
				if( user_name == null ){
					return false;
				}
				for( int i = 0; i < user_name.Length; i++ ){
					if( char.IsSurrogate( user_name[i] ) ){
						return true;
					}
				}
				return false;
			}
		}

		public void SetFavorite( bool favorite )
		{
			isFavorite = favorite;
		}
	}
}
