using UnityEngine;

/// <summary>
/// One component of type T, found through Instance: the one that woke first, else one found in the
/// scene, else null (callers check for it: a scene's managers exist only in their scene, and the
/// resident ones once ApplicationRTD.SceneManager.LoadResident has made them). Derived classes
/// that override Awake or OnDestroy call the base so the instance is kept and cleared.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T m_Instance;

	public static T Instance
	{
		get
		{
			if( m_Instance == null )
			{
				m_Instance = (T)FindObjectOfType( typeof( T ) );
			}
			return m_Instance;
		}
	}

	public static T GetInstance()
	{
		return Instance;
	}

	protected virtual void Awake()
	{
		if( m_Instance == null )
		{
			m_Instance = this as T;
		}
	}

	protected virtual void OnDestroy()
	{
		if( m_Instance == this )
		{
			m_Instance = null;
		}
	}
}
