using UnityEngine;

/// <summary>
/// The enemy turn timer shown in a multiplayer battle. BattleManager shows and hides it through
/// the static SetVisible; while none is in the scene that does nothing.
/// </summary>
public class UIMultiplayEnemyTimer : MonoBehaviour
{
	private static UIMultiplayEnemyTimer	s_Instance	= null;

	[SerializeField]
	private GameObject	m_Root	= null;		// 表示のON/OFFをする親

	private void Awake()
	{
		if( s_Instance == null )
		{
			s_Instance = this;
		}
	}

	private void OnDestroy()
	{
		if( s_Instance == this )
		{
			s_Instance = null;
		}
		m_Root = null;
	}

	/// <summary>
	/// The timer is shown in multiplay only.
	/// </summary>
	public static void SetVisible( bool visible )
	{
		if( s_Instance == null )
		{
			return;
		}
		GameObject root = ( s_Instance.m_Root != null ) ? s_Instance.m_Root : s_Instance.gameObject;
		root.SetActive( visible && ResidentManager.IsMultiplay() );
	}
}
