// Stand-in for the Unity engine's built-in components: Renderer, MeshRenderer, SkinnedMeshRenderer,
// MeshFilter, Collider, BoxCollider (with their world bounds), Camera, AudioSource and ParticleSystem,
// and UnityEngine.Rendering.ShadowCastingMode. Nothing is drawn, heard or simulated: renderers keep their
// materials (one blank material to start with), the camera's projection maths is computed for real
// on the fixed Screen size, and sounds and particle systems count as playing from Play until Stop or
// until their length has passed in Time.time (looping ones until Stop).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	/// <summary>Keeps shared materials; material/materials give this renderer's own copies, made on first use.</summary>
	public class Renderer : Component
	{
		Material[] m_Materials = { new Material((Shader)null) { name = "Default-Material" } };
		int m_InstancedBy;
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public bool receiveShadows { get; set; } = true;

		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		[Obsolete("use shadowCastingMode")]
		public bool castShadows
		{
			get { return shadowCastingMode != ShadowCastingMode.Off; }
			set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				else m_Materials = (Material[])m_Materials.Clone();
				m_Materials[0] = value;
				m_InstancedBy = 0;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_InstancedBy = 0;
			}
		}

		public Material material
		{
			get
			{
				Instance();
				return m_Materials.Length > 0 ? m_Materials[0] : null;
			}
			set
			{
				sharedMaterial = value;
				m_InstancedBy = GetInstanceID();
			}
		}

		public Material[] materials
		{
			get
			{
				Instance();
				return (Material[])m_Materials.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_InstancedBy = GetInstanceID();
			}
		}

		/// <summary>Copies the shared materials once for this renderer (a clone of it copies again).</summary>
		void Instance()
		{
			if (m_InstancedBy == GetInstanceID()) return;
			Material[] copies = new Material[m_Materials.Length];
			for (int i = 0; i < copies.Length; i++)
			{
				if (m_Materials[i] == null) continue;
				copies[i] = new Material(m_Materials[i]);
				copies[i].name = m_Materials[i].name + " (Instance)";
			}
			m_Materials = copies;
			m_InstancedBy = GetInstanceID();
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform rootBone { get; set; }
	}

	/// <summary>mesh gives this filter's own copy of sharedMesh, made on first use, as the engine does.</summary>
	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		int m_InstancedBy;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_InstancedBy = 0;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (m_InstancedBy != GetInstanceID())
				{
					m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
					m_InstancedBy = GetInstanceID();
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_InstancedBy = GetInstanceID();
			}
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>The world-space box round the collider: a point at its transform here.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;

		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The world-space box round the box's eight corners as its transform places them.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 half = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center - half), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
					b.Encapsulate(transform.TransformPoint(center + corner));
				}
				return b;
			}
		}
	}

	/// <summary>
	/// A pinhole (or orthographic) camera looking along its transform's forward, filling Screen.
	/// Screen points are pixels from the bottom left, with z the distance along forward.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The enabled camera tagged MainCamera, else the first enabled camera; null when none.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		/// <summary>Half the view's height and width at distance 1 (perspective) or in world units (orthographic).</summary>
		void HalfExtents(float distance, out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
			halfW = halfH * aspect;
		}

		Vector3 ToLocal(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		Vector3 ToWorld(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		/// <summary>x and y from 0 to 1 across the view, z the distance along forward.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = ToLocal(position);
			float halfW, halfH;
			HalfExtents(local.z, out halfW, out halfH);
			if (halfW == 0f || halfH == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / halfW * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfW, halfH;
			HalfExtents(position.z, out halfW, out halfH);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return ToWorld(local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		/// <summary>From the near plane point under the screen point, away from the camera.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}

	/// <summary>No sound is played: it counts as playing from Play until Stop, or until the clip's length has passed (looping: until Stop).</summary>
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_StartTime;
		float m_PausedAt;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || clip == null || !isActiveAndEnabled) return false;
				if (loop) return true;
				float p = Mathf.Abs(pitch);
				if (p == 0f) return true;
				if (Time.time >= m_StartTime + clip.length / p) m_Playing = false;
				return m_Playing;
			}
		}

		public float time
		{
			get
			{
				if (!m_Playing || clip == null) return 0f;
				float t = ((m_Paused ? m_PausedAt : Time.time) - m_StartTime) * Mathf.Abs(pitch);
				return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
		}
	}

	/// <summary>
	/// Nothing is emitted: it counts as playing from Play until Stop, or (not looping) until duration
	/// plus startLifetime has passed. Play, Stop and Clear reach child systems too unless told not to.
	/// </summary>
	public class ParticleSystem : Component
	{
		bool m_Playing;
		float m_StartTime;

		public bool loop { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startDelay { get; set; }

		/// <summary>Seconds one cycle lasts; settable here (read-only in the engine).</summary>
		public float duration { get; set; } = 5f;

		public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || gameObject == null || !gameObject.activeInHierarchy) return false;
				if (!loop && Time.time >= m_StartTime + startDelay + duration + startLifetime) m_Playing = false;
				return m_Playing;
			}
		}

		ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren))
			{
				if (p.m_Playing && p.isPlaying) continue;
				p.m_Playing = true;
				p.m_StartTime = Time.time;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) p.m_Playing = false;
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren) { }
	}
}
