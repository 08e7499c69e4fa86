/*
 * Keeps one instance per type T: the first object to wake becomes Instance and runs InitOnAwake,
 * and later ones destroy their own GameObject. OnDestroy calls ReleaseOnDestroy on every instance
 * but clears Instance only for the registered one.
 */
using UnityEngine;

using PhotonDummy;

public abstract class PhotonSingleton<T> : PhotonDummy.MonoBehaviour
	where T : PhotonDummy.MonoBehaviour
{
	protected static T	m_Instance	= null;

    public static T Instance
    {
        get
        {
            return m_Instance;
        }
    }

	private void Awake()
	{
		if ( m_Instance == null )
		{
			m_Instance	= this as T;

			InitOnAwake();
		}
		else
		{
			Destroy( this.gameObject );
		}
	}
	
	private void Start()
	{
		InitOnStart();
	}

	private void OnDestroy()
	{
		ReleaseOnDestroy();

		if ( m_Instance == this as T )
		{
			m_Instance	= null;
		}
	}

	protected virtual void	InitOnAwake()		{}
	protected virtual void	InitOnStart()		{}
	protected virtual void	ReleaseOnDestroy()	{}
}
