// Stand-in for the Prime31 plugin data types: GoogleSkuInfo, GooglePurchase, P31Error,
// GPGToastPlacement and Utils. They are plain data holders filled by whoever creates them
// (a test, or the billing stand-in in GoogleIAB.cs); nothing here talks to Google Play or any
// other service, and Utils.logObject prints nothing.
using System;

namespace Prime31
{
	/// <summary>
	/// A product as listed by Google Play billing. Every property starts null and is settable, so a
	/// test can build one with an object initializer. price is the store's formatted price text,
	/// such as "¥1,200".
	/// </summary>
	public class GoogleSkuInfo
	{
		public string productId { get; set; }
		public string title { get; set; }
		public string price { get; set; }
		public string description { get; set; }
	}

	/// <summary>
	/// A Google Play purchase, as billing (GoogleIAB.cs) hands it on: which product, its order and
	/// token, the payload sent with it, and the original JSON with the store's signature of it.
	/// Every property starts null and is settable, so a test can build one with an object
	/// initializer.
	/// </summary>
	public class GooglePurchase
	{
		public string productId { get; set; }
		public string orderId { get; set; }
		public string originalJson { get; set; }
		public string signature { get; set; }
	}

	/// <summary>
	/// An error handed to the plugins' failure events. message starts null.
	/// </summary>
	public class P31Error
	{
	}

	/// <summary>
	/// Where Play Games shows its toasts. The stand-in stores no setting, so the value has no effect.
	/// </summary>
	public enum GPGToastPlacement
	{
		Top,
		Bottom,
		Center
	}

	public static class Utils
	{
		/// <summary>
		/// The plugin would log the object as JSON; here the object is ignored and nothing is written.
		/// </summary>
		public static void logObject(object obj)
		{
		}
	}
}
