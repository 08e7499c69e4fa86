// Stand-in for Prime31's Facebook plugin (FacebookAndroid, FacebookManager). No session ever
// opens: isSessionValid() is always false and every call changes nothing (a login screen asked for
// is counted) and raises no event, so the FacebookManager events the game subscribes to never fire.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class FacebookAndroid
	{
		public static void init(bool printKeyHash)
		{
		}

		/// <summary>
		/// Always false: no session is ever open.
		/// </summary>
		public static bool isSessionValid()
		{
			return false;
		}

		/// <summary>
		/// A new empty list on each call, since no permission is ever granted.
		/// </summary>
		public static List<object> getSessionPermissions()
		{
			return new List<object>();
		}

		/// <summary>Login screens asked for.</summary>
		public static int LoginRequests;

		/// <summary>
		/// Counts the request; opens no login screen and raises no event.
		/// </summary>
		public static void loginWithPublishPermissions(string[] permissions)
		{
			LoginRequests++;
		}

		public static void logout()
		{
		}

		/// <summary>
		/// Shows nothing and raises no event.
		/// </summary>
		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
		}

		/// <summary>
		/// The event is dropped; nothing is sent.
		/// </summary>
		public static void logEvent(string eventName, Dictionary<string, object> parameters)
		{
		}
	}

	/// <summary>The plugin's events; nothing raises them.</summary>
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<object> graphRequestCompletedEvent;
		public static event Action<Dictionary<string, object>> gameDialogSucceededEvent;
		public static event Action<P31Error> gameDialogFailedEvent;
		/// <summary>
		/// The argument is the id of the new post.
		/// </summary>
		public static event Action<string> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;
	}
}
