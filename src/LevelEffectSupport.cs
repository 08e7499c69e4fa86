using UnityEngine;

/// <summary>
/// Put on the map's background and sky objects: their particle effects play while the party is on
/// the field and stop during battles, following the quest's game state.
/// </summary>
public class LevelEffectSupport : MonoBehaviour
{
	private ParticleSystem[] m_Effects = null;

	void Start()
	{
		m_Effects = GetComponentsInChildren<ParticleSystem>( true );
		GameStatusManager.StatusManager status = AppSingleton<GameStatusManager.StatusManager>.Instance;
		status.AddChangeGameStateHandler( GameStatusManager.GameState.GameStateField, OnChangeField );
		status.AddChangeGameStateHandler( GameStatusManager.GameState.GameStateBattle, OnChangeBattle );
		SetPlay( status.CurrentGameState == GameStatusManager.GameState.GameStateField );
	}

	void OnDestroy()
	{
		GameStatusManager.StatusManager status = AppSingleton<GameStatusManager.StatusManager>.Instance;
		status.RemoveChangeGameStateHandler( GameStatusManager.GameState.GameStateField, OnChangeField );
		status.RemoveChangeGameStateHandler( GameStatusManager.GameState.GameStateBattle, OnChangeBattle );
		m_Effects = null;
	}

	private void OnChangeField( GameStatusManager.GameState oldState )
	{
		SetPlay( true );
	}

	private void OnChangeBattle( GameStatusManager.GameState oldState )
	{
		SetPlay( false );
	}

	private void SetPlay( bool play )
	{
		if( m_Effects == null )
		{
			return;
		}
		for( int i = 0; i < m_Effects.Length; ++i )
		{
			if( m_Effects[i] == null )
			{
				continue;
			}
			if( play )
			{
				m_Effects[i].Play();
			}
			else
			{
				m_Effects[i].Stop();
			}
		}
	}
}
