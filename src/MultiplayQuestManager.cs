using UnityEngine;
using System.Collections.Generic;
using NetworkLib;

/// <summary>
/// The multiplayer side of a quest: the players in the quest room, the snapshot a late joiner is
/// sent (here the exp balls players' footprints leave) and sending enemy damage to the others.
/// While no one has joined, as in single play or offline, the player list is empty and the local
/// player counts as not battling.
/// </summary>
public class MultiplayQuestManager : Singleton<MultiplayQuestManager>
{
	private List<MultiPlayerData>	m_JoinedPlayers		= new List<MultiPlayerData>( MultiDefines.Constants.PLAYER_MAX );	// 部屋にいるプレイヤー(自分を含む)
	private MultiQuestStartInfo		m_QuestStartInfo	= null;		// 途中参加者に送るクエスト状況

	private static MasterDataRTD.EnemyArrange	s_FootPrintExpBall	= null;

	public List<MultiPlayerData> joinedPlayers
	{
		get { return m_JoinedPlayers; }
	}

	/// <summary>
	/// The exp ball a player's footprint leaves on a cell: the first enemy of the enemy unit master
	/// whose type is FOOTPRINT_EXP_BALL, or null while the master has none.
	/// </summary>
	public static MasterDataRTD.EnemyArrange footPrintExpBall
	{
		get
		{
			if( s_FootPrintExpBall == null && ClientData.m_EnemyUnitMaster != null )
			{
				foreach( MasterDataRTD.EnemyUnitMaster master in ClientData.m_EnemyUnitMaster )
				{
					if( master == null || master.type != (int)EnemyData.ENEMY_TYPE.FOOTPRINT_EXP_BALL )
					{
						continue;
					}
					MasterDataRTD.EnemyArrange arrange = new MasterDataRTD.EnemyArrange();
					arrange.enemy_id	= master.id;
					arrange.lv_min		= 1;
					arrange.lv_max		= 1;
					arrange.enemyData	= ClientData.GetEnemyData( master.id );
					s_FootPrintExpBall	= arrange;
					break;
				}
			}
			return s_FootPrintExpBall;
		}
	}

	protected override void OnDestroy()
	{
		foreach( MultiPlayerData player in m_JoinedPlayers )
		{
			if( player != null )
			{
				player.Release();
			}
		}
		m_JoinedPlayers.Clear();
		m_QuestStartInfo	= null;
		s_FootPrintExpBall	= null;

		base.OnDestroy();
	}

	/// <summary>
	/// Reads the existing manager only, so single play does not make one just to ask.
	/// </summary>
	public static bool IsLocalPlayerBattling()
	{
		if( m_Instance == null )
		{
			return false;
		}
		MultiPlayerData localPlayer = m_Instance.GetLocalPlayer();
		return ( localPlayer != null && localPlayer.isBattle );
	}

	/// <summary>
	/// The player with this actor id, or null when no such player is in the room.
	/// </summary>
	public MultiPlayerData GetPlayer( int actorId )
	{
		foreach( MultiPlayerData player in m_JoinedPlayers )
		{
			if( player != null && player.actorId == actorId )
			{
				return player;
			}
		}
		return null;
	}

	private MultiPlayerData GetLocalPlayer()
	{
		foreach( MultiPlayerData player in m_JoinedPlayers )
		{
			if( player != null && player.isMine )
			{
				return player;
			}
		}
		return null;
	}

	/// <summary>
	/// An unknown actor gets the first player colour.
	/// </summary>
	public Color GetPlayerColorDmgEft( int actorId )
	{
		MultiPlayerData player = GetPlayer( actorId );
		if( player == null )
		{
			return MultiDefines.Constants.PLAYER_COLOR_DMG_EFT[0];
		}
		return player.GetPlayerColorDmgEft();
	}

	/// <summary>
	/// Players in the room who play the quest, not those still waiting to join.
	/// </summary>
	public int JoinPlayerNumInQuest()
	{
		int count = 0;
		foreach( MultiPlayerData player in m_JoinedPlayers )
		{
			if( player != null && player.isPlayQuest )
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Marks an exp ball on the cell in the late joiner's snapshot. Made to the level's size on
	/// first use; cells outside the level are ignored.
	/// </summary>
	public void SetExpBallToQuestStartInfo( int cellX, int cellY )
	{
		LevelCellManager cellManager = LevelCellManager.Instance;
		if( cellManager == null )
		{
			return;
		}
		if( m_QuestStartInfo == null )
		{
			m_QuestStartInfo = new MultiQuestStartInfo();
		}
		if( m_QuestStartInfo.m_ExpBalls == null )
		{
			m_QuestStartInfo.InitExpBalls( cellManager.SizeX, cellManager.SizeY );
		}
		if( IsInStartInfo( cellX, cellY ) == false )
		{
			return;
		}
		m_QuestStartInfo.SetExpBall( cellX, cellY );
	}

	public bool IsExistExpBall( int cellX, int cellY )
	{
		if( IsInStartInfo( cellX, cellY ) == false )
		{
			return false;
		}
		return m_QuestStartInfo.IsExistExpBall( cellX, cellY );
	}

	private bool IsInStartInfo( int cellX, int cellY )
	{
		if( m_QuestStartInfo == null || m_QuestStartInfo.m_ExpBalls == null )
		{
			return false;
		}
		return ( 0 <= cellX && cellX < m_QuestStartInfo.m_SizeX && 0 <= cellY && cellY < m_QuestStartInfo.m_SizeY );
	}

	/// <summary>
	/// Tells the other players of damage dealt to an enemy. Without an event manager, or offline,
	/// nothing is sent.
	/// </summary>
	public void RequestEvent_SyncEnemyDamage( int instId, int damage, int currentLife, MultiDefines.DamageType damageType )
	{
		MultiEventManager eventManager = MultiEventManager.GetInstance();
		if( eventManager == null )
		{
			return;
		}
		MultiEvCmdSyncEnemyDamage command = new MultiEvCmdSyncEnemyDamage();
		command.Setup( instId, damage, currentLife, damageType );
		eventManager.RequestEvent( SendTarget.Others, command );
	}
}
