/// <summary>
/// What the title screen tells the tutorial (Installer): whether the player starts as a new user,
/// who signs up with a name, or as one who already has an account (a saved user id) and only
/// enters the tutorial unit. Decided on the first ask and kept, so signing up during the tutorial
/// does not turn a new user into an old one halfway.
/// It also decides where the title goes (GetStartMode): a player past the tutorial goes on to the
/// main menu, whose login signs in; a saved player not fetched yet is signed in first; a player in
/// the tutorial goes on from their progress.
/// </summary>
public static class TitleMenu
{
	public enum E_USER_TYPE
	{
		NEW_TUTORIAL,		// 新規ユーザー
		OLD_TUTORIAL,		// アカウントのあるユーザー
	}

	public const int	MODE_TUTORIAL		= 0;	// Installer: 新規チュートリアル
	public const int	MODE_BATTLE_RESULT	= 100;	// Installer: 最初のクエスト終了メッセージ
	public const int	MODE_GOOD_LUCK		= 200;	// Installer: ガチャ後の終了メッセージ
	public const int	MODE_MAIN_MENU		= 201;	// Installer: メインメニューへ
	public const int	MODE_SIGN_IN		= 301;	// Installer: 保存済みユーザーのサインイン

	private const int	PROGRESS_RESULT		= 12;	// 最初のクエスト終了メッセージ済み
	private const int	PROGRESS_GOOD_LUCK	= 13;	// 終了メッセージ済み

	private static bool			s_Decided = false;
	private static E_USER_TYPE	s_UserType = E_USER_TYPE.NEW_TUTORIAL;

	public static E_USER_TYPE GetUserType()
	{
		if( !s_Decided )
		{
			s_UserType = string.IsNullOrEmpty( SaveDataManager.m_UserID ) ? E_USER_TYPE.NEW_TUTORIAL : E_USER_TYPE.OLD_TUTORIAL;
			s_Decided = true;
		}
		return s_UserType;
	}

	/// <summary>
	/// The Installer's mode the title starts in. With signIn, a saved player whose data has not
	/// been fetched is signed in first (MODE_SIGN_IN); without, the progress held decides: the
	/// tutorial gacha drawn and progress 13 not sent, the closing words; the first tutorial quest
	/// cleared and progress 12 not sent, its result; either sent, the menu; none, the tutorial.
	/// </summary>
	public static int GetStartMode( bool signIn )
	{
		if( ClientData.IsTutorialCompleat() )
		{
			return MODE_MAIN_MENU;
		}
		bool fetched = ( ClientData.m_ComPlayerData != null && ClientData.m_ComPlayerData.user_id != 0 );
		if( signIn && !fetched && !string.IsNullOrEmpty( SaveDataManager.m_UserID ) )
		{
			return MODE_SIGN_IN;
		}
		int progress = fetched ? ClientData.m_ComPlayerData.tutorial_flags : 0;
		if( ClientData.IsNewTutoGachaEnd() && ( progress & ( 1 << PROGRESS_GOOD_LUCK ) ) == 0 )
		{
			return MODE_GOOD_LUCK;
		}
		if( ClientData.GetClearQuest( 80000 ) && ( progress & ( 1 << PROGRESS_RESULT ) ) == 0 )
		{
			return MODE_BATTLE_RESULT;
		}
		if( ( progress & ( ( 1 << PROGRESS_RESULT ) | ( 1 << PROGRESS_GOOD_LUCK ) ) ) != 0 )
		{
			return MODE_MAIN_MENU;
		}
		return MODE_TUTORIAL;
	}
}
