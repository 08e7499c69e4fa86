// Stand-in for the Unity engine's assets: Resources, AssetBundle, Texture, Texture2D, TextureFormat,
// Material, Shader, AudioClip, Motion, AnimationClip, TextAsset, Mesh and ScriptableObject. There are
// no real asset files: a load gives an asset registered by Resources.Register, else a file found
// under <Application.dataPath>/Resources (text, .bytes or image files), else a blank placeholder of
// the asked type named after the path's last part (the same object again on a later load). An
// untyped load gives a prefab placeholder: a GameObject kept out of the scene, for Instantiate.
// Textures keep only their size; meshes keep their arrays and compute bounds and normals for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>Makes and caches blank assets for Resources and AssetBundle.</summary>
	static class Placeholders
	{
		static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".csv", ".yaml", ".html", ".htm", ".bytes" };
		static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

		public static string LastPart(string path)
		{
			string p = (path ?? "").Replace('\\', '/').TrimEnd('/');
			int slash = p.LastIndexOf('/');
			return slash < 0 ? p : p.Substring(slash + 1);
		}

		/// <summary>A GameObject kept out of the scene, as a prefab asset is: Find does not see it and scene loads leave it.</summary>
		public static GameObject Prefab(string name, Type component)
		{
			GameObject go = new GameObject(name);
			Engine.Unregister(go);
			go.m_ActiveSelf = false;
			if (component != null && !typeof(Transform).IsAssignableFrom(component)) go.AddComponent(component);
			go.m_ActiveSelf = true;
			return go;
		}

		/// <summary>A blank asset of the type asked; null when the type cannot be an asset.</summary>
		public static Object Make(string path, Type type)
		{
			string name = LastPart(path);
			if (type == null || type == typeof(Object) || type == typeof(GameObject)) return Prefab(name, null);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Prefab(name, type);
				return go.GetComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				return so;
			}
			Object asset;
			if (type == typeof(Texture) || type == typeof(Texture2D)) asset = new Texture2D(2, 2);
			else if (type == typeof(Motion)) asset = new AnimationClip();
			else if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			else
			{
				try
				{
					asset = (Object)Activator.CreateInstance(type, true);
				}
				catch (MissingMethodException)
				{
					return null;
				}
			}
			asset.name = name;
			return asset;
		}

		/// <summary>An asset read from a file under the folder, by path without extension; null when none is there.</summary>
		public static Object FromDisk(string folder, string path, Type type)
		{
			string basePath;
			try
			{
				basePath = Path.Combine(folder, path.Replace('\\', '/'));
			}
			catch (ArgumentException)
			{
				return null;
			}
			bool wantText = type == null || type == typeof(Object) || type == typeof(TextAsset);
			bool wantImage = type == null || type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D);
			try
			{
				if (wantText)
					foreach (string ext in TextExtensions)
						if (File.Exists(basePath + ext))
						{
							TextAsset t = new TextAsset(File.ReadAllBytes(basePath + ext));
							t.name = LastPart(path);
							return t;
						}
				if (wantImage)
					foreach (string ext in ImageExtensions)
						if (File.Exists(basePath + ext))
						{
							Texture2D tex = new Texture2D(2, 2);
							tex.LoadImage(File.ReadAllBytes(basePath + ext));
							tex.name = LastPart(path);
							return tex;
						}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			return null;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		/// <summary>Test and start hook: Load of this path (any type the asset is) gives this asset.</summary>
		public static void Register(string path, Object asset) { s_Registered[Normalize(path)] = asset; }

		static readonly Dictionary<string, Func<string, Object>> s_Folders = new Dictionary<string, Func<string, Object>>();

		/// <summary>Start hook: a folder of alike assets; Load of a path in it not registered itself gives make(name), kept.</summary>
		public static void RegisterFolder(string folder, Func<string, Object> make) { s_Folders[Normalize(folder)] = make; }

		/// <summary>Test hook: forgets registered assets and cached placeholders.</summary>
		public static void ClearRegistered()
		{
			s_Folders.Clear();
			s_Registered.Clear();
			s_Cache.Clear();
		}

		static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, null); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			Object asset;
			Func<string, Object> make;
			if (!s_Registered.ContainsKey(key) && key.Contains('/') && s_Folders.TryGetValue(key.Substring(0, key.LastIndexOf('/')), out make))
				Register(key, make(Placeholders.LastPart(key)));
			if (s_Registered.TryGetValue(key, out asset) && asset && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(asset)))
				return asset;
			string cacheKey = key + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.FullName);
			if (s_Cache.TryGetValue(cacheKey, out asset) && asset) return asset;
			// The game's own data files ship in a Resources folder beside the program.
			asset = Placeholders.FromDisk(Path.Combine(Application.dataPath, "Resources"), key, systemTypeInstance)
				?? Placeholders.FromDisk(Path.Combine(AppContext.BaseDirectory, "Resources"), key, systemTypeInstance)
				?? Placeholders.Make(key, systemTypeInstance);
			if (!ReferenceEquals(asset, null)) s_Cache[cacheKey] = asset;
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	/// <summary>A bundle read from bytes or a file; its contents are placeholders named as asked (a GameObject a model with a skinned mesh renderer).</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();
		internal byte[] m_Bytes;
		bool m_Unloaded;

		internal AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null) return null;
			AssetBundle b = new AssetBundle();
			b.m_Bytes = binary;
			b.name = "AssetBundle";
			return b;
		}

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			AssetBundle b = LoadFromMemory(File.ReadAllBytes(path));
			b.name = Path.GetFileName(path);
			return b;
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			if (m_Unloaded) return null;
			string key = name + "|" + (type == null ? "" : type.FullName);
			Object asset;
			if (m_Cache.TryGetValue(key, out asset) && asset) return asset;
			// A bundle's GameObject is a model: its mesh is drawn by a skinned mesh renderer.
			asset = type == typeof(GameObject) ? Placeholders.Prefab(name, typeof(SkinnedMeshRenderer)) : Placeholders.Make(name, type);
			if (!ReferenceEquals(asset, null)) m_Cache[key] = asset;
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in m_Cache.Values) Engine.DestroyNow(o);
			m_Cache.Clear();
			m_Unloaded = true;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
		ETC2_RGB = 45,
		ETC2_RGBA1 = 46,
		ETC2_RGBA8 = 47,
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }

		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	/// <summary>A texture that keeps its size and format, no pixels.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		/// <summary>Takes the size from a PNG or JPEG header; false (size unchanged) for other data.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (ReadPngSize(data, out w, out h)) format = TextureFormat.RGBA32;
			else if (ReadJpegSize(data, out w, out h)) format = TextureFormat.RGB24;
			else return false;
			m_Width = w;
			m_Height = h;
			return true;
		}

		static bool ReadPngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d == null || d.Length < 24) return false;
			for (int i = 0; i < sig.Length; i++) if (d[i] != sig[i]) return false;
			if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
			w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
			h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			return w > 0 && h > 0;
		}

		static bool ReadJpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 3 < d.Length)
			{
				if (d[i] != 0xFF) { i++; continue; }
				byte marker = d[i + 1];
				if (marker == 0xFF) { i++; continue; }
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
				int len = (d[i + 2] << 8) | d[i + 3];
				bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (sof)
				{
					if (i + 8 >= d.Length) return false;
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>Every name is found: the same Shader object for the same name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name ?? "", out s) || !s)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name ?? ""] = s;
			}
			return s;
		}
	}

	/// <summary>Keeps the values set on it; HasProperty is true for "_MainTex", "_Color" and whatever was set.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values;

		public Material(Shader shader)
		{
			m_Values = new Dictionary<string, object>();
			this.shader = shader;
			name = "Material";
		}

		public Material(Material source)
		{
			m_Values = new Dictionary<string, object>(source.m_Values);
			shader = source.shader;
			name = source.name;
		}

		public Shader shader { get; set; }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public bool HasProperty(string propertyName)
		{
			return propertyName == "_MainTex" || propertyName == "_Color" || m_Values.ContainsKey(propertyName);
		}

		public void SetTexture(string propertyName, Texture value) { m_Values[propertyName] = value; }

		public Texture GetTexture(string propertyName)
		{
			object v;
			return m_Values.TryGetValue(propertyName, out v) ? v as Texture : null;
		}

		public void SetFloat(string propertyName, float value) { m_Values[propertyName] = value; }

		public void SetColor(string propertyName, Color value) { m_Values[propertyName] = value; }

		public Color GetColor(string propertyName)
		{
			object v;
			if (m_Values.TryGetValue(propertyName, out v) && v is Color) return (Color)v;
			return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}
	}

	/// <summary>A clip with no sound data.</summary>
	public sealed class AudioClip : Object
	{

		public float length { get; internal set; }
	}

	public class Motion : Object { }

	/// <summary>A clip with no curves; its length is settable here so tests can time animations.</summary>
	public sealed class AnimationClip : Motion
	{
		public AnimationClip() { }

		/// <summary>Seconds; 0 for placeholders. Settable here (read-only in the engine).</summary>
		public float length { get; set; }

		public WrapMode wrapMode { get; set; }
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		/// <summary>The bytes read as UTF-8 (a leading byte-order mark dropped).</summary>
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public override string ToString() { return text; }
	}

	/// <summary>Keeps its arrays (copies in and out, as the engine does); bounds and normals computed for real.</summary>
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector2[] m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Mesh() { }

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Normals = (Vector3[])m_Normals.Clone();
			m.m_Uv = (Vector2[])m_Uv.Clone();
			m.m_Uv2 = (Vector2[])m_Uv2.Clone();
			m.m_Colors = (Color[])m_Colors.Clone();
			m.m_Triangles = (int[])m_Triangles.Clone();
			m.bounds = bounds;
			m.name = name + " Instance";
			return m;
		}

		static T[] In<T>(T[] value) { return value == null ? new T[0] : (T[])value.Clone(); }

		public int vertexCount { get { return m_Vertices.Length; } }

		public Vector3[] vertices { get { return In(m_Vertices); } set { m_Vertices = In(value); } }

		public Vector3[] normals { get { return In(m_Normals); } set { m_Normals = In(value); } }

		public Vector2[] uv { get { return In(m_Uv); } set { m_Uv = In(value); } }

		public Vector2[] uv2 { get { return In(m_Uv2); } set { m_Uv2 = In(value); } }

		public Color[] colors { get { return In(m_Colors); } set { m_Colors = In(value); } }

		/// <summary>Setting them checks the indices and recomputes the bounds, as the engine does.</summary>
		public int[] triangles
		{
			get { return In(m_Triangles); }
			set
			{
				int[] t = In(value);
				foreach (int i in t)
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				m_Triangles = t;
				RecalculateBounds();
			}
		}

		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>Each vertex gets the sum of its triangles' area-weighted normals, normalized.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}
	}
}
