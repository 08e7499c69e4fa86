// Stand-in for the Unity engine's Behaviour and MonoBehaviour: the lifecycle messages (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) found by name as the engine does, and
// coroutines, run by the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				OnEnabledChanged(value);
			}
		}

		internal virtual void OnEnabledChanged(bool value) { }

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_Active;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal void ResetRuntimeState()
		{
			m_Awoken = false;
			m_Started = false;
			m_Active = false;
			m_Coroutines = new List<Coroutine>();
		}

		/// <summary>Called when the component first finds itself active: Awake once, then OnEnable.</summary>
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Engine.Track(this);
				Engine.Invoke(this, "Awake", null, false);
				if (m_Destroyed) return;
			}
			if (enabled && !m_Active && gameObject.activeInHierarchy)
			{
				m_Active = true;
				Engine.Invoke(this, "OnEnable", null, false);
			}
		}

		internal void Deactivate()
		{
			if (!m_Active) return;
			m_Active = false;
			// This also runs when enabled is set to false, so disabling the component stops its
			// coroutines; Unity keeps them running then and stops them only when the GameObject is
			// deactivated or the behaviour destroyed.
			StopAllCoroutines();
			Engine.Invoke(this, "OnDisable", null, false);
		}

		internal override void OnEnabledChanged(bool value)
		{
			if (gameObject == null || !gameObject.activeInHierarchy) return;
			if (value) Activate();
			else Deactivate();
		}

		internal override void OnDestroyInternal()
		{
			if (m_Destroyed) return;
			Deactivate();
			if (m_Awoken) Engine.Invoke(this, "OnDestroy", null, false);
			m_Coroutines.Clear();
			Engine.Untrack(this);
			base.OnDestroyInternal();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// No check for an inactive GameObject here; Unity logs an error and returns null in
			// that case.
			if (routine == null) throw new ArgumentNullException("routine");
			Coroutine c = new Coroutine(this, routine);
			m_Coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
			m_Coroutines.Clear();
		}
	}

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 here; Unity also reports values in between while the operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	/// <summary>A running coroutine: stepped once a frame after Update, as the engine does.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal bool m_Done;
		int m_LastFrame = -1;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		float m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		bool Waiting()
		{
			if (m_Wait == null) return false;
			if (m_Wait is WaitForSeconds) return Time.time < m_WaitUntil;
			if (m_Wait is Coroutine) return !((Coroutine)m_Wait).m_Done;
			if (m_Wait is CustomYieldInstruction) return ((CustomYieldInstruction)m_Wait).keepWaiting;
			if (m_Wait is AsyncOperation) return !((AsyncOperation)m_Wait).isDone;
			// A yielded WaitForFixedUpdate also lands here and resumes like a null yield; Unity
			// resumes it after the next FixedUpdate.
			return false;
		}

		/// <summary>Runs the routine up to its next yield unless what it waits for is still pending.</summary>
		internal void Step()
		{
			if (m_Done || m_LastFrame == Time.frameCount || Waiting()) return;
			m_LastFrame = Time.frameCount;
			m_Wait = null;
			while (m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction))
				{
					m_Stack.Push((IEnumerator)y);
					continue;
				}
				m_Wait = y;
				if (y is WaitForSeconds) m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
			Stop();
		}
	}
}
