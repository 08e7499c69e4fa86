/*
 * Adapts the shared network event manager to multiplayer quests. Incoming events arrive as a type
 * id plus raw int, byte and string arrays. CreateCommand turns each known type into its MultiEvCmd
 * class and fills it with SetParams. An unknown type is logged and yields null. The manager also
 * sizes the callback table and provides warning and trace log text that uses the event names.
 */
using UnityEngine;
using NetworkLib;
using MultiDefines;
using PhotonDummy;

//------------------------------------------
// クエストホスト/ゲスト共通。通信
//------------------------------------------
public class MultiEventManager : NetEventManagerBase
{
	/// <summary>
	/// A static switch that gates only the per-event trace in OutputLog_ExecEvent. Warnings are
	/// logged regardless.
	/// </summary>
	public static bool m_OutputLog = false;

	// コマンド生成
	protected override NetEventCommandBase CreateCommand( int evType, int[] intData, byte[] byteData=null, string[] strData=null )
	{
		MultiEvCmd    cmdType = (MultiEvCmd)evType;
		NetEventCommandBase cmd = null;

		switch( cmdType ){
			case MultiEvCmd.SEND_HOST_GUEST_SIGNAL:	{ cmd = new MultiEvCmdSendHostGuestSignal(); } break;

			case MultiEvCmd.SYNC_PLAYER_GAME_STATE: { cmd = new MultiEvCmdSyncPlayerGameState(); } break;

			case MultiEvCmd.SYNC_ENEMY_DAMAGE: { cmd = new MultiEvCmdSyncEnemyDamage(); } break;
			case MultiEvCmd.PLAYER_ACTION_HISTORY: { cmd = new MultiEvCmdPlayerActionHistory(); } break;
			case MultiEvCmd.SEND_QUEST_START_INFO: { cmd = new MultiEvCmdSendQuestStartInfo(); } break;
			case MultiEvCmd.SEND_QUEST_RESULT: { cmd = new MultiEvCmdSendQuestResult(); } break;
			case MultiEvCmd.PREPARED_ASSET_BUNDLE: { cmd = new MultiEvCmdPreparedAssetBundle(); } break;
			case MultiEvCmd.SYNC_QUEST_TIME: { cmd = new MultiEvCmdSyncQuestTime(); } break;
			case MultiEvCmd.SEND_CHAT_DATA: { cmd = new MultiEvCmdSendChatData(); } break;
		}

		// The arrays are applied only after a matching class was created. Otherwise null is
		// returned to the caller.
		if( cmd != null ){
			cmd.SetParams( evType, intData, byteData, strData );
		}
		else {
			NetworkUtil.Log( ">>>> MultiEvCmd : " + cmdType + " is not created." );
		}

		return cmd;
	}

	/// <summary>
	/// Uses an as cast, so this returns null if the registered instance is not a MultiEventManager.
	/// </summary>
	public static MultiEventManager GetInstance() { return PhotonSingleton<NetEventManagerBase>.Instance as MultiEventManager; }

	protected override void InitOnAwake(){
		base.InitOnAwake();
	}
	protected override void InitCallbackTable(){ 
		// Room for ten callbacks.
		m_EventCallbacks = new EventCallback[ 10 ];
	}

	protected override void OutputErrorLog_ExecCallback( int cmdType ){
		MultiEvCmd commandType = (MultiEvCmd)cmdType;
		NetworkUtil.LogWarning( ">>>> MultiEventManager : Callback[" + commandType + "] is null." );
	}

	protected override void OutputLog_ExecEvent( int eventType, PhotonMessageInfo info ){
		MultiEvCmd evCmd = (MultiEvCmd)eventType;
		// The sender's name comes from the Photon message info.
		if( m_OutputLog ){ NetworkUtil.Log( ">>>> MultiEventManager.ExecEvent : " + evCmd + " : from " + info.sender.name ); }
	}
}
