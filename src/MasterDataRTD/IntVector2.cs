namespace MasterDataRTD
{
	/// <summary>
	/// A cell position on the map.
	/// </summary>
	[System.Serializable]
	public class IntVector2
	{
		public int	x;
		public int	y;

		public IntVector2()
		{
		}
	}
}
