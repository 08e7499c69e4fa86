/// <summary>
/// Push notifications. This machine registers with no push service, so there is no device token and
/// no notification id, and the authorization request sends neither.
/// </summary>
public class PushNotificationManager
{
	public static string m_devToken = null;		// 端末トークン(無し)

	/// <summary>
	/// The id of the notification the app was opened from; null, since none arrives here.
	/// </summary>
	public static string GetNotificationId()
	{
		return null;
	}
}
