using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

using UnityEngine;
using CommunicationRTD;
using MasterDataRTD;

/// <summary>
/// Talks to the game server. Each request kind is a coroutine that waits its turn (one sequence at
/// a time, m_SeqEnd), builds its request as JSON in the form field "request", posts it with the
/// session cookie, waits with a time-out, unpacks the gzip answer (JSON, or MessagePack when the
/// answer says so) and hands the result to ClientData, SaveDataManager or the caller's fields.
/// The server's host comes from the GAME_SERVER setting (an environment variable, "host:port").
/// Callers poll IsEnd and read m_LastError (GetReturnCode).
/// </summary>
public partial class ComManager
{
	/// <summary>
	/// A step of Coroutine_Download. MASTER is 0, so a new COMQ[1] downloads the masters only.
	/// </summary>
	public enum COMQ
	{
		MASTER = 0,				// マスターのダウンロード
		SESSION,				// 認証し直す
		UNIT,					// ユニット
		FRIEND,					// フレンド
		PRESENT,				// プレゼント
		SEND_FLAGS,				// エリア・フィールドの新着フラグ送信
		SEND_FAVORITE,			// お気に入りの変更送信
		SEND_QUESTNEWFLAGS,		// クエストの新着フラグ送信
	}

	/// <summary>The name of the setting (environment variable) that holds the server's host.</summary>
	public const string SETTING_GAME_SERVER = "GAME_SERVER";
	/// <summary>Where the server is looked for when the setting is not given: this machine.</summary>
	public const string DEFAULT_GAME_SERVER = "127.0.0.1:18080";
	/// <summary>The cookie that carries the session.</summary>
	public const string SESSION_COOKIE = "RTDSESSID";

	private const string	CONTENT_TYPE_KEY		= "CONTENT-TYPE";
	private const string	CONTENT_TYPE_MSGPACK	= "application/x-msgpack";
	private const bool		GET_LEVEL_DATA_USE_JSON	= true;		// レベルデータはJSONで受け取る
	private const float		DELAY_DIALOG_TIME		= 1.0f;		// 通信中ダイアログを出すまでの秒数(実時間)

	/// <summary>
	/// The masters the main menu keeps up to date: downloaded by COMQ.MASTER and sent as hashes
	/// with a challenge reward claim. The multiplay and tree masters are fetched in their scenes.
	/// </summary>
	private static readonly MASTERDB[] MDB_HASHES_CHECK_DL_MAIN_MENU = new MASTERDB[] {
		MASTERDB.USER_RANK_MASTER,
		MASTERDB.UNIT_MASTER,
		MASTERDB.PARTY_SKILL_MASTER,
		MASTERDB.PARTY_SKILL_RANK_MASTER,
		MASTERDB.ACTIVE_SKILL_MASTER,
		MASTERDB.ACTIVE_SKILL_RANK_MASTER,
		MASTERDB.ENEMY_UNIT_MASTER,
		MASTERDB.QUEST_MASTER,
		MASTERDB.LOGIN_BONUS_MASTER,
		MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,
		MASTERDB.GLOBAL_PARAM_MASTER,
		MASTERDB.QUEST_CHALLENGE_MASTER,
		MASTERDB.QUEST_CHALLENGE_REWARD_MASTER,
		MASTERDB.SP_EVENT_MASTER,
		MASTERDB.PANEL_SKILL_MASTER,
		MASTERDB.PANEL_SKILL_RANK_MASTER,
		MASTERDB.ACCESSORY_MASTER,
		MASTERDB.LIMIT_SKILL_MASTER,
		MASTERDB.LIMIT_SKILL_RANK_MASTER,
		MASTERDB.TALK_DIALOG_MASTER,
		MASTERDB.QUEST_AREA_MASTER,
		MASTERDB.QUEST_FIELD_MASTER,
		MASTERDB.QUEST_WORLD_MASTER,
		MASTERDB.GACHA_ITEM_MASTER,
		MASTERDB.MAP_EVENT_MASTER,
		MASTERDB.MAIN_ASSET_BUNDLE_MASTER,
		MASTERDB.QUEST_ASSET_BUNDLE_MASTER,
		MASTERDB.SHOP_PRODUCT_MASTER_ANDROID,
	};

	//****************************************
	// 呼び出し側が読む結果
	//****************************************
	public static PROC_CODE		m_LastError			= PROC_CODE.OK;		// 最後の通信の結果
	public static string		m_ErrorMsg			= null;				// サーバーのエラーメッセージ
	public static string		m_Result			= null;				// マスターの応答(JSON)
	public static string		m_MovePassword		= null;				// the password MakePassword got, for moving the save
	public static byte[]		m_ResultBytes		= null;				// マスターの応答(MessagePack)
	public static bool[]		m_MasterHash		= null;				// ハッシュ確認: マスター毎の更新有無
	public static bool			m_DelayDialogLock	= false;			// trueの間は通信中ダイアログを出さない
	public static DateTime		m_ProductListTime	= DateTime.MinValue;	// 商品一覧を取った時のサーバー時刻(UTC)

	public bool		m_CoroutineDownloadEnd	= true;		// Coroutine_Downloadが終わったか
	public int		m_RetryLimit			= 3;		// 1回のシーケンスで送る回数

	//****************************************
	// 通信の状態
	//****************************************
	private static bool				m_SeqEnd				= true;
	private static int				RetryCount				= 0;
	private static string			m_Token					= null;		// リクエストトークン(シーケンス毎)
	private static string			m_AuthToken				= null;		// 認証用トークン
	private static string			m_SessionID				= null;
	private static DateTime			m_LastAuthorizeTime		= DateTime.MinValue;
	private static string			m_Address				= null;
	private static string			m_LastPHP				= null;		// 実行中のシーケンスのAPI
	private static string			m_CurrentPHP			= null;		// 送信中のAPI(認証を含む)
	private static string			m_ReqJson				= null;
	private static Action			m_CreateRequestJsonFunc	= null;
	private static string			m_DelayDialogText		= null;
	private static string			m_DisplayErrorCode		= string.Empty;
	private static ResponseAuthUser	m_Response				= new ResponseAuthUser();
	private static int				s_LoginRealTime			= 0;		// ログイン応答時の起動からの秒数

	// 各リクエストの引数(ビルダーは再送の度に読む)
	private static bool					m_MasterHashOnly		= false;
	private static int					m_MasterID				= 0;
	private static string				m_MasterHashCode		= "0";
	private static MASTERDB[]			m_tempMasters			= null;
	private static LevelDataMaster		m_LevelDataMasterTmp	= null;
	private static bool					m_LevelMasterStatic		= false;
	private static int					m_QuestID				= 0;
	private static int					m_ChallengeID			= 0;
	private static int					s_UserID				= 0;
	private static string				s_Pass					= null;
	private static string				m_ChangeUserName		= null;
	private static string				m_PlayerName			= null;
	private static int					m_FirstUnitNo			= 0;

	private static Dialog	s_DelayDialog		= null;
	private static bool		s_DelayDialogOn		= false;
	private static float	s_DelayDialogStart	= 0f;

	private static readonly MsgPack.ObjectPacker s_Packer = new MsgPack.ObjectPacker();

	private bool	isTimeOut			= false;
	private int		m_CurMDBLoadCount	= 0;
	private int		m_MaxMDBLoadCount	= 0;

	public int getCurMDBLoadCount { get { return m_CurMDBLoadCount; } }
	public int getMaxMDBLoadCount { get { return m_MaxMDBLoadCount; } }

	/// <summary>
	/// The server's host as the setting gives it ("host:port", or a whole "scheme://host:port").
	/// </summary>
	public static string HostName
	{
		get
		{
			string host = Environment.GetEnvironmentVariable( SETTING_GAME_SERVER );
			if( string.IsNullOrEmpty( host ) ){
				host = DEFAULT_GAME_SERVER;
			}
			return host.Trim().TrimEnd( '/' );
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The sequences outlive the scenes that start them.
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{
		// The connecting notice shows only when a request takes a while, and never while locked.
		if( s_DelayDialogOn && s_DelayDialog == null && !m_DelayDialogLock && Time.realtimeSinceStartup - s_DelayDialogStart >= DELAY_DIALOG_TIME ){
			s_DelayDialog = Dialog.OpenConnecting();
			if( !string.IsNullOrEmpty( m_DelayDialogText ) ){
				s_DelayDialog.SetMainMessage( m_DelayDialogText );
			}
		}
	}

	//****************************************
	// 状態
	//****************************************
	/// <summary>True when no sequence is running.</summary>
	public static bool IsEnd()
	{
		return m_SeqEnd;
	}

	public static PROC_CODE GetReturnCode()
	{
		return m_LastError;
	}

	/// <summary>
	/// Seconds from the app's start to the last login answer (the server time of login is then).
	/// </summary>
	public int GetPassedSecond_from_AppStart()
	{
		return s_LoginRealTime;
	}

	/// <summary>A new request token: retries of one sequence send the same one.</summary>
	public static void CreateAPIToken()
	{
		m_Token = Guid.NewGuid().ToString( "N" );
	}

	public static void SetSessionID( string sessionID )
	{
		if( !string.IsNullOrEmpty( sessionID ) ){
			m_SessionID = sessionID;
		}
	}

	/// <summary>Takes the session from the answer's RTDSESSID cookie, when it sets one.</summary>
	public static void SetSessionID( WWW www )
	{
		if( www == null ){
			return;
		}
		string cookie;
		if( !www.responseHeaders.TryGetValue( "SET-COOKIE", out cookie ) || cookie == null ){
			return;
		}
		string key = SESSION_COOKIE + "=";
		int i = cookie.IndexOf( key, StringComparison.Ordinal );
		if( i < 0 ){
			return;
		}
		int start = i + key.Length;
		int end = cookie.IndexOfAny( new char[] { ';', ',' }, start );
		SetSessionID( end < 0 ? cookie.Substring( start ) : cookie.Substring( start, end - start ) );
	}

	private static string ServerURL()
	{
		string host = HostName;
		return host.Contains( "://" ) ? host : "http://" + host;
	}

	/// <summary>The address of a request kind; the sequence runs for it.</summary>
	public static void SetAddress( string php )
	{
		m_Address = ServerURL() + php;
		m_LastPHP = php;
		m_CurrentPHP = php;
	}

	/// <summary>
	/// The address of a request sent on the secure channel (authorization, user creation) inside
	/// a sequence of another kind. A server given without a scheme takes it on the same one.
	/// </summary>
	public static void SetAddressSSL( string php )
	{
		m_Address = ServerURL() + php;
		m_CurrentPHP = php;
	}

	private static void SetDelayDialog( bool on )
	{
		s_DelayDialogOn = on;
		if( on ){
			s_DelayDialogStart = Time.realtimeSinceStartup;
		}
		else if( s_DelayDialog != null ){
			s_DelayDialog.Close();
			s_DelayDialog = null;
		}
	}

	/// <summary>
	/// Waits for a request, at most waitTime seconds of real time; isTimeOut tells which ended it.
	/// A request that could not be made counts as timed out.
	/// </summary>
	public IEnumerator CheckTimeOut( WWW www, float waitTime )
	{
		isTimeOut = false;
		if( www == null ){
			isTimeOut = true;
			yield break;
		}
		float start = Time.realtimeSinceStartup;
		while( !www.isDone ){
			if( Time.realtimeSinceStartup - start >= waitTime ){
				isTimeOut = true;
				www.Dispose();
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>A plain GET of an outside address, waited on like a server request.</summary>
	public IEnumerator AccessURL( string url, float waitTime )
	{
		WWW www = new WWW( url );
		yield return StartCoroutine( CheckTimeOut( www, waitTime ) );
		if( isTimeOut || www.error != null ){
			Debug.LogWarning( "ComManager: " + url + ": " + ( isTimeOut ? "time out" : www.error ) );
		}
	}

	//****************************************
	// 応答の読み込み
	//****************************************
	/// <summary>A transfer that gave no readable answer: sent again after a new authorization.</summary>
	private static void FailTransfer( string error )
	{
		Debug.LogWarning( "ComManager: " + m_CurrentPHP + ": " + error );
		m_LastError = PROC_CODE.RETRY;
		m_DisplayErrorCode = string.Empty + COM_RESULT.CLIENT_ERROR;
	}

	private static void SetResultCode( ResponseResultCode head )
	{
		m_LastError = Enum.IsDefined( typeof( PROC_CODE ), head.code ) ? (PROC_CODE)head.code : PROC_CODE.ERROR;
		m_ErrorMsg = head.error_msg;
		m_DisplayErrorCode = head.code.ToString();
		SetSessionID( head.session_id );
	}

	/// <summary>Reads a JSON answer (or the error text of a failed transfer).</summary>
	private static void ChangeReturnValue( string text, string error )
	{
		ReadAnswer( error, () => JsonMapper.ToObject<ResponseResultCode>( text ), () => ReceiveJson( m_CurrentPHP, text ) );
	}

	/// <summary>Reads a MessagePack answer (or the body of a failed transfer).</summary>
	private static void ChangeReturnValue( byte[] bytes, string error )
	{
		ReadAnswer( error, () => s_Packer.Unpack<ResponseResultCode>( bytes ), () => ReceiveMsgPack( m_CurrentPHP, bytes ) );
	}

	/// <summary>Takes the result code from the answer's head, then, on OK, the answer itself.</summary>
	private static void ReadAnswer( string error, Func<ResponseResultCode> readHead, Action receive )
	{
		m_ErrorMsg = null;
		if( error != null ){
			FailTransfer( error );
			return;
		}
		ResponseResultCode head = null;
		try{
			head = readHead();
		}catch( Exception e ){
			FailTransfer( e.Message );
			return;
		}
		if( head == null ){
			FailTransfer( "empty answer" );
			return;
		}
		SetResultCode( head );
		if( m_LastError != PROC_CODE.OK ){
			return;
		}
		try{
			receive();
		}catch( Exception e ){
			FailTransfer( e.Message );
		}
	}

	private static void ReceiveMsgPack( string php, byte[] bytes )
	{
		switch( php ){
		case PHP.ADRS_GET_MASTER:
			if( m_MasterHashOnly ){
				m_MasterHash = s_Packer.Unpack<ResponseGetMaster_Hash>( bytes ).GetMasterChangedFlag();
			}
			else{
				m_ResultBytes = bytes;
			}
			break;
		case PHP.ADRS_GET_LEVEL_DATA_MASTER:
			m_LevelDataMasterTmp = s_Packer.Unpack<ResponseGetLevelDataMaster>( bytes ).result;
			break;
		default:
			Debug.LogWarning( "ComManager: " + php + " answered in MessagePack, which it does not use" );
			break;
		}
	}

	/// <summary>Hands a successful answer's result to where the game keeps it.</summary>
	private static void ReceiveJson( string php, string json )
	{
		DateTime now = ClientData.GetNowTime();
		switch( php ){
		case PHP.ADRS_AUTH_USER:
			m_Response = JsonMapper.ToObject<ResponseAuthUser>( json );
			m_LastAuthorizeTime = now;
			break;

		case PHP.ADRS_CREATE_USER:
			{
				ResponseCreateUser res = JsonMapper.ToObject<ResponseCreateUser>( json );
				if( res.result != null ){
					ClientData.CopyComPlayerData( now, res.result );
				}
				ClientData.m_CreateUserTime = res.create_date;
			}
			break;

		case PHP.ADRS_LOGIN:
			ClientData.m_PlayerLogin = JsonMapper.ToObject<ResponseLogin>( json ).result;
			ClientData.m_PlayerLoginTime = now;
			if( ClientData.m_ComPlayerData != null && ClientData.m_PlayerLogin != null ){
				ClientData.m_ComPlayerData.login_days = ClientData.m_PlayerLogin.login_days;
				ClientData.m_ComPlayerData.sequence_login_days = ClientData.m_PlayerLogin.sequence_login_days;
			}
			s_LoginRealTime = (int)Time.realtimeSinceStartup;
			break;

		case PHP.ADRS_GET_MASTER:
			if( m_MasterHashOnly ){
				m_MasterHash = JsonMapper.ToObject<ResponseGetMaster_Hash>( json ).GetMasterChangedFlag();
			}
			else{
				m_Result = json;
			}
			break;

		case PHP.ADRS_GET_LEVEL_DATA_MASTER:
			m_LevelDataMasterTmp = JsonMapper.ToObject<ResponseGetLevelDataMaster>( json ).result;
			break;

		case PHP.ADRS_GET_UNITS:
			ApplyUnits( JsonMapper.ToObject<ResponseGetUnits>( json ).result, now );
			break;

		case PHP.ADRS_GET_FRIENDS:
			{
				FriendData[] friends = JsonMapper.ToObject<ResponseGetFriends>( json ).result;
				ClientData.CopyFriendData( now, friends ?? new FriendData[0] );
			}
			break;

		case PHP.ADRS_GET_PRESENTS:
			{
				PresentData[] presents = JsonMapper.ToObject<ResponseGetPresents>( json ).result;
				ClientData.CopyPresentData( now, presents ?? new PresentData[0] );
			}
			break;

		case PHP.ADRS_SEARCH_FRIEND:
			ClientData.m_SearchedFriend = JsonMapper.ToObject<ResponseSearchFriend>( json ).result;
			break;

		case PHP.ADRS_GET_MAP_EVENT_REWARD:
			ClientData.m_MapEventCount = JsonMapper.ToObject<ResponseGetMapEventReward>( json ).result;
			break;

		case PHP.ADRS_ORDER_QUEST:
			{
				ResponseOrderQuest res = JsonMapper.ToObject<ResponseOrderQuest>( json );
				ClientData.m_LastGetEnemyInfo = res.result.enemy_info ?? new EnemyInfo[0];
				CopyPlayer( res.result.player, now );
			}
			break;

		case PHP.ADRS_CLEAR_QUEST:
			{
				ResponseClearQuest3 res = JsonMapper.ToObject<ResponseClearQuest3>( json );
				ClientData.QuestResultData result = new ClientData.QuestResultData();
				result.m_QuestID = ClientData.m_SelectedQuest.id;
				result.m_GetExp = res.result.get_exp;
				result.m_GetMoney = res.result.get_money;
				result.m_ChallengeID = ClientData.m_ChallengeID;
				ClientData.m_QuestResult = new List<ClientData.QuestResultData> { result };
				CopyPlayer( res.result.player, now );
			}
			break;

		case PHP.ADRS_CHANGE_USER_NAME:
		case PHP.ADRS_NOTIFY_TUTORIAL_PROGRESS:
		case PHP.ADRS_ENTRY_TUTORIAL_UNIT:
		case PHP.ADRS_BUY_ACTION_POINT:
		case PHP.ADRS_CONTINUE_QUEST:
		case PHP.ADRS_BUY_MAX_FRIEND:
		case PHP.ADRS_BUY_MAX_ACCESSORY:
		case PHP.ADRS_POST_REVIEW_PRESENT:
			CopyPlayer( JsonMapper.ToObject<ResponsePlayerData>( json ).result, now );
			break;

		case PHP.ADRS_POST_QUEST_CHALLENGE_REWARD:
			{
				ResponsePostQuestChallengeReward res = JsonMapper.ToObject<ResponsePostQuestChallengeReward>( json );
				if( ClientData.m_PlayerLogin != null ){
					ClientData.m_PlayerLogin.quest_challenge_reward_state = res.result.quest_challenge_reward_state;
				}
				// The reward went to the present box, which is read again next time.
				ClientData.m_PresentDataTime = DateTime.MinValue;
			}
			break;

		case PHP.ADRS_MAKE_PASSWORD:
			m_MovePassword = (string)JsonMapper.ToObject( json )["result"]["password"];
			break;

		case PHP.ADRS_MOVE_SAVE_DATA:
			{
				ResponseMoveSaveData res = JsonMapper.ToObject<ResponseMoveSaveData>( json );
				SaveDataManager.m_UUID = res.result.uuid;
				SaveDataManager.m_UserID = res.result.user_id.ToString();
				SaveDataManager.Save();
				// The next request authorizes as the moved player.
				m_SessionID = null;
			}
			break;

		case PHP.ADRS_GET_UNIT_COLLECTION_FLAGS:
			ApplyUnitCollection( JsonMapper.ToObject<ResponseGetUnitCollectionFlags>( json ).result );
			break;

		case PHP.ADRS_GET_PRODUCT_LIST:
			ApplyProductList( JsonMapper.ToObject<ResponseGetProductList>( json ).result );
			break;

		case PHP.ADRS_GOOGLE_PLAY_BILL_BEGIN:
			{
				UserQuartzInfo[] info = JsonMapper.ToObject<ResponseGooglePlayBillBegin>( json ).result;
				if( info != null && info.Length > 0 ){
					CopyQuartz( info[0] );
				}
			}
			break;

		case PHP.ADRS_GOOGLE_PLAY_BILL_POINT:
			CopyQuartz( JsonMapper.ToObject<ResponseGooglePlayBillPoint>( json ).result );
			break;

		case PHP.ADRS_TREE_LOGIN:
		case PHP.ADRS_TREE_GET_NUTS:
		case PHP.ADRS_TREE_LEVELUP:
		case PHP.ADRS_TREE_ADD_SPIRITS:
		case PHP.ADRS_TREE_CONVERT_SPIRITS:
		case PHP.ADRS_TREE_SPIRITS_COMMAND:
		case PHP.ADRS_TREE_SPIRITS_DEAD:
			ApplyYorishiroTree( JsonMapper.ToObject<ResponseYorishiroTree>( json ).result );
			break;
		}
	}

	/// <summary>The player's status from an answer; the challenge records go to the login data.</summary>
	private static void CopyPlayer( ComPlayerData player, DateTime now )
	{
		if( player != null ){
			ClientData.CopyComPlayerData( now, player );
		}
	}

	private static void CopyQuartz( UserQuartzInfo info )
	{
		if( info == null || ClientData.m_ComPlayerData == null ){
			return;
		}
		ClientData.m_ComPlayerData.total_paid_point	= info.total_paid_point;
		ClientData.m_ComPlayerData.paid_point		= info.paid_point;
		ClientData.m_ComPlayerData.free_paid_point	= info.free_paid_point;
		ClientData.m_ComPlayerData.payment_total	= info.payment_total;
	}

	/// <summary>Replaces the held units and parties with the server's.</summary>
	private static void ApplyUnits( ResponseGetUnits.Result result, DateTime now )
	{
		ClientData.m_PartyInfo = result.party_info ?? new PartyInfo();
		UnitInfo[] list = result.unit_list ?? new UnitInfo[0];
		List<UnitData> units = new List<UnitData>( list.Length );
		for( int i = 0; i < list.Length; ++i ){
			if( list[i] == null ){
				continue;
			}
			UnitData data = new UnitData();
			data.instance_id	= list[i].instance_id;
			data.user_id		= ClientData.m_ComPlayerData.user_id;
			data.unit_id		= list[i].unit_id;
			data.member_id		= list[i].member_id;
			data.level			= list[i].level;
			data.total_exp		= list[i].exp;
			data.attribute_exp	= list[i].attribute_exp;
			data.bonus_limit	= list[i].bonus_limit;
			data.bonus_life		= list[i].bonus_life;
			data.bonus_attack	= list[i].bonus_attack;
			data.bonus_heal		= list[i].bonus_heal;
			units.Add( data );
		}
		ClientData.CopyUnitData( now, units.ToArray() );
	}

	private static void ApplyUnitCollection( ResponseGetUnitCollectionFlags.Result result )
	{
		ResponseGetUnitCollectionFlags.Result.UnitCollection[] list = result.unit_collection ?? new ResponseGetUnitCollectionFlags.Result.UnitCollection[0];
		CommunicationRTD.UnitCollection[] collection = new CommunicationRTD.UnitCollection[list.Length];
		for( int i = 0; i < list.Length; ++i ){
			collection[i] = new CommunicationRTD.UnitCollection();
			collection[i].unit_id	= list[i].unit_id;
			collection[i].status	= list[i].status;
			collection[i].level		= list[i].level;
		}
		SaveDataManager.m_LocalKeep_UnitCollection = collection;
	}

	private static void ApplyProductList( ResponseGetProductList.Result result )
	{
		m_ProductListTime = result.sv_now_utc_date;
		List<ProductData> list = Singleton<StoreManager>.Instance.saleProductList;
		list.Clear();
		if( result.get_product_list != null ){
			list.AddRange( result.get_product_list );
		}
	}

	//****************************************
	// シーケンス
	//****************************************
	/// <summary>
	/// One request kind: waits its turn, then sends what the builder makes (again on each retry)
	/// through the common sequence.
	/// </summary>
	private IEnumerator Sequence( string php, Action builder )
	{
		while( m_SeqEnd == false ){
			yield return new WaitForSeconds( 0.01f );
		}
		m_SeqEnd = false;
		m_CreateRequestJsonFunc = builder;
		SetAddress( php );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		m_SeqEnd = true;
	}

	private static bool IsRetryCode( PROC_CODE code )
	{
		return code == PROC_CODE.RETRY || code == PROC_CODE.TIMEOUT_RETRY || code == PROC_CODE.DB_DEADLOCK;
	}

	/// <summary>
	/// Authorizes on its own: with isForce always, else only when there is no session or it is
	/// older than 30 minutes. Failures that may pass, and a user the server does not know, ask the
	/// player to try again.
	/// </summary>
	public IEnumerator AuthorizeUser( bool isForce )
	{
		while( m_SeqEnd == false ){
			yield return new WaitForSeconds( 0.01f );
		}
		m_SeqEnd = false;

		TimeSpan delta = ClientData.GetNowTime() - m_LastAuthorizeTime;
		if( isForce || m_SessionID == null || delta.TotalSeconds > 1800d ){
			float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();
			CreateAPIToken();
			m_AuthToken = Guid.NewGuid().ToString();
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			while( true ){
				SetDelayDialog( true );
				for( RetryCount = 0; RetryCount < m_RetryLimit; RetryCount++ ){
					yield return StartCoroutine( ResponseCoroutine_Authorize( waitTime ) );
					if( !IsRetryCode( m_LastError ) ){
						break;
					}
				}
				SetDelayDialog( false );

				string message = null;
				if( IsRetryCode( m_LastError ) ){
					message = "ER_RETRY";
				}
				else if( m_LastError == PROC_CODE.SERVER_MENTENANCE ){
					message = "ER_SERVER";
				}
				else if( m_LastError == PROC_CODE.INVAILD_USR ){
					message = "ER_NG_USER";
				}
				else if( m_LastError == PROC_CODE.INVALID_VERSION ){
					// An outdated client cannot go on.
					while( true ){
						Dialog dialog = Dialog.OpenNetError( "ER_VER_ANDROID", "BTN_OK" );
						while( dialog.button == DlgButton.None ){
							yield return new WaitForSeconds( 0.01f );
						}
						Application.OpenURL( Singleton<ResidentManager>.Instance.GetAppAddress() );
					}
				}
				if( message == null ){
					break;
				}
				Dialog retry = Dialog.OpenNetError( message, "BTN_RECON" );
				while( retry.button == DlgButton.None ){
					yield return new WaitForSeconds( 0.01f );
				}
			}
			// A save moved to another device, as every sequence's authorization checks it.
			if( m_LastError == PROC_CODE.OK && Util.CHK_BIT( ClientData.m_ComPlayerData.system_flag, SYSTEM_FLAG.COM_SERIAL_USR ) ){
				m_LastError = PROC_CODE.MOVE_DATA_FAILD;
				yield return StartCoroutine( ReturnToTitleMovedAway() );
			}
		}
		else{
			m_LastError = PROC_CODE.OK;
		}
		m_SeqEnd = true;
	}

	/// <summary>
	/// This device's save went to another device: says so, clears the save here and goes back to
	/// the title (as SequenceCoroutine_Common does after its authorization).
	/// </summary>
	private IEnumerator ReturnToTitleMovedAway()
	{
		Dialog dialog = Dialog.Open1B( "ETC_MOVE_DATA_ALREADY", "BTN_OK", true );
		while( (int)dialog.dmode != (int)Dialog.Mode.Deactive ){
			yield return new WaitForSeconds( 0.01f );
		}
		ClearOnMigrateSaveData();
		if( Singleton<GameManager>.Instance != null ){
			Singleton<GameManager>.Instance.ClearAssetBundleData();
		}
		Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();
		Singleton<ResidentManager>.Instance.ClosedDialog_All();
		Singleton<ResidentManager>.Instance.FadeOut( 1.0f, Dialog.eLoadingType.NORMAL );
		while( Singleton<ResidentManager>.Instance.isEffectEnd == false ){
			yield return new WaitForSeconds( 0.01f );
		}
		ClientData.m_ComPlayerDataTime = DateTime.MinValue;
		ClientData.m_ComPlayerData = new ComPlayerData();
		OnReturnToTitleScene();
		ApplicationRTD.SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.TITLE, false );
	}

	/// <summary>
	/// Runs the steps in order (MainMenu and MMLogin show the master count meanwhile) and sets
	/// m_CoroutineDownloadEnd at the end. With isHashCheck only the masters whose hash changed are
	/// downloaded, else all of them. A step that fails ends the queue.
	/// </summary>
	public IEnumerator Coroutine_Download( COMQ[] list, bool isHashCheck = true )
	{
		m_CoroutineDownloadEnd = false;
		m_CurMDBLoadCount = 0;
		m_MaxMDBLoadCount = 0;
		for( int i = 0; list != null && i < list.Length; ++i ){
			switch( list[i] ){
			case COMQ.SESSION:
				yield return StartCoroutine( AuthorizeUser( true ) );
				break;
			case COMQ.MASTER:
				yield return StartCoroutine( DownloadMasters( isHashCheck ) );
				break;
			case COMQ.UNIT:
				yield return StartCoroutine( GetUnits() );
				break;
			case COMQ.FRIEND:
				yield return StartCoroutine( GetFriends() );
				break;
			case COMQ.PRESENT:
				yield return StartCoroutine( GetPresents() );
				break;
			case COMQ.SEND_FLAGS:
				yield return StartCoroutine( SendQuestAreaFieldNewFlags() );
				break;
			case COMQ.SEND_FAVORITE:
				if( ClientData.m_DiffUnitFavorite.Count > 0 ){
					yield return StartCoroutine( DiffFavoriteFlag() );
					if( m_LastError == PROC_CODE.OK ){
						ClientData.m_DiffUnitFavorite.Clear();
					}
				}
				break;
			case COMQ.SEND_QUESTNEWFLAGS:
				if( ClientData.GetQuestMaster() != null ){
					yield return StartCoroutine( SaveQuestNewFlagsAll() );
				}
				break;
			}
			if( m_LastError != PROC_CODE.OK ){
				break;
			}
		}
		m_CoroutineDownloadEnd = true;
	}

	/// <summary>
	/// Downloads the main menu's masters (those whose hash changed, or all) and keeps each one.
	/// </summary>
	private IEnumerator DownloadMasters( bool isHashCheck )
	{
		MASTERDB[] masters = MDB_HASHES_CHECK_DL_MAIN_MENU;
		bool[] changed = new bool[masters.Length];
		if( isHashCheck ){
			m_MasterHash = null;
			m_tempMasters = masters;
			yield return StartCoroutine( Sequence_GetMasterData() );
			if( m_LastError != PROC_CODE.OK || m_MasterHash == null ){
				yield break;
			}
			for( int i = 0; i < changed.Length && i < m_MasterHash.Length; ++i ){
				changed[i] = m_MasterHash[i];
			}
		}
		else{
			for( int i = 0; i < changed.Length; ++i ){
				changed[i] = true;
			}
		}

		m_MaxMDBLoadCount = 0;
		for( int i = 0; i < changed.Length; ++i ){
			if( changed[i] ){
				m_MaxMDBLoadCount++;
			}
		}
		m_CurMDBLoadCount = 0;
		for( int i = 0; i < masters.Length; ++i ){
			if( !changed[i] ){
				continue;
			}
			yield return StartCoroutine( Sequence_GetMasterDB( masters[i], "0" ) );
			if( m_LastError != PROC_CODE.OK ){
				yield break;
			}
			ClientData.SaveMasterData( masters[i], m_Result, m_ResultBytes );
			m_CurMDBLoadCount++;
		}
	}

	/// <summary>Starts the download of one master; m_Result or m_ResultBytes hold it once IsEnd.</summary>
	public static void GetMasterDB( MASTERDB id, string hash )
	{
		Instance.StartCoroutine( Instance.Sequence_GetMasterDB( id, hash ) );
	}

	private IEnumerator Sequence_GetMasterDB( MASTERDB id, string hash )
	{
		while( m_SeqEnd == false ){
			yield return new WaitForSeconds( 0.01f );
		}
		m_SeqEnd = false;
		m_MasterID = (int)id;
		m_MasterHashCode = string.IsNullOrEmpty( hash ) ? "0" : hash;
		m_MasterHashOnly = false;
		m_Result = null;
		m_ResultBytes = null;
		SetAddress( PHP.ADRS_GET_MASTER );
		m_CreateRequestJsonFunc = CreateRequest_GetMasterDB;
		yield return StartCoroutine( SequenceCoroutine_Common() );
		m_SeqEnd = true;
	}

	/// <summary>
	/// The hashes of the masters kept here, by MASTERDB number; with isZero "0" for each, which
	/// the server takes as out of date.
	/// </summary>
	private static void AddHashes( ref Dictionary<string, string> hashes, MASTERDB[] masters, bool isZero )
	{
		if( hashes == null ){
			hashes = new Dictionary<string, string>();
		}
		for( int i = 0; i < masters.Length; ++i ){
			hashes[( (int)masters[i] ).ToString()] = isZero ? "0" : SaveDataManager.GetMasterHash( masters[i] );
		}
	}

	/// <summary>
	/// Starts user creation with the name and the first unit; the new UUID is kept on success.
	/// </summary>
	public static void CreateUUID( string playerName, int firstUnitNo )
	{
		m_SeqEnd = false;
		m_PlayerName = playerName;
		m_FirstUnitNo = firstUnitNo;
		if( m_Token == null ){
			CreateAPIToken();
		}
		m_DelayDialogText = GameText.Get( "LD_CHECK" );
		SetAddressSSL( PHP.ADRS_CREATE_USER );
		Instance.StartCoroutine( Instance.ResponseCoroutine_CreateUser() );
	}

	/// <summary>Clears this device's save after the player moved it to another device.</summary>
	private void ClearOnMigrateSaveData()
	{
		SaveDataManager.m_UUID = SaveDataManager.UUID_NA;
		SaveDataManager.m_UserID = null;
		LocalStorage.DeleteKeyChainItem( GlobalDefines.USERID_KEY );
		LocalStorage.DeleteKeyChainItem( GlobalDefines.UUID_KEY );
		m_SessionID = null;
		m_LastAuthorizeTime = DateTime.MinValue;
		ClientData.Clear();
		ClientData.ListDataClear();
	}

	/// <summary>Before going back to the title: the next start authorizes and downloads anew.</summary>
	private void OnReturnToTitleScene()
	{
		SetDelayDialog( false );
		m_DelayDialogLock = false;
		m_SessionID = null;
		m_LastAuthorizeTime = DateTime.MinValue;
		m_CoroutineDownloadEnd = true;
		ClientData.Clear();
	}

	/// <summary>The connecting notice is left to the caller while a download runs.</summary>
	public static void StartDownloadCoroutine()
	{
		m_DelayDialogLock = true;
		SetDelayDialog( false );
	}

	public static void EndDownloadCoroutine()
	{
		m_DelayDialogLock = false;
	}

	//****************************************
	// リクエスト
	//****************************************
	public IEnumerator Login()
	{
		ClientData.SetTimeStampLogin();
		return Sequence( PHP.ADRS_LOGIN, () => {
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			m_ReqJson = JsonMapper.ToJson( new RequestLogin( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator GetUnits()
	{
		return Sequence( PHP.ADRS_GET_UNITS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestGetUnits( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator GetFriends()
	{
		return Sequence( PHP.ADRS_GET_FRIENDS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestGetFriends( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator GetPresents()
	{
		return Sequence( PHP.ADRS_GET_PRESENTS, () => {
			m_DelayDialogText = GameText.Get( "LD_PRESENT" );
			m_ReqJson = JsonMapper.ToJson( new RequestGetPresents( RetryCount, m_Token ) );
		} );
	}

	/// <summary>Sends the favourite changes in ClientData.m_DiffUnitFavorite.</summary>
	public IEnumerator DiffFavoriteFlag()
	{
		return Sequence( PHP.ADRS_SAVE_UNIT_FAVORITE_FLAGS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestSaveUnitFavoriteFlags req = new RequestSaveUnitFavoriteFlags( RetryCount, m_Token );
			req.flags = new RequestSaveUnitFavoriteFlags.UnitInstanceFavoriteInfo[ClientData.m_DiffUnitFavorite.Count];
			for( int i = 0; i < req.flags.Length; ++i ){
				req.flags[i].instance_id = ClientData.m_DiffUnitFavorite[i].instance_id;
				req.flags[i].flag = ClientData.m_DiffUnitFavorite[i].flag ? 1 : 0;
			}
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>The unit library; it goes to SaveDataManager.m_LocalKeep_UnitCollection.</summary>
	public IEnumerator GetUnitLibraryData()
	{
		return Sequence( PHP.ADRS_GET_UNIT_COLLECTION_FLAGS, () => {
			m_DelayDialogText = GameText.Get( "LD_DOWNLOAD" );
			m_ReqJson = JsonMapper.ToJson( new RequestGetUnitCollectionFlags( RetryCount, m_Token ) );
		} );
	}

	/// <summary>
	/// Sends the area and field NEW flags when they were changed: an area is new while one of its
	/// quests is, a field while one of its areas is.
	/// </summary>
	private IEnumerator SendQuestAreaFieldNewFlags()
	{
		if( ClientData.m_IsEditAreaNewFlag && ClientData.m_QuestAreaMaster != null ){
			yield return StartCoroutine( Sequence( PHP.ADRS_QUEST_AREA_NEW_FLAG, () => {
				m_DelayDialogText = GameText.Get( "LD_CHECK" );
				RequestQuestAreaNewFlag req = new RequestQuestAreaNewFlag( RetryCount, m_Token );
				QuestAreaMaster[] areas = ClientData.m_QuestAreaMaster;
				req.flags = new RequestQuestAreaNewFlag.param[areas.Length];
				for( int i = 0; i < areas.Length; ++i ){
					req.flags[i].area_id = areas[i].id;
					req.flags[i].flag = (byte)( IsAreaNew( areas[i].id ) ? 1 : 0 );
				}
				m_ReqJson = JsonMapper.ToJson( req );
			} ) );
			if( m_LastError != PROC_CODE.OK ){
				yield break;
			}
			ClientData.m_IsEditAreaNewFlag = false;
		}
		if( ClientData.m_IsEditFieldNewFlag && ClientData.m_QuestFieldMaster != null ){
			yield return StartCoroutine( Sequence( PHP.ADRS_QUEST_FIELD_NEW_FLAG, () => {
				m_DelayDialogText = GameText.Get( "LD_CHECK" );
				RequestQuestFieldNewFlag req = new RequestQuestFieldNewFlag( RetryCount, m_Token );
				QuestFieldMaster[] fields = ClientData.m_QuestFieldMaster;
				req.flags = new RequestQuestFieldNewFlag.param[fields.Length];
				for( int i = 0; i < fields.Length; ++i ){
					req.flags[i].field_id = fields[i].id;
					req.flags[i].flag = (byte)( IsFieldNew( fields[i].id ) ? 1 : 0 );
				}
				m_ReqJson = JsonMapper.ToJson( req );
			} ) );
			if( m_LastError != PROC_CODE.OK ){
				yield break;
			}
			ClientData.m_IsEditFieldNewFlag = false;
		}
	}

	private static bool IsAreaNew( uint areaID )
	{
		QuestMaster[] quests = ClientData.GetQuestMaster();
		for( int i = 0; quests != null && i < quests.Length; ++i ){
			if( quests[i].parent_area_id == areaID && SaveDataManager.m_QuestNewFlag.GetBit( quests[i].flag_no ) ){
				return true;
			}
		}
		return false;
	}

	private static bool IsFieldNew( uint fieldID )
	{
		QuestAreaMaster[] areas = ClientData.m_QuestAreaMaster;
		for( int i = 0; areas != null && i < areas.Length; ++i ){
			if( areas[i].parent_field_id == fieldID && IsAreaNew( areas[i].id ) ){
				return true;
			}
		}
		return false;
	}

	public IEnumerator CheckMultiplayMaintenance()
	{
		return Sequence( PHP.ADRS_CHECK_MULTIPLAY_MAINTENANCE, () => {
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			m_ReqJson = JsonMapper.ToJson( new RequestCheckMultiplayMaintenance( RetryCount, m_Token ) );
		} );
	}

	/// <summary>Collects the reward of the map event in ClientData.m_RequestMapEventID.</summary>
	public IEnumerator GetMapEventReward()
	{
		uint eventID = ClientData.m_RequestMapEventID;
		return Sequence( PHP.ADRS_GET_MAP_EVENT_REWARD, () => {
			m_DelayDialogText = GameText.Get( "LD_PRESENT" );
			RequestGetMapEventReward req = new RequestGetMapEventReward( RetryCount, m_Token );
			req.map_event_id = eventID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	public IEnumerator SearchFriend( uint userID )
	{
		// A search that finds no one (its answer an error) leaves no player found.
		ClientData.m_SearchedFriend = null;
		return Sequence( PHP.ADRS_SEARCH_FRIEND, () => {
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			RequestSearchFriend req = new RequestSearchFriend( RetryCount, m_Token );
			req.user_id = userID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	public IEnumerator SendFriendRequest( uint userID )
	{
		return Sequence( PHP.ADRS_SEND_FRIEND_REQUEST, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestSendFriendRequest req = new RequestSendFriendRequest( RetryCount, m_Token );
			req.user_id = userID;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	public IEnumerator BuyActionPoint()
	{
		return Sequence( PHP.ADRS_BUY_ACTION_POINT, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestBuyActionPoint( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator ContinueQuest()
	{
		return Sequence( PHP.ADRS_CONTINUE_QUEST, () => {
			m_ReqJson = JsonMapper.ToJson( new RequestContinueQuest( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator BuyMaxFriend()
	{
		return Sequence( PHP.ADRS_BUY_MAX_FRIEND, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestBuyMaxFriend( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator BuyMaxAccessory()
	{
		return Sequence( PHP.ADRS_BUY_MAX_ACCESSORY, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestBuyMaxAccessory( RetryCount, m_Token ) );
		} );
	}

	/// <summary>The quartz products on sale; they go to StoreManager.saleProductList.</summary>
	public IEnumerator GetProductList()
	{
		return Sequence( PHP.ADRS_GET_PRODUCT_LIST, () => {
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			m_ReqJson = JsonMapper.ToJson( new RequestGetProductList( RetryCount, m_Token ) );
		} );
	}

	/// <summary>Asks to buy a product; the store's payment opens only after OK.</summary>
	public IEnumerator GooglePlayBillBegin( ProductData product )
	{
		return Sequence( PHP.ADRS_GOOGLE_PLAY_BILL_BEGIN, () => {
			m_DelayDialogText = GameText.Get( "LD_CHECK" );
			RequestGooglePlayBillBegin req = new RequestGooglePlayBillBegin( RetryCount, m_Token );
			req.product_id = product.product_id;
			req.price = product.price;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>Hands the store's receipt of a paid purchase to the server, which grants the quartz.</summary>
	public IEnumerator GooglePlayBillPoint( string signedData, string signature )
	{
		return Sequence( PHP.ADRS_GOOGLE_PLAY_BILL_POINT, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestGooglePlayBillPoint req = new RequestGooglePlayBillPoint( RetryCount, m_Token );
			req.signed_data = signedData;
			req.signature = signature;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	public IEnumerator PurchaseCancel()
	{
		return Sequence( PHP.ADRS_PURCHASE_CANCEL, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			m_ReqJson = JsonMapper.ToJson( new RequestPurchaseCancel( RetryCount, m_Token ) );
		} );
	}

	public IEnumerator NotifyTutorialProgress( int progress )
	{
		return Sequence( PHP.ADRS_NOTIFY_TUTORIAL_PROGRESS, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestNotifyTutorialProgress req = new RequestNotifyTutorialProgress( RetryCount, m_Token );
			req.progress = progress;
			m_ReqJson = JsonMapper.ToJson( req );
		} );
	}

	/// <summary>Gives the player the unit chosen in the tutorial.</summary>
	public void EntryTutorialUnit( int unitID )
	{
		StartCoroutine( Sequence( PHP.ADRS_ENTRY_TUTORIAL_UNIT, () => {
			m_DelayDialogText = GameText.Get( "LD_UPDATE" );
			RequestEntryTutorialUnit req = new RequestEntryTutorialUnit( RetryCount, m_Token );
			req.unit_id = unitID;
			m_ReqJson = JsonMapper.ToJson( req );
		} ) );
	}

	/// <summary>
	/// Starts a quest (with the helper's user and unit, 0 for none); the enemies the server placed
	/// go to ClientData.m_LastGetEnemyInfo.
	/// </summary>
	/// <summary>Reports the quest cleared; the reward goes to ClientData.m_QuestResult.</summary>
	public void ClearQuest( int questID )
	{
		StartCoroutine( Sequence( PHP.ADRS_CLEAR_QUEST, () => {
			RequestClearQuest3 req = new RequestClearQuest3( RetryCount, m_Token );
			req.quest_id = questID;
			req.challenge_id = ( ClientData.m_ChallengeID != null ) ? ClientData.m_ChallengeID.ToArray() : new int[0];
			m_ReqJson = JsonMapper.ToJson( req );
		} ) );
	}

	public void OrderQuest( int questID, int helperUserID, int helperUnitID )
	{
		StartCoroutine( Sequence( PHP.ADRS_ORDER_QUEST, () => {
			m_DelayDialogText = GameText.Get( "LD_LEVEL" );
			RequestOrderQuest req = new RequestOrderQuest( RetryCount, m_Token );
			req.quest_id = questID;
			req.helper_user_id = helperUserID;
			req.helper_unit_id = helperUnitID;
			m_ReqJson = JsonMapper.ToJson( req );
		} ) );
	}
}
