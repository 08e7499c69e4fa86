/// <summary>
/// Names for the result codes of a server exchange (ComManager.m_LastError) that mean no error.
/// </summary>
public static class ErrorType
{
	public const CommunicationRTD.PROC_CODE NONE = CommunicationRTD.PROC_CODE.OK;
}
