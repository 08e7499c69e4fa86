/*
 * Defines the network event commands for multiplayer. Each class stores its event-type id in its
 * constructor. Setup packs the values into the base int, byte and string arrays, and the getters
 * read back fixed positions in the layout that Setup wrote. On receipt,
 * MultiEventManager.CreateCommand picks the class by event type and refills the arrays through
 * SetParams, so sender and receiver must agree on each layout. ToString produces log text.
 */
using UnityEngine;
using System.Linq;
using NetworkLib;
using MultiDefines;
using LitJson;

//------------------------------------------
// クエストホスト/ゲスト共通。通信
//------------------------------------------
public class MultiEvCmdSendHostGuestSignal : NetEventCommandBase
{
	/// <summary>
	/// MultiEventManager uses this type id to choose which class to build for an incoming event.
	/// </summary>
	public MultiEvCmdSendHostGuestSignal() : base() {
		m_EventType = (int)MultiEvCmd.SEND_HOST_GUEST_SIGNAL;
	}

	public void Setup( MultiSignal signal )
	{
		// The enum is sent as an int in slot 0, and GetSignal casts it back.
		m_IntData = new int[] { (int)signal };
	}

	public MultiSignal GetSignal()
	{
		return (MultiSignal)m_IntData[0];
	}
	
	public override string ToString () 
	{
		return "[" + (MultiEvCmd)m_EventType + "] " + GetSignal().ToString();
	}
}


public class MultiEvCmdSyncPlayerGameState : NetEventCommandBase
{
	public MultiEvCmdSyncPlayerGameState() : base() {
		m_EventType = (int)MultiEvCmd.SYNC_PLAYER_GAME_STATE;
	}
	
	public void Setup( PlayerGameState state )
	{
		m_IntData = new int[] { (int)state };
	}
	
	public PlayerGameState GetState()
	{
		return (PlayerGameState)m_IntData[0];
	}
	
	public override string ToString () 
	{
		return "[" + (MultiEvCmd)m_EventType + "] " + GetState();
	}
}

/// <summary>
/// 敵へのダメージの同期
/// </summary>
public class MultiEvCmdSyncEnemyDamage : NetEventCommandBase
{
	public MultiEvCmdSyncEnemyDamage() : base() {
		m_EventType = (int)MultiEvCmd.SYNC_ENEMY_DAMAGE;
	}

	/// <summary>
	/// Int layout is [instance id, damage, current life, damage type, combo count]. Omitting the
	/// last two sends PartyAttack and a combo count of 0.
	/// </summary>
	public void Setup( int instId, int damage, int currentLife, MultiDefines.DamageType damageType=MultiDefines.DamageType.PartyAttack, int comboCount=0 )
	{
		m_IntData = new int[] { instId, damage, currentLife, (int)damageType, comboCount };
	}

	public int GetInstanceId()
	{
		return m_IntData[0];
	}

	public int GetDamage()
	{
		return m_IntData[1];
	}

	public int GetCurrentLife()
	{
		return m_IntData[2];
	}
	
	public MultiDefines.DamageType GetDamageType()
	{
		return (MultiDefines.DamageType)m_IntData[3];
	}

	public int GetComboCount ()
	{
		// Payloads with fewer than five ints are read as a single hit.
		if( m_IntData.Length < 5 ){
			return 1;
		}
		return m_IntData[4];
	}

	public override string ToString () 
	{
		return "[" + (MultiEvCmd)m_EventType + "] enemyId=" + GetInstanceId() + " : damage=" +  GetDamage() + "combo=" + GetComboCount() + ", life=" + GetCurrentLife();
	}
}

public class MultiEvCmdPlayerActionHistory : NetEventCommandBase
{
	public MultiEvCmdPlayerActionHistory() : base() {
		m_EventType = (int)MultiEvCmd.PLAYER_ACTION_HISTORY;
	}
	
	public void Setup( int currentCellX, int currentCellY, byte[] actionHistory )
	{
		// The cell coordinates go in the int slots, and the history array is stored as the byte
		// payload as it is.
		m_IntData = new int[] { currentCellX, currentCellY };
		m_ByteData = actionHistory;
	}
	
	public int GetCurrentCellX()
	{
		return m_IntData[0];
	}
	
	public int GetCurrentCellY()
	{
		return m_IntData[1];
	}
	
	public byte[] GetActionHistory()
	{
		return m_ByteData;
	}
	
	public override string ToString () 
	{
		string str = "[" + (MultiEvCmd)m_EventType + "] (" + GetCurrentCellX() + "," +  GetCurrentCellY() + ") history=";
		int num = m_ByteData.Length;
		for (int i = 0; i < num; ++i){
			str += m_ByteData[i] + " ";
		}
		
		return str;
	}
}
//-----------------------------------------------
public class MultiEvCmdSendQuestStartInfo : NetEventCommandBase
{
	public MultiEvCmdSendQuestStartInfo() : base() {
		m_EventType = (int)MultiEvCmd.SEND_QUEST_START_INFO;
	}
	
	public void	Setup( MultiQuestStartInfo startInfo, int targetActorId )
	{
		// With a null startInfo no string payload is written, and GetData returns null whenever
		// the string array is null or empty.
		if( startInfo != null ){
			string jsonText = JsonMapper.ToJson( startInfo );
			m_StrData = new string[] { jsonText };
		}

		m_IntData = new int[] { targetActorId };
	}

	public int	GetTargetActorId()
	{
		return m_IntData[0];
	}
		
	public MultiQuestStartInfo GetData()
	{
		if( m_StrData == null || m_StrData.Length < 1 ){
			return null;
		}
		
		// Each call deserializes the JSON again, producing a new object.
		MultiQuestStartInfo startInfo = JsonMapper.ToObject<MultiQuestStartInfo>( m_StrData[0] );
		return startInfo;
	}
	
	public override string ToString () 
	{
		return "[" + (MultiEvCmd)m_EventType + "] target=" + GetTargetActorId();
	}
}
//-----------------------------------------------
public class MultiEvCmdSendQuestResult : NetEventCommandBase
{
	public MultiEvCmdSendQuestResult() : base() {
		m_EventType = (int)MultiEvCmd.SEND_QUEST_RESULT;
	}
	
	public void Setup( uint userId,
	                   int userRank,
	                   string userName,
	                   int exp,
	                   int gold,
	                   int killCount,
	                   int multiBattleCount,
	                   uint unitId,
	                   int unitLv,
	                   int unitDx )
	{
		// The uint ids are stored as int, so values above int.MaxValue become negative. In an
		// unchecked context the cast back in GetUserId and GetUnitId restores them, for example
		// 3000000000 becomes -1294967296 and then 3000000000 again.
		m_IntData = new int[]{
			(int)userId, userRank, exp, gold, killCount, multiBattleCount, (int)unitId, unitLv, unitDx
		};
		
		// The user name is the only string and goes in string slot 0.
		m_StrData = new string[]{ userName };
	}
 	
	public uint GetUserId()
	{
		return (uint)m_IntData[0];
	}
	
	public int GetUserRank(){ return m_IntData[1]; }
	public int GetExp(){ return m_IntData[2]; }
	public int GetGold(){ return m_IntData[3]; }
	public int GetKillCount(){ return m_IntData[4]; }
	public int GetMultiBattleCount(){ return m_IntData[5]; }
	public uint GetUnitId(){ return (uint)m_IntData[6]; }
	public int GetUnitLv(){ return m_IntData[7]; }
	public int GetUnitDx(){ return m_IntData[8]; }
	public string GetUserName(){ return m_StrData[0]; }

	public override string ToString () 
	{
		string str = "[" + (MultiEvCmd)m_EventType + "] ";
		// Lists the raw int values first, then the name, without field labels.
		foreach( int value in m_IntData ){
			str += "" + value + " ";
		}
		foreach( string value in m_StrData ){
			str += "" + value + " ";
		}

		return str; 
	}
}
//-----------------------------------------------
// プレイヤーの用意したbundleの情報
public class MultiEvCmdPreparedAssetBundle : NetEventCommandBase
{
	public MultiEvCmdPreparedAssetBundle() : base() {
		m_EventType = (int)MultiEvCmd.PREPARED_ASSET_BUNDLE;
	}
	
	public void	Setup( int actorId )
	{
		m_IntData = new int[] { actorId };
	}

	public int GetActorId()
	{
		return m_IntData[0];
	}

	public override string ToString () 
	{
		return "[" + (MultiEvCmd)m_EventType + "] actorId=" + GetActorId();
	}
}
//-----------------------------------------------
// 制限時間の同期
public class MultiEvCmdSyncQuestTime : NetEventCommandBase
{
	public MultiEvCmdSyncQuestTime() : base() {
		m_EventType = (int)MultiEvCmd.SYNC_QUEST_TIME;
	}
	
	public void	Setup( int time )
	{
		m_IntData = new int[] { time };
	}

	public int GetRestTime()
	{
		return m_IntData[0];
	}

	public override string ToString () 
	{
		// The value is treated as hundredths of a second, so 12345 prints as "123.45".
		return "[" + (MultiEvCmd)m_EventType + "] time=" + (GetRestTime() * 0.01f).ToString( "F2" );
	}
}
//-----------------------------------------------
/// <summary>
/// チャットスタンプ送信コマンド
/// </summary>
public class MultiEvCmdSendChatData : NetEventCommandBase
{
	public MultiEvCmdSendChatData() : base() {
		m_EventType = (int)MultiEvCmd.SEND_CHAT_DATA;
	}
	
	public void	Setup( int stampId )
	{
		m_IntData = new int[] { stampId };
	}

	public int GetStampId()
	{
		return m_IntData[0];
	}

	public override string ToString () 
	{
		// The sender id is read from the base command rather than from this command's payload.
		return "from:" + senderActorId + " stamp:" + GetStampId();
	}
}
