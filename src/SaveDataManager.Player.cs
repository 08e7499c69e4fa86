using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's part of the save data: the units' NEW and favourite flags, kept in the shared
/// preferences (UNIT_NEW_FLAG: the ids of the NEW units, comma separated; UNIT_FAVORITE_&lt;id&gt;), and
/// what is taken from and given back to ClientData: the last world map, the enemies of the last quest
/// ordered and the login bonus values. Load gives back the world map and (when none is held) the
/// enemies; LoadLoginBonus gives back the login bonus.
/// </summary>
public static partial class SaveDataManager
{
	private const string	PREFS_UNIT_NEW_FLAG		= "UNIT_NEW_FLAG";
	private const string	PREFS_UNIT_FAVORITE		= "UNIT_FAVORITE_";

	public static List<MasterDataRTD.UnitFlag>	m_PlayerUnitNewFlag = new List<MasterDataRTD.UnitFlag>();

	static partial void LoadPlayerUnitFlag()
	{
		m_PlayerUnitNewFlag = new List<MasterDataRTD.UnitFlag>();
		string[] ids = PlayerPrefs.GetString( PREFS_UNIT_NEW_FLAG, string.Empty ).Split( ',' );
		for( int i = 0; i < ids.Length; ++i )
		{
			ulong id = 0;
			if( ulong.TryParse( ids[i], out id ) )
			{
				m_PlayerUnitNewFlag.Add( new MasterDataRTD.UnitFlag( id, true ) );
			}
		}
	}

	static partial void ApplyToClientData()
	{
		if( s_Data.last_world_id != 0 )
		{
			ClientData.m_QuestWorldID = s_Data.last_world_id;
		}
		if( ClientData.m_LastGetEnemyInfo == null )
		{
			ClientData.m_LastGetEnemyInfo = s_Data.last_enemy_info;
		}
	}

	//*******************************************
	// ユニットのNEW・お気に入りフラグ(プリファレンス)
	//***************************
	public static bool GetPlayerUnitNewFlag( ulong instanceId )
	{
		if( m_PlayerUnitNewFlag == null )
		{
			return false;
		}
		for( int i = 0; i < m_PlayerUnitNewFlag.Count; ++i )
		{
			if( m_PlayerUnitNewFlag[i] != null && m_PlayerUnitNewFlag[i].instance_id == instanceId )
			{
				return m_PlayerUnitNewFlag[i].flag;
			}
		}
		return false;
	}

	/// <summary>
	/// Drops the unit's NEW flag; the caller commits the preferences.
	/// </summary>
	public static void DeletePlayerUnitNewFlag( ulong instanceId )
	{
		if( m_PlayerUnitNewFlag == null )
		{
			return;
		}
		int removed = m_PlayerUnitNewFlag.RemoveAll( delegate( MasterDataRTD.UnitFlag f ) { return f == null || f.instance_id == instanceId; } );
		if( removed > 0 )
		{
			SavePlayerUnitNewFlag( false );
		}
	}

	/// <summary>
	/// Puts the NEW flags into the preferences (the ids of the set ones, comma separated), and with
	/// commit writes them out.
	/// </summary>
	public static void SavePlayerUnitNewFlag( bool commit )
	{
		System.Text.StringBuilder ids = new System.Text.StringBuilder();
		if( m_PlayerUnitNewFlag != null )
		{
			for( int i = 0; i < m_PlayerUnitNewFlag.Count; ++i )
			{
				if( m_PlayerUnitNewFlag[i] == null || !m_PlayerUnitNewFlag[i].flag )
				{
					continue;
				}
				if( ids.Length > 0 )
				{
					ids.Append( ',' );
				}
				ids.Append( m_PlayerUnitNewFlag[i].instance_id );
			}
		}
		PlayerPrefs.SetString( PREFS_UNIT_NEW_FLAG, ids.ToString() );
		if( commit )
		{
			MySharedPreferencesCall.Commit();
		}
	}

	/// <summary>
	/// Drops the unit's favourite flag from the preferences; the caller commits them.
	/// </summary>
	public static void RemovePlayerUnitFavoriteFlag( ulong instanceId )
	{
		PlayerPrefs.DeleteKey( PREFS_UNIT_FAVORITE + instanceId.ToString() );
	}

	//*******************************************
	// ClientData
	//***************************
	/// <summary>
	/// Keeps ClientData's world map as the last one; with write the file is written at once.
	/// </summary>
	public static void SaveLastWorldMap( bool write )
	{
		s_Data.last_world_id = ClientData.m_QuestWorldID;
		if( write )
		{
			WriteSaveFile();
		}
	}

	public static void SaveLastEnemyInfo()
	{
		s_Data.last_enemy_info = ClientData.m_LastGetEnemyInfo;
		WriteSaveFile();
	}

	/// <summary>
	/// Gives back the last login bonus check time and the login bonus values.
	/// </summary>
	public static void LoadLoginBonus()
	{
		m_LoginBonusChkTime = new DateTime( s_Data.login_bonus_time );
		ClientData.m_ExtLife		= ToSeqLoginBonus( s_Data.ext_life );
		ClientData.m_ExtAttack		= ToSeqLoginBonus( s_Data.ext_attack );
		ClientData.m_ExtHeal		= ToSeqLoginBonus( s_Data.ext_heal );
		ClientData.m_ExtFriendPt	= ToSeqLoginBonus( s_Data.ext_friend_pt );
	}

	public static void SaveLoginBonusParam()
	{
		s_Data.ext_life			= ToBonusParam( ClientData.m_ExtLife );
		s_Data.ext_attack		= ToBonusParam( ClientData.m_ExtAttack );
		s_Data.ext_heal			= ToBonusParam( ClientData.m_ExtHeal );
		s_Data.ext_friend_pt	= ToBonusParam( ClientData.m_ExtFriendPt );
		WriteSaveFile();
	}

	private static ClientData.SeqLoginBonus ToSeqLoginBonus( BonusParam param )
	{
		ClientData.SeqLoginBonus bonus = new ClientData.SeqLoginBonus();
		bonus.InitPram();
		if( param != null )
		{
			bonus.fix = param.fix;
			bonus.rate = param.rate;
		}
		return bonus;
	}

	private static BonusParam ToBonusParam( ClientData.SeqLoginBonus bonus )
	{
		BonusParam param = new BonusParam();
		param.fix = bonus.fix;
		param.rate = bonus.rate;
		return param;
	}
}
