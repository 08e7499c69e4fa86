/// <summary>
/// The quest left halfway (game restore): SaveData/GameRestore.json in Application.persistentDataPath,
/// read on the first check. It is active while one is held; clearing it deletes the file.
/// </summary>
public static partial class SaveDataManager
{
	private const string	RESTORE_FILE	= "GameRestore.json";

	public static SaveGameRestore	m_GameRestore	= null;
	private static bool				s_RestoreRead	= false;

	public static bool CheckGameRestoreActive()
	{
		if( !s_RestoreRead )
		{
			s_RestoreRead = true;
			m_GameRestore = ReadJson<SaveGameRestore>( RestoreFilePath() );
		}
		return m_GameRestore != null;
	}

	public static void SaveFuncGameRestoreClear()
	{
		m_GameRestore = null;
		s_RestoreRead = true;
		Util.DeleteBinaryFile( RestoreFilePath() );
	}

	private static string RestoreFilePath()
	{
		return System.IO.Path.Combine( System.IO.Path.Combine( UnityEngine.Application.persistentDataPath, SAVE_FOLDER ), RESTORE_FILE );
	}
}
