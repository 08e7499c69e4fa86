/*
 * Wraps the Prime31 Google Play Games calls for sign-in, achievements and leaderboards. Each
 * action runs only while the user is signed in and otherwise does nothing. Awake keeps the object
 * across scene loads and places both the welcome-back and achievement toasts at the top of the
 * screen.
 */
using UnityEngine;

public class PlayGameServicesManager : Singleton<PlayGameServicesManager> 
{
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(this.transform.gameObject);
		Prime31.PlayGameServices.setWelcomeBackToastSettings(Prime31.GPGToastPlacement.Top,0);
		Prime31.PlayGameServices.setAchievementToastSettings(Prime31.GPGToastPlacement.Top,0);
	}

	//==========================================================
	// サインイン
	//==========================================================
	public void SignIn()
	{
		// Starts authentication only when the user is not yet signed in.
		if(IsSignIn() == false)
		{
			Prime31.PlayGameServices.authenticate();
		}
	}
	//==========================================================
	// サインアウト
	//==========================================================
	public void SignOut()
	{
		// Signs out only when a session is active.
		if(IsSignIn() == true)
		{
			Prime31.PlayGameServices.signOut();
		}
	}
	//==========================================================
	// サインイン済みかを判定
	//==========================================================
	public bool IsSignIn()
	{
		return Prime31.PlayGameServices.isSignedIn();
	}
	//==========================================================
	// アチーブメント一覧を見る
	//==========================================================
	public void ShowAchievementList()
	{
		if(IsSignIn() == true)
		{
			Prime31.PlayGameServices.showAchievements();
		}
	}
	//==========================================================
	// アチーブメントを解除する
	//==========================================================
	public void SetUnlockAchievement(string AchievementId)
	{
		if(IsSignIn() == true)
		{
			// Null or empty achievement IDs are ignored.
			if(string.IsNullOrEmpty(AchievementId) == false)
			{
				Prime31.PlayGameServices.unlockAchievement(AchievementId, true);
			}
		}
	}
	//==========================================================
	// リーダーボード一覧を見る
	//==========================================================
	public void ShowLeaderboardList()
	{
		if(IsSignIn() == true)
		{
			Prime31.PlayGameServices.showLeaderboards();
		}
	}
	//==========================================================
	// リーダーボードにスコア登録する
	//==========================================================
	public void SetLeaderboardScore(string LeaderboardId, long score)
	{
		if(IsSignIn() == true)
		{
			// A null leaderboard ID is ignored. The score is submitted with an empty string as its
			// third argument.
			if(LeaderboardId != null)
			{
				Prime31.PlayGameServices.submitScore(LeaderboardId, score, string.Empty);
			}
		}
	}
}
