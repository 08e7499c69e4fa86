/*
 * Runs a table-driven state machine where each state index maps to one callback that receives
 * ENTER, UPDATE or EXIT. Setup must be called first to allocate a table of GetTableSize() entries,
 * and AddState fills it. ChangeState runs the old state's EXIT and then the new state's ENTER.
 * Update calls the current callback's UPDATE on each call. StateMachine_Int uses the state value
 * itself as the index.
 */
using System;

/// <summary>
/// ステートマシンの基底クラス.
/// 外部からは直接、このクラスを生成しない
/// </summary>
public abstract class StateMachineBase< T > where T: struct
{
	private		StateMachineDef.Function[]	m_StateTable;

	private		bool						m_OutputStateLog;
	/// <summary>
	/// Starts as default(T), so the first change away from it runs that state's EXIT if a callback
	/// is registered.
	/// </summary>
	private		T							m_CurrentState;
	private		StateMachineDef.Function	m_CurrentFunc;
	private		int							m_TableSize;

	public bool outputStateLog
	{
		get { return m_OutputStateLog; }
		set { m_OutputStateLog = value; }
	}

	public T currentState
	{
		get { return m_CurrentState; }
	}


	protected abstract int GetTableSize();
	protected abstract int GetIndex( T value );

	~StateMachineBase()
	{
		Release();
	}

	public void Release()
	{
		ReleaseStateTable();
	}

	private void ReleaseStateTable()
	{
		if( m_StateTable != null )
		{
			int tableLen	= m_StateTable.Length;
            for( int idx = 0; idx < tableLen; idx++ )
			{
				m_StateTable[ idx ] = null;
			}
			m_StateTable	= null;
		}
	}

	//各ステートに対するフラグテーブルを作成する場合はこの関数から
	//AddStateを呼びます
	public void Setup()
	{
		ReleaseStateTable();

		int tableLen	= GetTableSize();
		m_StateTable	= new StateMachineDef.Function[ tableLen ];

		m_CurrentFunc	= null;
	}

	//フラグテーブルへの登録

	public void AddState( T stateId, StateMachineDef.Function func )
	{
		if ( m_StateTable == null )
		{
			LogError( ">>>> StateMachine.AddState : m_StateTable is null." );
			return;
		}

		int idx	= GetIndex( stateId );
		// A second AddState for the same state replaces the earlier callback.
		m_StateTable[ idx ]	= func;
	}

	//毎フレームの更新処理
	public void Update()
	{
		if( m_CurrentFunc != null )
		{
			m_CurrentFunc( StateMachineDef.Phase.UPDATE );
		}
	}

	//ステートを変更
	public void ChangeState( T nextState, bool forceChange=false )
	{
		// Repeating the current state is ignored unless forced; a forced repeat runs EXIT and then
		// ENTER on the same callback.
		if( forceChange == false && m_CurrentState.Equals( nextState ) == true )
		{
			return;
		}

		if( m_OutputStateLog == true )
		{
			Log( ">>>> ChangeState : EXIT : " + m_CurrentState );
		}

		int currentIndex = GetIndex( m_CurrentState );
		if( m_StateTable[ currentIndex ] != null )
		{
			StateMachineDef.Function function = m_StateTable[ currentIndex ];
			if( function != null )
			{
				function( StateMachineDef.Phase.EXIT );
			}
		}

		if( m_OutputStateLog == true )
		{
			Log( ">>>> ChangeState : ENTER : " + nextState );
		}

		int nextIndex = GetIndex( nextState );
		if( m_StateTable[ nextIndex ] != null )
		{
			StateMachineDef.Function function = m_StateTable[ nextIndex ];
			if( function != null )
			{
				function( StateMachineDef.Phase.ENTER );
			}
		}

		// Set after ENTER, so during the ENTER callback currentState still reports the old state.
		m_CurrentState		= nextState;
		m_CurrentFunc		= m_StateTable[ nextIndex ];
	}


	private void Log( string str, params object[] args )
	{
	}
	private void LogWarning( string str, params object[] args )
	{
	}
	private void LogError( string str, params object[] args )
	{
	}
}

public class StateMachine_Int : StateMachineBase< int >
{
	private int		m_StateTableSize;

	public StateMachine_Int( int tableSize )
	{
		m_StateTableSize	= tableSize;
	}

	protected override int GetTableSize()
	{
		return m_StateTableSize;
	}
	protected override int GetIndex( int value )
	{
		// Example: with tableSize 3, only states 0 to 2 fit in the table; any other value falls
		// outside it.
		return value;
	}
}
