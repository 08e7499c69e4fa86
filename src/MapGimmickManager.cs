using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's gimmick objects: a pool of caution markers for the cells enemies are about to strike,
/// the glow effects put under opened exp balls, and the cells a gimmick has opened (restored with a
/// saved quest), on which enemies stand bound to the gimmick.
/// </summary>
public class MapGimmickManager : Singleton<MapGimmickManager>
{
	private const string CAUTION_PANEL_PATH	= "Prefab/Field/CautionPanel";
	private const string EXP_BALL_L_PATH	= "Prefab/ParticleEffects/ef_expball_L";
	private const string EXP_BALL_S_PATH	= "Prefab/ParticleEffects/ef_expball_S";

	private Stack<CautionPanel> m_CautionPool = new Stack<CautionPanel>( 8 );
	private HashSet<int> m_OpenCells = new HashSet<int>();

	protected override void Awake()
	{
		base.Awake();
		if( SaveDataManager.CheckGameRestoreActive() && SaveDataManager.m_GameRestore.m_OpneCellArray != null )
		{
			MasterDataRTD.IntVector2[] cells = SaveDataManager.m_GameRestore.m_OpneCellArray;
			for( int i = 0; i < cells.Length; ++i )
			{
				if( cells[i] != null )
				{
					m_OpenCells.Add( CellKey( cells[i].x, cells[i].y ) );
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		m_CautionPool.Clear();
		m_OpenCells.Clear();
		base.OnDestroy();
	}

	private static int CellKey( int x, int y )
	{
		return ( x << 16 ) ^ ( y & 0xffff );
	}

	/// <summary>True when a gimmick has opened the cell.</summary>
	public bool IsOpenCell( int x, int y )
	{
		return m_OpenCells.Contains( CellKey( x, y ) );
	}

	/// <summary>A caution marker from the pool (a new one when the pool is empty).</summary>
	public CautionPanel PopCautionPanel()
	{
		while( m_CautionPool.Count > 0 )
		{
			CautionPanel pooled = m_CautionPool.Pop();
			if( pooled != null )
			{
				return pooled;
			}
		}
		GameObject obj = Instantiate( AssetLoader.Load( CAUTION_PANEL_PATH ) ) as GameObject;
		CautionPanel caution = obj.GetComponent<CautionPanel>();
		if( caution == null )
		{
			caution = obj.AddComponent<CautionPanel>();
		}
		return caution;
	}

	/// <summary>Gives a marker back to the pool; it finishes fading out where it is.</summary>
	public void PushCautionPanel( CautionPanel caution )
	{
		if( caution != null && !m_CautionPool.Contains( caution ) )
		{
			m_CautionPool.Push( caution );
		}
	}

	/// <summary>A new glow effect for a large opened exp ball.</summary>
	public ParticleSystem PopExpBall_L()
	{
		return CreateEffect( EXP_BALL_L_PATH );
	}

	/// <summary>A new glow effect for a small opened exp ball.</summary>
	public ParticleSystem PopExpBall_S()
	{
		return CreateEffect( EXP_BALL_S_PATH );
	}

	private ParticleSystem CreateEffect( string path )
	{
		GameObject obj = Instantiate( AssetLoader.Load( path ) ) as GameObject;
		ParticleSystem effect = obj.GetComponent<ParticleSystem>();
		if( effect == null )
		{
			effect = obj.AddComponent<ParticleSystem>();
		}
		effect.Play();
		return effect;
	}
}
