using UnityEngine;

/// <summary>
/// The app's shared preferences (Android SharedPreferences calls), kept in the engine's PlayerPrefs:
/// put stores a value, get reads it, Commit writes the preferences out.
/// </summary>
public static class MySharedPreferencesCall
{
	public static void putInt( string key, int value )
	{
		PlayerPrefs.SetInt( key, value );
	}

	public static int getInt( string key )
	{
		return PlayerPrefs.GetInt( key );
	}

	public static void Commit()
	{
		PlayerPrefs.Save();
	}
}
