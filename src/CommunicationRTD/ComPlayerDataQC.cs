using System;

namespace CommunicationRTD
{
	/// <summary>
	/// A player's entry in a quest-clear result (ClientData.m_QuestResultPlayer); no caller reads a
	/// field of it yet, so the server's fields for it are skipped on reading.
	/// </summary>
	[Serializable]
	public class ComPlayerDataQC
	{
	}
}
