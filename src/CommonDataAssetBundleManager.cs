using UnityEngine;

/// <summary>
/// Loads the common data asset bundles that the master data lists, after the master data has been
/// fetched at login.
/// </summary>
public class CommonDataAssetBundleManager : Singleton<CommonDataAssetBundleManager>
{
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
	}
}
