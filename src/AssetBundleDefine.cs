using System.Collections.Generic;

/// <summary>
/// What the asset bundle master says about the downloadable bundles: which bundle holds the model of
/// each unit or enemy, by its flag number. AssetBundleLoader.GetAssetBundleID reads it.
/// </summary>
public static class AssetBundleDefine
{
	/// <summary>Bundle number by flag number; a flag number not listed is in bundle 0.</summary>
	public static Dictionary<int, int> m_AssetBundleIDTable = new Dictionary<int, int>();
}
