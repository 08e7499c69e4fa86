// Stand-in for the Unity engine's legacy Animation component and its AnimationState, with
// TrackedReference, AnimationCullingType, PlayMode and QueueMode. Nothing moves: the component keeps
// clips by name, and a played state's time runs with Time.time at its speed. A state stops once it
// has run past its clip's length (or back past 0 when the speed is negative), as found by comparing
// times whenever the component is asked; queued states then start at the moment the others ended.
// Looping clips (WrapMode Loop or PingPong) and ClampForever ones play until stopped. Cross-fades
// switch at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TrackedReference { }

	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_Owner;
		internal bool m_Enabled;
		internal float m_Time;
		internal float m_Stamp;
		float m_Speed = 1f;

		internal AnimationState CopyFor(Animation owner)
		{
			AnimationState c = (AnimationState)MemberwiseClone();
			c.m_Owner = owner;
			return c;
		}

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
		}

		public AnimationClip clip { get; internal set; }

		public string name { get; set; }

		public float length { get { return clip == null ? 0f : clip.length; } }

		public float weight { get; set; }

		public int layer { get; set; }

		public WrapMode wrapMode { get; set; }

		internal bool Endless { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

		/// <summary>The time reached now, with no check for the end.</summary>
		internal float RawTime { get { return m_Enabled ? m_Time + (Time.time - m_Stamp) * m_Speed : m_Time; } }

		/// <summary>When a playing state runs off its clip; +infinity when it never does.</summary>
		internal float EndTime
		{
			get
			{
				if (!m_Enabled || Endless || m_Speed == 0f) return float.PositiveInfinity;
				if (m_Speed > 0f) return m_Stamp + Math.Max(0f, length - m_Time) / m_Speed;
				return m_Stamp + Math.Max(0f, m_Time) / -m_Speed;
			}
		}

		public bool enabled
		{
			get
			{
				m_Owner.Evaluate();
				return m_Enabled;
			}
			set
			{
				m_Owner.Evaluate();
				if (m_Enabled == value) return;
				m_Time = RawTime;
				m_Stamp = Time.time;
				m_Enabled = value;
			}
		}

		public float time
		{
			get
			{
				m_Owner.Evaluate();
				float t = RawTime;
				if (wrapMode == WrapMode.ClampForever) t = Mathf.Clamp(t, 0f, length);
				return t;
			}
			set
			{
				m_Owner.Evaluate();
				m_Time = value;
				m_Stamp = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length == 0f ? 0f : time / length; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				m_Owner.Evaluate();
				m_Time = RawTime;
				m_Stamp = Time.time;
				m_Speed = value;
			}
		}

		/// <summary>Starts the state at the given moment from its current time.</summary>
		internal void Start(float at)
		{
			m_Enabled = true;
			m_Stamp = at;
			weight = 1f;
		}

		/// <summary>Stops it where it stands; time back to 0 when asked, as Stop does.</summary>
		internal void Halt(bool rewind)
		{
			if (m_Enabled) m_Time = RawTime;
			m_Enabled = false;
			weight = 0f;
			if (rewind) m_Time = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_OwnStates = new List<AnimationState>();
		List<AnimationState> m_OwnQueue = new List<AnimationState>();
		int m_OwnerId;
		bool m_Evaluating;

		/// <summary>A copy made by Instantiate shares the original's lists at first: it takes its own copies here.</summary>
		void Own()
		{
			if (m_OwnerId == GetInstanceID()) return;
			if (m_OwnerId != 0)
			{
				List<AnimationState> states = new List<AnimationState>();
				List<AnimationState> queue = new List<AnimationState>();
				foreach (AnimationState s in m_OwnStates) states.Add(s.CopyFor(this));
				foreach (AnimationState s in m_OwnQueue) queue.Add(states[m_OwnStates.IndexOf(s)]);
				m_OwnStates = states;
				m_OwnQueue = queue;
			}
			m_OwnerId = GetInstanceID();
		}

		List<AnimationState> m_States { get { Own(); return m_OwnStates; } }

		List<AnimationState> m_Queue { get { Own(); return m_OwnQueue; } }

		public AnimationClip clip { get; set; }

		public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

		/// <summary>Ends states that have run off their clips (at the moment they did) and starts queued ones then.</summary>
		internal void Evaluate()
		{
			if (m_Evaluating) return;
			m_Evaluating = true;
			try
			{
				float now = Time.time;
				while (true)
				{
					float lastEnd = float.NegativeInfinity;
					bool anyPlaying = false;
					foreach (AnimationState s in m_States)
					{
						if (!s.m_Enabled) continue;
						float end = s.EndTime;
						if (end < now)
						{
							s.m_Enabled = false;
							s.m_Time = 0f;
							s.weight = 0f;
							lastEnd = Math.Max(lastEnd, end);
						}
						else anyPlaying = true;
					}
					if (anyPlaying || m_Queue.Count == 0) break;
					AnimationState next = m_Queue[0];
					m_Queue.RemoveAt(0);
					next.m_Time = next.speed < 0f ? next.length : 0f;
					next.Start(float.IsNegativeInfinity(lastEnd) ? now : lastEnd);
				}
			}
			finally
			{
				m_Evaluating = false;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States) if (s.name == name) return s;
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			Evaluate();
			return m_States.ToArray().GetEnumerator();
		}

		public bool isPlaying
		{
			get
			{
				Evaluate();
				foreach (AnimationState s in m_States) if (s.m_Enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Evaluate();
			AnimationState s = this[name];
			return s != null && s.m_Enabled;
		}

		public int GetClipCount() { return m_States.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
			AnimationState s = this[newName];
			if (s != null) { s.clip = clip; return; }
			m_States.Add(new AnimationState(this, clip, newName));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public void RemoveClip(AnimationClip clip)
		{
			foreach (AnimationState s in m_States.ToArray()) if (s.clip == clip) RemoveState(s);
		}

		void RemoveState(AnimationState s)
		{
			m_States.Remove(s);
			m_Queue.Remove(s);
		}

		AnimationState Find(string name, string action)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be " + action + " because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' to this animation.");
			return s;
		}

		/// <summary>Plays the default clip (added under its name when missing).</summary>
		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		/// <summary>Stops the others; a state already playing goes on from where it is.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			Evaluate();
			AnimationState s = Find(animation, "played");
			if (s == null) return false;
			StopOthers(s, mode);
			m_Queue.Clear();
			if (!s.m_Enabled) s.Start(Time.time);
			s.weight = 1f;
			return true;
		}

		void StopOthers(AnimationState keep, PlayMode mode)
		{
			foreach (AnimationState o in m_States)
				if (o != keep && (mode == PlayMode.StopAll || o.layer == keep.layer)) o.Halt(true);
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }

		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

		/// <summary>PlayNow starts it at once; CompleteOthers when every playing state has ended.</summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
		{
			Evaluate();
			AnimationState s = Find(animation, "queued");
			if (s == null) return null;
			if (queue == QueueMode.PlayNow)
			{
				s.m_Time = s.speed < 0f ? s.length : 0f;
				s.Start(Time.time);
				return s;
			}
			if (!m_Queue.Contains(s)) m_Queue.Add(s);
			Evaluate();
			return s;
		}

		/// <summary>Stops every state and rewinds it.</summary>
		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States) s.Halt(true);
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States) s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.time = 0f;
		}

		/// <summary>Nothing to pose: only brings the states up to date.</summary>
		public void Sample() { Evaluate(); }
	}
}
