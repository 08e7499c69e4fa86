namespace CommunicationRTD
{
	public partial class RequestSaveQuestNewFlags
	{
		/// <summary>
		/// The value of QuestNewFlagsInfo.flag: whether the quest still shows as new.
		/// </summary>
		public enum FLAG
		{
			OLD = 0,
			NEW = 1,
		}
	}
}
