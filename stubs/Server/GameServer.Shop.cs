// Stands in for the game's server: the shop. Stamina, slots and a quest's continue are paid with
// quartz (free quartz first); quartz products are listed from Data/Products.json, a purchase is allowed (bill begin)
// and then waits for the store's receipt, which this stand-in cannot check with any store: a
// receipt naming the allowed bill's product grants its quartz and adds its price to the player's
// payment total; any other is refused as unpaid (INVALID_PURCHASE). Billing itself (the Prime31
// stand-in) answers unpaid, so a receipt comes only from a purchase a test made pass.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		const int ShopCost = 1;				// クォーツ
		const int MaxFriendLimit = 100;
		const int MaxFriendStep = 5;
		const int MaxAccessoryLimit = 200;
		const int MaxAccessoryStep = 5;

		void RegisterShopRoutes()
		{
			Add("/rtd/buy_action_point.php", BuyActionPoint);
			Add("/rtd/continue_quest.php", ContinueQuest);
			Add("/rtd/buy_max_friend.php", BuyMaxFriend);
			Add("/rtd/buy_max_accessory.php", BuyMaxAccessory);
			Add("/rtd/get_product_list.php", GetProductList);
			Add("/rtd/google_play_bill_begin.php", GooglePlayBillBegin);
			Add("/rtd/google_play_bill_point.php", GooglePlayBillPoint);
			Add("/rtd/purchase_cancel.php", PurchaseCancel);
		}

		Answer BuyActionPoint(Call call)
		{
			User u = call.User;
			PlayerJson(u, call.Now);
			if (u.ActionPoint >= u.MaxActionPoint) return Fail(Code.ACTION_POINT_FULL, "stamina is full");
			if (!u.SpendQuartz(ShopCost)) return Fail(Code.INVALID_PURCHASE, "not enough quartz");
			u.ActionPoint = u.MaxActionPoint;
			return Ok(PlayerJson(u, call.Now));
		}

		/// <summary>A fallen party's continue in a quest.</summary>
		Answer ContinueQuest(Call call)
		{
			if (!call.User.SpendQuartz(ShopCost)) return Fail(Code.INVALID_PURCHASE, "not enough quartz");
			return Ok(PlayerJson(call.User, call.Now));
		}

		Answer BuyMaxFriend(Call call)
		{
			User u = call.User;
			if (u.MaxFriend + MaxFriendStep > MaxFriendLimit) return Fail(Code.BUY_MAX_FRIEND_LIMIT, "friend slots are at the limit");
			if (!u.SpendQuartz(ShopCost)) return Fail(Code.INVALID_PURCHASE, "not enough quartz");
			u.MaxFriend += MaxFriendStep;
			return Ok(PlayerJson(u, call.Now));
		}

		Answer BuyMaxAccessory(Call call)
		{
			User u = call.User;
			if (u.MaxAccessory + MaxAccessoryStep > MaxAccessoryLimit) return Fail(Code.BUY_MAX_FRIEND_LIMIT, "accessory slots are at the limit");
			if (!u.SpendQuartz(ShopCost)) return Fail(Code.INVALID_PURCHASE, "not enough quartz");
			u.MaxAccessory += MaxAccessoryStep;
			return Ok(PlayerJson(u, call.Now));
		}

		/// <summary>The end of a sale, or null for a product always on sale.</summary>
		static DateTime? EndDate(JsonObject product)
		{
			string s = Json.Str(product, "end_date");
			DateTime t;
			if (string.IsNullOrEmpty(s) || !DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return null;
			return t;
		}

		/// <summary>How many more times the player may buy a product; -1 for no limit.</summary>
		static int RestBuyCount(JsonObject product, User u)
		{
			int limit = Json.Int(product, "rest_buy_count");
			if (limit <= 0) return -1;
			int bought;
			u.Bought.TryGetValue(Json.Str(product, "product_id"), out bought);
			return Math.Max(0, limit - bought);
		}

		Answer GetProductList(Call call)
		{
			if (PurchaseStop) return Fail(Code.PURCHASE_STOP, "purchases are stopped");
			JsonArray list = new JsonArray();
			foreach (JsonNode n in m_Data.Products)
			{
				JsonObject p = (JsonObject)n;
				DateTime? end = EndDate(p);
				if (end.HasValue && end.Value < call.Now) continue;
				int rest = RestBuyCount(p, call.User);
				if (rest == 0) continue;
				list.Add(new JsonObject
				{
					["product_id"] = Json.Str(p, "product_id"),
					["name"] = Json.Str(p, "name"),
					["price"] = Json.Double(p, "price"),
					["always_buy"] = Json.Int(p, "always_buy"),
					["end_date"] = Json.Date(end.HasValue ? end.Value : new DateTime(1970, 1, 1)),
					["rest_buy_count"] = Math.Max(rest, 0),
				});
			}
			return Ok(new JsonObject
			{
				["sv_now_utc_date"] = Json.Date(call.Now.ToUniversalTime()),
				["get_product_list"] = list,
				["error"] = null,
			});
		}

		JsonObject QuartzJson(User u)
		{
			return new JsonObject
			{
				["total_paid_point"] = u.Quartz,
				["paid_point"] = u.PaidPoint,
				["free_paid_point"] = u.FreePoint,
				["payment_total"] = u.PaymentTotal,
			};
		}

		/// <summary>Allows buying a product on sale at its price; the bill then waits for its receipt.</summary>
		Answer GooglePlayBillBegin(Call call)
		{
			JsonObject p = m_Data.Product(Json.Str(call.Req, "product_id"));
			if (p == null || Math.Abs(Json.Double(call.Req, "price") - Json.Double(p, "price")) > 0.001) return Fail(Code.PURCHASE_DIFFERENT, "no such product at that price");
			DateTime? end = EndDate(p);
			if (end.HasValue && end.Value < call.Now) return Fail(Code.PURCHASE_OUT_OF_PERIOD, "the sale is over");
			if (RestBuyCount(p, call.User) == 0) return Fail(Code.PURCHASE_OVER_LIMIT, "bought as often as allowed");
			call.User.PendingBill = new Bill { ProductId = Json.Str(p, "product_id"), Date = call.Now };
			return Ok(new JsonArray(QuartzJson(call.User)));
		}

		/// <summary>
		/// A store receipt (the purchase's JSON as signed_data): one naming the product of the bill
		/// begun grants that product's quartz and adds its price to payment_total; the bill is done
		/// either way.
		/// </summary>
		Answer GooglePlayBillPoint(Call call)
		{
			User u = call.User;
			Bill bill = u.PendingBill;
			u.PendingBill = null;
			JsonObject receipt = null;
			try
			{
				receipt = JsonNode.Parse(Json.Str(call.Req, "signed_data") ?? "null") as JsonObject;
			}
			catch (System.Text.Json.JsonException)
			{
			}
			if (bill == null || Json.Str(receipt, "productId") != bill.ProductId) return Fail(Code.INVALID_PURCHASE, "the payment could not be confirmed");
			JsonObject p = m_Data.Product(bill.ProductId);
			u.PaidPoint += Json.Int(p, "point");
			u.FreePoint += Json.Int(p, "free_point");
			u.PaymentTotal += Json.Int(p, "price");
			int bought;
			u.Bought.TryGetValue(bill.ProductId, out bought);
			u.Bought[bill.ProductId] = bought + 1;
			return Ok(QuartzJson(u));
		}

		Answer PurchaseCancel(Call call)
		{
			call.User.PendingBill = null;
			return Ok(null);
		}
	}
}
