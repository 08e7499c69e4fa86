using UnityEngine;

/// <summary>
/// The quest's status displays. The party's (life bar, soul) can be hidden while a panel chain is
/// being linked; CheckPlayerUI and CheckEnemyUI ask for the party's or the target enemy's display
/// to be brought up to date on the next frame.
/// </summary>
public class UIStatusManager : Singleton<UIStatusManager>
{
	/// <summary>Set to refresh the party's life and soul displays on the next frame.</summary>
	[HideInInspector] public bool CheckPlayerUI = false;
	/// <summary>Set to refresh the target enemy's life bar on the next frame.</summary>
	[HideInInspector] public bool CheckEnemyUI = false;

	/// <summary>The party's status objects, shown and hidden together.</summary>
	[SerializeField]
	private GameObject[] m_PlayerUIObjects = null;

	protected override void OnDestroy()
	{
		m_PlayerUIObjects = null;
		base.OnDestroy();
	}

	/// <summary>Shows or hides the party's status; shown again it is refreshed.</summary>
	public void SetPlayerUIEnable( bool enable )
	{
		if( m_PlayerUIObjects != null )
		{
			for( int i = 0; i < m_PlayerUIObjects.Length; ++i )
			{
				if( m_PlayerUIObjects[i] != null )
				{
					m_PlayerUIObjects[i].SetActive( enable );
				}
			}
		}
		if( enable )
		{
			CheckPlayerUI = true;
		}
	}

	void LateUpdate()
	{
		if( CheckPlayerUI )
		{
			CheckPlayerUI = false;
			if( UILifePlayer.Instance != null )
			{
				UILifePlayer.Instance.UpdateLife();
			}
			if( UISoul.Instance != null )
			{
				UISoul.Instance.UpdateSoul();
			}
		}
		if( CheckEnemyUI )
		{
			CheckEnemyUI = false;
			UILifeEnemy lifeUI = Singleton<BattleManager>.Instance.GetTargetEnemyLifeUI();
			if( lifeUI != null )
			{
				lifeUI.UpdateLifeBar();
			}
		}
	}
}
