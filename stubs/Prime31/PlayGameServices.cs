// Stand-in for Prime31's Google Play Games plugin (PlayGameServices). Never signed in:
// isSignedIn() is always false, authenticate() signs nobody in, and every other call (toasts,
// achievements, leaderboards, scores) is ignored and changes nothing.
using System;

namespace Prime31
{
	public static class PlayGameServices
	{
		public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
		{
		}

		public static void setAchievementToastSettings(GPGToastPlacement placement, int offset)
		{
		}

		/// <summary>
		/// Does nothing, so isSignedIn() stays false.
		/// </summary>
		public static void authenticate()
		{
		}

		public static void signOut()
		{
		}

		/// <summary>
		/// Always false.
		/// </summary>
		public static bool isSignedIn()
		{
			return false;
		}

		public static void showAchievements()
		{
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
		}

		public static void showLeaderboards()
		{
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
		}
	}
}
