/// <summary>
/// What the title screen tells the tutorial (Installer): whether the player starts as a new user,
/// who signs up with a name, or as one who already has an account (a saved user id) and only
/// enters the tutorial unit. Decided on the first ask and kept, so signing up during the tutorial
/// does not turn a new user into an old one halfway.
/// </summary>
public static class TitleMenu
{
	public enum E_USER_TYPE
	{
		NEW_TUTORIAL,		// 新規ユーザー
		OLD_TUTORIAL,		// アカウントのあるユーザー
	}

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
}
