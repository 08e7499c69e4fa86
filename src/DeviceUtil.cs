using UnityEngine;

/// <summary>
/// Device checks. Paid items are bought through the Google Play store (Prime31 GoogleIAB), which
/// this build of the game always carries, whatever machine it runs on; so every device can buy, and
/// the shops' blocked-device message is never needed.
/// </summary>
public static class DeviceUtil
{
	/// <summary>購入が可能なデバイスかどうか</summary>
	public static bool CanPurchaseDevice()
	{
		return true;
	}
}
