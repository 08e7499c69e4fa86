using System;

namespace CommunicationRTD
{
	/// <summary>
	/// One present in the present box: who sent it and when, whether it expires, and what it
	/// holds (type 4 is a unit: param 0 its id, param 1 its level).
	/// </summary>
	[Serializable]
	public class PresentData
	{
		public uint		send_user_id;		// 送り主(0:運営)
		public string	send_user_name;		// 送り主の名前
		public DateTime	date;				// 贈られた日時
		public int		open_limit;			// 受け取り期限があるか(0:なし)
		public int		present_type;		// 中身の種類
		public uint		present_param_0;	// 中身のパラメータ0
		public uint		present_param_1;	// 中身のパラメータ1
	}
}
