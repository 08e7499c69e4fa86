// Stand-in for the Unity engine's player loop (not a Unity type): it keeps the live objects, runs
// each frame's Start, Update, coroutines, LateUpdate and end-of-frame destruction, advances Time, and
// loads scenes by running the builder registered for a scene name. An exception in one callback is
// logged and the loop goes on, as the engine does. Time, Debug and the scene calls live here too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		/// <summary>What builds each scene's root objects, by scene name (the start registers them).</summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

		/// <summary>Scene names by build index, for loads by number.</summary>
		public static readonly List<string> SceneOrder = new List<string>();

		/// <summary>Seconds each frame advances the game clock.</summary>
		public static float FrameTime = 1f / 30f;

		public static bool QuitRequested { get; internal set; }
		/// <summary>True while a web request's answer is still on its way (tests leave such frames out of their waits).</summary>
		public static bool WebRequestsRunning { get { return System.Threading.Volatile.Read(ref Http.Running) > 0; } }

		static string s_PendingScene;
		// OnApplicationPause states still to send, one at the end of each frame (an app left and come back to).
		static readonly Queue<bool> s_Pauses = new Queue<bool>();

		/// <summary>Runs at the start of each frame on the loop's thread (web requests hand their results over here).</summary>
		internal static event Action FrameStarting;

		/// <summary>The app is left for another and come back to: OnApplicationPause(true), then (false) a frame later.</summary>
		internal static void LeaveAndReturn()
		{
			s_Pauses.Enqueue(true);
			s_Pauses.Enqueue(false);
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static void Unregister(GameObject go) { s_Objects.Remove(go); }

		internal static void Track(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static void Untrack(MonoBehaviour mb) { s_Behaviours.Remove(mb); }

		internal static GameObject[] AllGameObjects() { return s_Objects.ToArray(); }

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			obj.OnDestroyInternal();
		}

		static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name) continue;
					int n = mi.GetParameters().Length;
					if (n == 0 || (withArg && n == 1)) { m = mi; if (n == (withArg ? 1 : 0)) break; }
				}
			}
			s_Methods[key] = m;
			return m;
		}

		/// <summary>Calls a message by name, as SendMessage and the lifecycle do; false when nothing receives it.</summary>
		internal static bool Invoke(MonoBehaviour target, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(target.GetType(), name, withArg);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is System.Collections.IEnumerator) target.StartCoroutine((System.Collections.IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			if (FrameStarting != null) FrameStarting();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started || !mb.m_Active || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				Invoke(mb, "Start", null, false);
			}
			Pass("Update");
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Active) continue;
				foreach (Coroutine c in mb.m_Coroutines.ToArray()) c.Step();
			}
			Pass("LateUpdate");
			if (s_Pauses.Count > 0)
			{
				object paused = s_Pauses.Dequeue();
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (mb.m_Started && mb.m_Active && !mb.m_Destroyed) Invoke(mb, "OnApplicationPause", paused, true);
			}
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].Value > Time.time) continue;
				Object o = s_DestroyQueue[i].Key;
				s_DestroyQueue.RemoveAt(i--);
				DestroyNow(o);
			}
			Time.frameCount++;
			if (s_PendingScene != null)
			{
				string scene = s_PendingScene;
				s_PendingScene = null;
				LoadNow(scene);
			}
		}

		static void Pass(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_Active && !mb.m_Destroyed && mb.enabled) Invoke(mb, message, null, false);
		}

		/// <summary>Loads a scene at the end of this frame, as the engine does.</summary>
		public static void LoadScene(string name) { s_PendingScene = name; }

		/// <summary>Destroys what is not kept across loads, then builds the named scene.</summary>
		public static void LoadNow(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.loadedLevel = SceneOrder.IndexOf(name);
			Action build;
			if (Scenes.TryGetValue(name, out build)) build();
			else Debug.LogWarning("Scene '" + name + "' has no builder: it loads empty.");
		}

		/// <summary>Destroys every object and clears the clock: a fresh start (tests use it).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_DestroyQueue.Clear();
			s_PendingScene = null;
			s_Pauses.Clear();
			Application.loadedLevelName = "";
			QuitRequested = false;
			Application.loadedLevelName = "";
			Application.loadedLevel = -1;
			Time.Reset();
		}
	}

	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }

		static void Write(string level, object message)
		{
			lock (typeof(Debug)) Console.WriteLine("[" + Time.frameCount + "] " + level + (message ?? "Null"));
		}
	}
}
