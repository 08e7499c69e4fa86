// Stand-in for Prime31's Twitter plugin (TwitterAndroid, TwitterManager). Nobody is ever logged
// in: isLoggedIn() is always false and every call changes nothing (a login screen asked for
// is counted) and raises no event, so the TwitterManager events the game subscribes to never fire.
using System;

namespace Prime31
{
	public static class TwitterAndroid
	{
		public static void init(string consumerKey, string consumerSecret, string urlSchemeSuffix)
		{
		}

		/// <summary>
		/// Always false: no one is ever logged in.
		/// </summary>
		public static bool isLoggedIn()
		{
			return false;
		}

		/// <summary>Login screens asked for.</summary>
		public static int LoginRequests;

		/// <summary>
		/// Counts the request; opens no login screen and raises no event.
		/// </summary>
		public static void showLoginDialog(bool useExternalBrowserForAuthentication)
		{
			LoginRequests++;
		}

		public static void logout()
		{
		}

		/// <summary>
		/// Posts nothing and raises no event.
		/// </summary>
		public static void postStatusUpdate(string status)
		{
		}
	}

	/// <summary>The plugin's events; nothing raises them.</summary>
	public static class TwitterManager
	{
		public static event Action twitterInitializedEvent;
		/// <summary>
		/// The argument is the user name.
		/// </summary>
		public static event Action<string> loginSucceededEvent;
		/// <summary>
		/// The argument is the error text.
		/// </summary>
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;
	}
}
