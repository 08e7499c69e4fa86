// Stand-in for the Unity engine's Input (with Touch, TouchPhase, KeyCode and the location service),
// Physics.Raycast and RaycastHit. There is no device: nothing is pressed or touched unless a test
// says so through Input's public Set... methods. Held keys, held mouse buttons, touches and the mouse
// position stay until changed; a key or button "down" or "up" holds for one frame only: the frame
// running when it was set, or else the next frame Engine.Step runs. Raycasts hit colliders' bounds. The
// location service is never enabled by the user and stays Stopped.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		LeftShift = 304,
		LeftControl = 306,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
	}

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public struct LocationInfo
	{
	}

	/// <summary>Never enabled by the user: Start changes nothing and the status stays Stopped.</summary>
	public class LocationService
	{
		public bool isEnabledByUser { get { return false; } }

		public LocationServiceStatus status { get { return LocationServiceStatus.Stopped; } }

		public LocationInfo lastData { get { return new LocationInfo(); } }

		public void Start() { }

		public void Start(float desiredAccuracyInMeters) { }

		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { }

		public void Stop() { }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_Down = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> s_Up = new Dictionary<KeyCode, int>();
		static readonly bool[] s_Mouse = new bool[3];
		static readonly int[] s_MouseDown = { -1, -1, -1 };
		static readonly int[] s_MouseUp = { -1, -1, -1 };
		static Touch[] s_Touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }

		public static bool multiTouchEnabled { get; set; } = true;

		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key) || GetKeyDown(key); }

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return s_Down.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		public static bool GetMouseButton(int button) { return Valid(button) && (s_Mouse[button] || GetMouseButtonDown(button)); }

		public static bool GetMouseButtonDown(int button) { return Valid(button) && s_MouseDown[button] == Time.frameCount; }

		public static bool GetMouseButtonUp(int button) { return Valid(button) && s_MouseUp[button] == Time.frameCount; }

		static bool Valid(int button) { return button >= 0 && button < 3; }

		// ---- Test hooks: not in the engine. ----

		/// <summary>Test hook: the key pressed this frame (down now, held until SetKeyUp).</summary>
		public static void SetKeyDown(KeyCode key)
		{
			s_Down[key] = Time.frameCount;
			s_Held.Add(key);
		}

		/// <summary>Test hook: the key released this frame.</summary>
		public static void SetKeyUp(KeyCode key)
		{
			s_Up[key] = Time.frameCount;
			s_Held.Remove(key);
		}

		/// <summary>Test hook: the button pressed this frame (down now, held until SetMouseButtonUp).</summary>
		public static void SetMouseButtonDown(int button)
		{
			s_MouseDown[button] = Time.frameCount;
			s_Mouse[button] = true;
		}

		/// <summary>Test hook: the button released this frame.</summary>
		public static void SetMouseButtonUp(int button)
		{
			s_MouseUp[button] = Time.frameCount;
			s_Mouse[button] = false;
		}

		/// <summary>Test hook: the button held or not, with no down or up event.</summary>
		public static void SetMouseButton(int button, bool held) { s_Mouse[button] = held; }

		/// <summary>Test hook: the pointer's position in screen pixels from the bottom left.</summary>
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		/// <summary>Test hook: the touches now on the screen (none clears them); the first one moves the mouse position too, as on a phone.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
			if (s_Touches.Length > 0) mousePosition = s_Touches[0].position;
		}

		/// <summary>Test hook: nothing pressed or touched, the mouse at (0, 0).</summary>
		public static void ResetInput()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			for (int i = 0; i < 3; i++)
			{
				s_Mouse[i] = false;
				s_MouseDown[i] = -1;
				s_MouseUp[i] = -1;
			}
			s_Touches = new Touch[0];
			mousePosition = Vector3.zero;
			multiTouchEnabled = true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	/// <summary>
	/// Raycasts hit the bounds of the enabled colliders of active objects on the mask's layers: the
	/// nearest within the distance, its point where the ray enters the bounds.
	/// </summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray) { return Raycast(ray, Mathf.Infinity); }

		public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray, maxDistance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, maxDistance, layerMask); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float distance;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.bounds.IntersectRay(ray, out distance)) continue;
				if (distance > maxDistance || (hit && distance >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance), normal = -ray.direction };
				hit = true;
			}
			return hit;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(new Ray(origin, direction)); }

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(new Ray(origin, direction), maxDistance); }

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), maxDistance, layerMask); }
	}
}
