/*
 * Singleton holding serialized BGM and SE clip arrays; once the base setup yields an instance,
 * Awake keeps the object across scene loads.
 */
using UnityEngine;

public class AudioClipManager : Singleton<AudioClipManager>
{
	public enum E_BGM_ID
	{
		MAX = 0
	}

	public enum E_SE_ID
	{
		MAX = 0
	}

	[SerializeField]
	private AudioClip[] m_BgmClipList;
	[SerializeField]
	private AudioClip[] m_SeClipList;

	protected override void Awake ()
	{
		base.Awake();
		if( Singleton<AudioClipManager>.Instance != null )
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	protected override void OnDestroy()
	{		
		base.OnDestroy ();
	}
}
