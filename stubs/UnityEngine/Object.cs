// Stand-in for the Unity engine's Object, GameObject and Component: objects, components and their
// look-ups, cloning by Instantiate (references inside the cloned tree point at the clones), and
// destruction at the end of the frame. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		int m_InstanceId = s_NextId++;
		string m_Name;
		internal bool m_Destroyed;
		internal bool m_DontDestroyOnLoad;

		public virtual string name
		{
			get { return m_Name ?? GetType().Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }

		public override int GetHashCode() { return m_InstanceId; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child's tree is marked through its root; Unity acts only on root GameObjects or
			// components on them and warns for others.
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			else if (!ReferenceEquals(target, null)) target.m_DontDestroyOnLoad = true;
		}

		internal virtual void OnDestroyInternal() { m_Destroyed = true; }

		internal Object ShallowClone() { return (Object)MemberwiseClone(); }

		internal void NewIdentity() { m_InstanceId = s_NextId++; m_Destroyed = false; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, null, null, parent); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		Transform m_Transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
			if (components != null)
				foreach (Type t in components) AddComponent(t);
		}

		/// <summary>A clone made by Instantiate: components are set up by the cloner.</summary>
		internal GameObject(GameObject original, bool clone)
		{
			name = original.name;
			tag = original.tag;
			layer = original.layer;
			m_ActiveSelf = original.m_ActiveSelf;
			Engine.Register(this);
		}

		public Transform transform { get { return m_Transform; } internal set { m_Transform = value; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		[Obsolete("use activeSelf / SetActive")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			List<GameObject> affected = new List<GameObject>();
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (wasActive == activeInHierarchy) return;
			CollectTree(this, affected);
			foreach (GameObject go in affected)
			{
				if (value && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (value) mb.Activate();
					else if (mb.enabled) mb.Deactivate();
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(this, tree);
			for (int i = tree.Count - 1; i >= 0; i--) tree[i].SetActive(state);
		}

		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) CollectTree(child.gameObject, list);
		}

		/// <summary>
		/// Any string is compared as is; Unity logs an error and returns false for a tag not
		/// defined in the project.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy) mb.Activate();
			return c;
		}

		internal void AttachClone(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			foreach (Transform child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			// Inactive GameObjects are searched too; Unity returns only components on active
			// GameObjects from this overload.
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				received |= Engine.Invoke(mb, methodName, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.AllGameObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}

		internal override void OnDestroyInternal()
		{
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.OnDestroyInternal();
			foreach (Component c in m_Components.ToArray()) if (!c.m_Destroyed) c.OnDestroyInternal();
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			base.OnDestroyInternal();
			Engine.Unregister(this);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

		public override string name { get { return m_GameObject == null ? base.name : m_GameObject.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }

		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }

		internal override void OnDestroyInternal()
		{
			base.OnDestroyInternal();
			if (m_GameObject != null && !m_GameObject.m_Destroyed) m_GameObject.m_Components.Remove(this);
		}
	}

	/// <summary>Instantiate: copies a tree of objects, then points references inside it at the copies.</summary>
	static class Cloner
	{
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				// A memberwise copy, so arrays, lists and other references in fields are shared
				// with the original; Unity's Instantiate copies serialized data, giving the clone
				// its own serialized collections.
				Object copy = original.ShallowClone();
				copy.NewIdentity();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject rootCopy = CopyTree(root, null, map);
			rootCopy.name = root.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component) Remap(pair.Value, map);
			Transform t = rootCopy.transform;
			if (parent != null) t.SetParent(parent, false);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (Object o in map.Values)
			{
				MonoBehaviour mb = o as MonoBehaviour;
				if (mb != null) behaviours.Add(mb);
			}
			foreach (MonoBehaviour mb in behaviours)
				if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.Activate();
			return map[original];
		}

		static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(go, true);
			map[go] = copy;
			foreach (Component c in go.m_Components)
			{
				if (c.m_Destroyed) continue;
				// MemberwiseClone copies every field, private and non-serialized ones too; Unity
				// copies only serialized fields and leaves the rest at their initial values.
				Component cc = (Component)c.ShallowClone();
				cc.NewIdentity();
				if (cc is MonoBehaviour) ((MonoBehaviour)cc).ResetRuntimeState();
				copy.AttachClone(cc);
				map[c] = cc;
				if (cc is Transform)
				{
					Transform tc = (Transform)cc;
					copy.transform = tc;
					tc.m_Children = new List<Transform>();
					tc.m_Parent = null;
				}
			}
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Transform child in go.transform.m_Children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void Remap(Object target, Dictionary<Object, Object> map)
		{
			// Fields of every access level are remapped, serialized or not; Unity remaps only
			// references held in serialized fields.
			for (Type t = target.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					object v = f.GetValue(target);
					Object o = v as Object;
					if (!ReferenceEquals(o, null))
					{
						Object m;
						if (map.TryGetValue(o, out m)) f.SetValue(target, m);
					}
					else if (v is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++)
						{
							Object e = a.GetValue(i) as Object;
							Object m;
							if (!ReferenceEquals(e, null) && map.TryGetValue(e, out m)) a.SetValue(m, i);
						}
						f.SetValue(target, a);
					}
					else if (v is IList && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						// A serialized list is the clone's own, as an array is, its entries remapped.
						IList list = (IList)Activator.CreateInstance(v.GetType());
						foreach (object item in (IList)v)
						{
							Object e = item as Object;
							Object m;
							list.Add(!ReferenceEquals(e, null) && map.TryGetValue(e, out m) ? m : item);
						}
						f.SetValue(target, list);
					}
				}
			}
		}
	}
}
