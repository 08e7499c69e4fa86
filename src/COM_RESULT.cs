/// <summary>
/// Error numbers the client shows for failures that have no code from the server.
/// </summary>
public static class COM_RESULT
{
	public const int CLIENT_ERROR = 9000;	// 応答が無い・読めない
}
