// Stand-in for the Unity engine's Application, RuntimePlatform, SystemLanguage, Screen, SystemInfo and
// PlayerPrefs. The game runs as on its phone: an Android player (not the editor) on a fixed 640x1136
// screen. Its data folder is the env var GAME_DATA_PATH when set, else "unity-game-data" under the
// system temp folder, created on first use; PlayerPrefs live in a JSON file in that folder, written
// on every change. Scene loads go through Engine.LoadScene; Quit sets Engine.QuitRequested; OpenURL
// leaves the app for the page and comes back (Engine sends OnApplicationPause).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = Hugarian,
	}

	public static class Application
	{
		/// <summary>The scene last loaded by Engine.LoadNow.</summary>
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>The build index of the scene last loaded (-1 when it is not in Engine.SceneOrder).</summary>
		public static int loadedLevel { get; internal set; } = -1;

		/// <summary>The game's data folder: GAME_DATA_PATH, else a folder under the temp folder; created.</summary>
		public static string dataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-game-data");
				path = Path.GetFullPath(path).Replace('\\', '/').TrimEnd('/');
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The same folder as dataPath.</summary>
		public static string persistentDataPath { get { return dataPath; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string version { get { return "10.0.0"; } }

		/// <summary>Read from the machine's UI culture; English when the culture names no language.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				switch (c.TwoLetterISOLanguageName)
				{
					case "ja": return SystemLanguage.Japanese;
					case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					case "ko": return SystemLanguage.Korean;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "es": return SystemLanguage.Spanish;
					case "it": return SystemLanguage.Italian;
					case "pt": return SystemLanguage.Portuguese;
					case "ru": return SystemLanguage.Russian;
					default: return SystemLanguage.English;
				}
			}
		}

		public static void LoadLevel(string name) { Engine.LoadScene(name); }

		/// <summary>Logs the address (nothing is opened) and leaves the app and comes back, as a phone does.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			Engine.LeaveAndReturn();
		}
	}

	/// <summary>A fixed phone-sized portrait screen.</summary>
	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
	}

	/// <summary>Stable strings read from this machine.</summary>
	public static class SystemInfo
	{
		static string s_Model;

		public static string deviceModel
		{
			get
			{
				if (s_Model == null)
				{
					string model = ReadFirstLine("/sys/devices/virtual/dmi/id/product_name");
					s_Model = string.IsNullOrEmpty(model) ? "PC" : model;
				}
				return s_Model;
			}
		}

		static string ReadFirstLine(string path)
		{
			try
			{
				if (!File.Exists(path)) return null;
				using (StreamReader r = new StreamReader(path)) return (r.ReadLine() ?? "").Trim();
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>Key/value settings kept in PlayerPrefs.json in Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static readonly object s_Lock = new object();
		static Dictionary<string, JsonElement> s_Values;
		static string s_File;

		static Dictionary<string, JsonElement> Values()
		{
			string file = Path.Combine(Application.persistentDataPath, FileName);
			if (s_Values != null && s_File == file) return s_Values;
			s_File = file;
			s_Values = new Dictionary<string, JsonElement>();
			try
			{
				if (File.Exists(file))
				{
					Dictionary<string, JsonElement> read = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
					if (read != null) s_Values = read;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
			}
			return s_Values;
		}

		static void Set(string key, JsonElement value)
		{
			lock (s_Lock)
			{
				Values()[key] = value;
				Write();
			}
		}

		static void Write()
		{
			File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
		}

		static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
		{
			lock (s_Lock)
			{
				return Values().TryGetValue(key, out value) && value.ValueKind == kind;
			}
		}

		public static void SetInt(string key, int value) { Set(key, JsonSerializer.SerializeToElement(value)); }

		public static void SetString(string key, string value) { Set(key, JsonSerializer.SerializeToElement(value ?? "")); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int v;
			return TryGet(key, JsonValueKind.Number, out e) && e.TryGetInt32(out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return TryGet(key, JsonValueKind.String, out e) ? e.GetString() : defaultValue;
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				if (Values().Remove(key)) Write();
			}
		}

		/// <summary>Every change is already written; this writes the file again.</summary>
		public static void Save()
		{
			lock (s_Lock)
			{
				Values();
				Write();
			}
		}
	}
}
