using System;

namespace CommunicationRTD
{
	/// <summary>
	/// A unit that grew in a quest, as the quest-clear answer lists it (ClientData.QuestResultData
	/// keeps them); no caller reads a field of it yet.
	/// </summary>
	[Serializable]
	public class GrownUnit
	{
	}
}
