using UnityEngine;

/// <summary>
/// Loads the game's built-in assets by their path under Resources (no extension), e.g.
/// "Prefab/UI/HealCounter". The untyped load gives the asset as it is stored; prefabs are then
/// instantiated by the caller.
/// </summary>
public static class AssetLoader
{
	public static Object Load( string path )
	{
		return Resources.Load( path );
	}

	public static T Load<T>( string path ) where T : Object
	{
		return Resources.Load<T>( path );
	}
}
