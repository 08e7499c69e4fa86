/// <summary>
/// What defeated enemies drop in a quest. The quest restore data keeps the unit books got so far
/// as BookData records.
/// </summary>
public static class DropManager
{
	/// <summary>
	/// One unit book got in the quest: the unit and the level it joins at.
	/// </summary>
	[System.Serializable]
	public class BookData
	{
		public int m_UnitID;
		public int m_Level;

		public BookData()
		{
		}
	}
}
