using System.Collections.Generic;

/// <summary>
/// What the asset bundle master says about the downloadable bundles: which bundle holds the model of
/// each unit or enemy, by its flag number. AssetBundleLoader.GetAssetBundleID reads it.
/// </summary>
public static class AssetBundleDefine
{
	/// <summary>Bundle number by flag number; a flag number not listed is in bundle 0.</summary>
	public static Dictionary<int, int> m_AssetBundleIDTable = new Dictionary<int, int>();

	/// <summary>
	/// Rebuilds the table from the main asset bundle master: each row puts the model of its flag
	/// number in its bundle (a later row of the same flag number wins). Without the master the
	/// table is left empty.
	/// </summary>
	public static void SetupAssetBundleInfoByMDB()
	{
		m_AssetBundleIDTable.Clear();
		MasterDataRTD.AssetBundleMaster[] masters = ClientData.m_MainAssetBundleMaster;
		if( masters == null )
		{
			return;
		}
		for( int i = 0; i < masters.Length; ++i )
		{
			if( masters[i] == null || masters[i].flag_no <= 0 )
			{
				continue;
			}
			m_AssetBundleIDTable[masters[i].flag_no] = masters[i].id;
		}
	}
}
