using System.Collections.Generic;

/// <summary>
/// The quest's game state (moving on the field or fighting a battle) and the handlers told when it
/// changes. The state lives in StatusManager, one object for the app's life
/// (AppSingleton&lt;GameStatusManager.StatusManager&gt;).
/// </summary>
public static class GameStatusManager
{
	public enum GameState
	{
		GameStateField,		// フィールド移動中
		GameStateBattle,	// バトル中
	}

	/// <summary>Told the state left when the state it was added for begins.</summary>
	public delegate void ChangeGameStateHandler( GameState oldState );

	public class StatusManager
	{
		private GameState m_CurrentGameState = GameState.GameStateField;
		private Dictionary<GameState, ChangeGameStateHandler> m_Handlers = new Dictionary<GameState, ChangeGameStateHandler>();

		public GameState CurrentGameState
		{
			get { return m_CurrentGameState; }
		}

		public void AddChangeGameStateHandler( GameState state, ChangeGameStateHandler handler )
		{
			ChangeGameStateHandler current;
			m_Handlers.TryGetValue( state, out current );
			m_Handlers[state] = current + handler;
		}

		public void RemoveChangeGameStateHandler( GameState state, ChangeGameStateHandler handler )
		{
			ChangeGameStateHandler current;
			if( m_Handlers.TryGetValue( state, out current ) )
			{
				m_Handlers[state] = current - handler;
			}
		}

		/// <summary>
		/// Moves to a state and, when it differs from the current one, calls the handlers added for
		/// the new state with the state left.
		/// </summary>
		public void ChangeGameState( GameState state )
		{
			if( state == m_CurrentGameState )
			{
				return;
			}
			GameState oldState = m_CurrentGameState;
			m_CurrentGameState = state;

			ChangeGameStateHandler handler;
			if( m_Handlers.TryGetValue( state, out handler ) && handler != null )
			{
				handler( oldState );
			}
		}
	}
}
