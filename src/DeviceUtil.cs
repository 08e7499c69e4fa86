using UnityEngine;

/// <summary>
/// Device checks. Paid items are bought only through the Android store, so only an Android
/// device can buy them; on any other platform the shops show their blocked-device message.
/// </summary>
public static class DeviceUtil
{
	/// <summary>購入が可能なデバイスかどうか</summary>
	public static bool CanPurchaseDevice()
	{
		return Application.platform == RuntimePlatform.Android;
	}
}
