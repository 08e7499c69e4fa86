using UnityEngine;

/// <summary>
/// The app's shared preferences (Android SharedPreferences calls), kept in the engine's PlayerPrefs:
/// put stores a value, Commit writes the preferences out.
/// </summary>
public static class MySharedPreferencesCall
{
	public static void putInt( string key, int value )
	{
		PlayerPrefs.SetInt( key, value );
	}

	public static void Commit()
	{
		PlayerPrefs.Save();
	}
}
