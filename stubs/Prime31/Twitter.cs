// Stand-in for Prime31's Twitter plugin (TwitterAndroid, TwitterManager). Nobody is ever logged
// in: isLoggedIn() is always false and every call changes nothing (a login screen asked for
// is counted) and raises no event. The
// TwitterManager events fire only when a test calls one of its Raise* methods.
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

	/// <summary>
	/// Each event has a Raise* method so a test can play the plugin's part. Raising an event with
	/// no subscribers does nothing.
	/// </summary>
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

		public static void RaiseTwitterInitialized()
		{
			Action handler = twitterInitializedEvent;
			if (handler != null) handler();
		}

		public static void RaiseLoginSucceeded(string username)
		{
			Action<string> handler = loginSucceededEvent;
			if (handler != null) handler(username);
		}

		public static void RaiseLoginFailed(string error)
		{
			Action<string> handler = loginFailedEvent;
			if (handler != null) handler(error);
		}

		public static void RaiseRequestDidFinish(object result)
		{
			Action<object> handler = requestDidFinishEvent;
			if (handler != null) handler(result);
		}

		public static void RaiseRequestDidFail(string error)
		{
			Action<string> handler = requestDidFailEvent;
			if (handler != null) handler(error);
		}
	}
}
