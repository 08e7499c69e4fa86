using System;

namespace CommunicationRTD
{
	/// <summary>
	/// One product of the quartz shop as the product list sends it: its store id, name and price,
	/// whether it is always on sale, and for a sale its end and how many buys are left.
	/// </summary>
	[Serializable]
	public class ProductData
	{
		public string	product_id;		// ストアの商品ID
		public string	name;			// 商品名
		public double	price;			// 価格
		public uint		always_buy;		// 0:期間限定セール 1:常設
		public DateTime	end_date;		// セール終了日時(UNIX_EPOCHなら終了なし)
		public int		rest_buy_count;	// 残り購入可能回数
	}
}
