using System;

namespace CommunicationRTD
{
	/// <summary>
	/// One entry of the unit library (図鑑): a unit kind, whether it is released in the library and
	/// the highest level it has been owned at.
	/// </summary>
	[Serializable]
	public class UnitCollection
	{
		public uint	unit_id;	// ユニットID
		public uint	status;		// 0:未開放 それ以外:開放済み
		public uint	level;		// 到達した最高レベル

		public bool IsRelease()
		{
			return status != 0;
		}
	}
}
