/*
 * Serializable record holding one level data ID, the only field it carries.
 */
using UnityEngine;
using System;

namespace MasterDataRTD
{
	[System.Serializable]
	public class LevelDataListMaster
	{
		public int		level_data_id;		//レベルデーターID
	}
}
