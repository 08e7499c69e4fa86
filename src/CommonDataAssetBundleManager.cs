using UnityEngine;

/// <summary>
/// Loads the common data asset bundles that the master data lists, after the master data has been
/// fetched at login: the model bundle table of the asset bundle master and the icon atlases of the
/// player's units and accessories; then links the player's units to the new master rows.
/// </summary>
public class CommonDataAssetBundleManager : Singleton<CommonDataAssetBundleManager>
{
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
	}

	/// <summary>
	/// Reads the bundle table from the fresh master and asks for the icon atlases the player's
	/// units and accessories need. IsLoading is true until they are loaded.
	/// </summary>
	public void SetRequestAfterGetMaster()
	{
		AssetBundleDefine.SetupAssetBundleInfoByMDB();

		IconAssetBundleManager icons = Singleton<IconAssetBundleManager>.Instance;
		icons.SetRequestUnitIconByPlayerUnits( false );
		icons.SetRequestAcceIconByPlayerAcces();
	}

	public bool IsLoading()
	{
		return Singleton<IconAssetBundleManager>.Instance.IsLoading();
	}

	/// <summary>
	/// Once loaded: the player's units (and friends' units) take their rows of the new master, and
	/// the unit list is sorted again.
	/// </summary>
	public void SetupAfterGetMaster()
	{
		ClientData.UpdateUnitMasterRecords();
		ClientData.SortUnit( ClientData.m_UnitSortKind );
	}
}
