// Stand-in for Prime31's Google Play billing plugin (GoogleIAB, GoogleIABManager). There is no
// store and nobody pays: billing answers unpaid. init reports billing as supported; queryInventory
// lists no store products and only the purchases the stand-in holds; purchaseProduct fails at once
// (purchaseFailedEvent, response 1: the user cancelled). A purchase passes only when a test calls
// GoogleIABManager.RaisePurchaseSucceeded (after purchaseProduct has refused, before the game reads
// the answer): the stand-in then holds it as bought and unconsumed, so a later queryInventory lists
// it and consumeProduct of its product succeeds once. Every answer is raised at once, inside the
// call.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIAB
	{
		/// <summary>Response code sent with a purchase the stand-in refuses: the user cancelled.</summary>
		public const int RESPONSE_USER_CANCELED = 1;

		// Bought and not yet consumed: only what a test raised as succeeded.
		internal static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

		/// <summary>Binds nothing and raises billingSupportedEvent.</summary>
		public static void init(string publicKey)
		{
			GoogleIABManager.RaiseBillingSupported();
		}

		/// <summary>
		/// Raises queryInventorySucceededEvent with the held purchases and no product details (the
		/// store lists no products).
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(s_Owned), new List<GoogleSkuInfo>());
		}

		/// <summary>Nobody pays: raises purchaseFailedEvent at once.</summary>
		public static void purchaseProduct(string sku, string developerPayload)
		{
			GoogleIABManager.RaisePurchaseFailed("The purchase was not paid: " + sku, RESPONSE_USER_CANCELED);
		}

		/// <summary>
		/// Consumes a held purchase of the product (consumePurchaseSucceededEvent); with none held
		/// raises consumePurchaseFailedEvent.
		/// </summary>
		public static void consumeProduct(string sku)
		{
			for (int i = 0; i < s_Owned.Count; i++)
			{
				if (s_Owned[i].productId == sku)
				{
					GooglePurchase purchase = s_Owned[i];
					s_Owned.RemoveAt(i);
					GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
					return;
				}
			}
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
		}
	}

	/// <summary>
	/// The billing events, each with a Raise* method so a test can play the store's part. Raising an
	/// event with no subscribers does nothing.
	/// </summary>
	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		/// <summary>The argument is the error text.</summary>
		public static event Action<string> billingNotSupportedEvent;
		/// <summary>The purchases held unconsumed and the details of the products asked for.</summary>
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		/// <summary>The purchase's original JSON and its signature.</summary>
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		/// <summary>The error text and the store's response code.</summary>
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		public static void RaiseBillingSupported()
		{
			Action handler = billingSupportedEvent;
			if (handler != null) handler();
		}

		public static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Action<List<GooglePurchase>, List<GoogleSkuInfo>> handler = queryInventorySucceededEvent;
			if (handler != null) handler(purchases, skus);
		}

		/// <summary>
		/// Makes a purchase pass: the stand-in holds it as bought and unconsumed, then raises
		/// purchaseCompleteAwaitingVerificationEvent and purchaseSucceededEvent with it.
		/// </summary>
		public static void RaisePurchaseSucceeded(GooglePurchase purchase)
		{
			if (purchase == null) return;
			if (!GoogleIAB.s_Owned.Contains(purchase)) GoogleIAB.s_Owned.Add(purchase);
			Action<string, string> awaiting = purchaseCompleteAwaitingVerificationEvent;
			if (awaiting != null) awaiting(purchase.originalJson, purchase.signature);
			Action<GooglePurchase> handler = purchaseSucceededEvent;
			if (handler != null) handler(purchase);
		}

		public static void RaisePurchaseFailed(string error, int response)
		{
			Action<string, int> handler = purchaseFailedEvent;
			if (handler != null) handler(error, response);
		}

		public static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			Action<GooglePurchase> handler = consumePurchaseSucceededEvent;
			if (handler != null) handler(purchase);
		}

		public static void RaiseConsumePurchaseFailed(string error)
		{
			Action<string> handler = consumePurchaseFailedEvent;
			if (handler != null) handler(error);
		}
	}
}
