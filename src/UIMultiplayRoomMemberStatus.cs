/*
 * Shows up to four sliding member panels for a room-based multiplayer quest and announces who
 * joins and leaves. Start loads a panel prefab and fills a reserve pool of four panels parked
 * above the view; GetPanel takes a panel from that pool and ReleasePanel puts it back. Once
 * SetPerformance enables it, Update polls the quest manager's joined players every 0.3 seconds. In
 * the WAIT state it refreshes statuses, then handles at most one leave or one join, moves that
 * panel and waits in ENTER_USER, LEAVE_USER or LEAVE_USER_SUB until the move ends. Join and leave
 * texts queue in a list, and each one shows for one second through the battle manager's skill
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMultiplayRoomMemberStatus : Singleton<UIMultiplayRoomMemberStatus> {
	/// <summary>
	/// An entering panel slides from x = 700 to x = -7 plus 160 for each slot before it.
	/// </summary>
	private readonly Vector3	POS_IN_START		= new Vector3( 700f, 0f, 0f );
	private readonly Vector3	POS_IN_TARGET		= new Vector3( -7f, 0f, 0f );
	private readonly float		PLATE_WIDTH			= 160f;
	private readonly float		PLATE_UPPER			= 300f;
	private readonly float		TIME_DISPLAY_MESSAGE		= 1f;
	private readonly float		TIME_MEMBER_STATUS_CHECK	= 0.3f;
	private readonly string	PATH_PANEL_PREFAB	= "Prefab/UI/Quest/UIRoomMemberPanel";

	private readonly int		PANEL_MAX			= 4;


	[SerializeField]
	private GameObject	m_MessageObject;
	[SerializeField]
	private UILabel		m_MessageLabel;
	[SerializeField]
	private float		m_MoveSpeed			= 700f;


	/// <summary>
	/// List order is display order: the entry at index i rests at x = -7 + 160 * i.
	/// </summary>
	private List<MemberParam>		m_MemberParams;
	private List<UIRoomMemberPanel>	m_ReservePanels;

	private eUIState	m_State;
	/// <summary>
	/// Set on each poll interval and cleared only when a WAIT check finds neither a leave nor a
	/// join. After an animation ends, the next WAIT frame checks again at once, without waiting for
	/// the timer.
	/// </summary>
	private bool		m_ExecUpdate;

	private float		m_StatusCheckTime;

	/// <summary>
	/// The member whose panel move the current state waits on.
	/// </summary>
	private MemberParam	m_ActiveParam;

	/// <summary>
	/// Queued texts; index 0 is the one on screen.
	/// </summary>
	private List<string> m_MessageStock;
	private float		m_MessageDisplayTime;
	private bool		m_ExecDisplayMessage;

	/// <summary>
	/// Stays false until SetPerformance turns it on; while false, Update only runs message timing.
	/// </summary>
	private bool		m_EnablePerformance;


	// 参加・退室通知用クラス.
	private class MemberParam {
		public bool					isMine;
		public int					no;
		public int					actorID;
		public UIRoomMember.eStatus	status;
		public UIRoomMemberPanel	panel;

		public MemberParam( int _actorID, UIRoomMember.eStatus _status, UIRoomMemberPanel _panel ) {
			// isMine is fixed here by comparing against the local actor ID at the moment the
			// member is created.
			isMine      = (NetworkLib.NetworkUtil.GetActorID() == _actorID);
			actorID     = _actorID;
			status      = _status;
			panel       = _panel;
		}
	}


	// UIState.
	enum eUIState {
		WAIT = 0,

		ENTER_USER,
		LEAVE_USER,
		LEAVE_USER_SUB,
	}




	/// <summary>
	/// The lists are allocated here, before Start, which may set them back to null.
	/// </summary>
	protected virtual void Awake() {
		base.Awake();

		m_MemberParams   = new List<MemberParam>( PANEL_MAX );
		m_ReservePanels  = new List<UIRoomMemberPanel>( PANEL_MAX );

		m_State          = eUIState.WAIT;
		m_ExecUpdate     = true;

		m_ActiveParam    = null;

		m_MessageStock = new List<string>( 5 );
		m_MessageDisplayTime = 0.0f;
		m_ExecDisplayMessage = false;

		m_EnablePerformance = false;
	}


	// Use this for initialization
	public void Start() {
		// ルームマルチ では無い場合は、処理を行わない.
		if( !ResidentManager.IsMultiplay() ) {
			// Outside room multiplay the lists are dropped and the object is deactivated, so
			// Update never runs.
			m_MemberParams  = null;
			m_ReservePanels = null;
			m_MessageStock  = null;

			gameObject.SetActive( false );
			return;
		}


		// プレハブを読み込む.
		Object	pPrefab	= Resources.Load( PATH_PANEL_PREFAB );
		if ( null == pPrefab ) {
			Debug.LogError( string.Format("ERROR prefab load failed. > {0}\n", PATH_PANEL_PREFAB ) );

			gameObject.SetActive( false );
			return ;
		}

		// PANEL_MAX (4) panels are built up front and parked PLATE_UPPER (300) units above the
		// origin. Joins then reuse them instead of instantiating.
		for( int i = 0; i < PANEL_MAX; i++ ) {
			// 生成.
			GameObject				pPanelGameObject	= Instantiate( pPrefab ) as GameObject;
			UIRoomMemberPanel	pRoomMember			= pPanelGameObject.GetComponent< UIRoomMemberPanel >();

			// リストに登録.
			m_ReservePanels.Add( pRoomMember );

			Transform	pTrans	= pPanelGameObject.transform;
			// The panel is parented first, then its scale and rotation are reset so it keeps no
			// leftover transform.
			pTrans.parent		= transform;
			pTrans.localScale	= Vector3.one;
			pTrans.localRotation = Quaternion.identity;
			pRoomMember.SetPosition( Vector3.up * PLATE_UPPER );
		}

		m_MessageLabel.enabled = false;
		m_StatusCheckTime      = 0.0f;
	}

	protected virtual void OnDestroy() {
		m_ActiveParam   = null;


		// Panels held by members go back to the reserve list first, so the loop below destroys
		// every panel, in use or not.
		if( m_MemberParams != null ) {
			// 参照しているパネルインスタンスを開放.
			for( int i = 0; i < m_MemberParams.Count; i++ ) {
				if ( m_MemberParams[ i ] == null ) {
					continue;
				}
				ReleasePanel( m_MemberParams[ i ] );
			}

			m_MemberParams.Clear();
			m_MemberParams  = null;
		}


		if( m_ReservePanels != null ) {
			// The array copy lets the list be cleared and nulled before the GameObjects are
			// destroyed.
			UIRoomMemberPanel[]	pWorkCopy	= m_ReservePanels.ToArray();
			m_ReservePanels.Clear();
			m_ReservePanels = null;

			// GameObjectを破棄してみる.
			for ( int i = 0 ; i < pWorkCopy.Length ; i++ ) {
				if ( null == pWorkCopy[ i ] ) {
					continue;
				}

				GameObject	pPanelGameObject	= pWorkCopy[ i ].gameObject;
				pWorkCopy[ i ] = null;
				Object.Destroy( pPanelGameObject );
			}
		}


		if( m_MessageStock != null ) {
			m_MessageStock.Clear();
			m_MessageStock  = null;
		}


		base.OnDestroy();
	}




	// Update is called once per frame
	private void Update() {
		if ( m_EnablePerformance == false ) {
			if ( m_ExecDisplayMessage == true ) {
				UpdateMessage();
			}
			return;
		}

		// ステータスの更新はある程度でいいので0.3秒ごとに更新処理を行う.
		m_StatusCheckTime	+= Time.deltaTime;

		if ( TIME_MEMBER_STATUS_CHECK <= m_StatusCheckTime ) {
			// Subtracting keeps the leftover time. With 0.2 s frames: 0.2, then 0.4 fires and
			// leaves 0.1, then 0.3 fires again, so the average rate stays one check per 0.3 s.
			m_StatusCheckTime	-= TIME_MEMBER_STATUS_CHECK;	// フレームの更新時間が重なるためこの計算をしている為、クリアは行わない.
			m_ExecUpdate	= true;
		}


		switch( m_State ) {
		case eUIState.WAIT:
			if ( m_ExecUpdate == true ) {
				// 参加/退室情報の最新を取得.
				MultiplayQuestManager	pManager	= Singleton< MultiplayQuestManager >.Instance;

				// Returning here also skips UpdateMessage for this frame.
				if ( null == pManager ) {
					return;
				}

				// 自分を含む休憩所にいる人たちの情報.
				List< MultiPlayerData >	pMemberList	= ConvertPlayers( pManager.joinedPlayers );
				
				// 既存メンバーのステータス更新.
				UpdateMemberStatus( pMemberList );

				// 退室者チェック.
				MemberParam	pLeaveParam	= GetLeaveUser( pMemberList );
				// Leaves are handled before joins, and only one change is handled per pass.
				if ( pLeaveParam != null ) {
					m_ActiveParam					= pLeaveParam;
					// 現在地から上にもどる.
					Vector3	pPosNow		= m_ActiveParam.panel.transform.localPosition;
					Vector3 pPosTarget	= pPosNow + Vector3.up * PLATE_UPPER;

					Vector3	pWork		= pPosTarget - pPosNow;
					// The panel rises 300 units, so at the default speed of 700 the move takes
					// about 0.43 s.
					float	move_time	= Mathf.Abs( pWork.magnitude ) / m_MoveSpeed;
					m_ActiveParam.panel.PlayMove( pPosTarget,move_time );

					// 自分が去った時は表示しない.
					if ( pLeaveParam.actorID != NetworkLib.NetworkUtil.GetActorID() ) {
						// メッセージ.
						string	pText	= string.Format( GameText.Get( "MULTI_QUEST_LEAVE" ), m_ActiveParam.panel.GetUserName() );
						PlayMessage( pText );
					}

					m_State							= eUIState.LEAVE_USER;
					break;
				}


				// 新規参加者チェック.
				MultiPlayerData	pEnterData	= GetEnterUser( pMemberList );
				if ( pEnterData != null ) {
					UIRoomMemberPanel	pPanel	= GetPanel();
					// If the pool is empty, an error is logged and the state stays WAIT with
					// m_ExecUpdate still true, so the check repeats next frame.
					if ( null != pPanel ) {
						// 新規メンバーを追加する.
						MemberParam	pMember	= new MemberParam(
							pEnterData.actorId,
							GetStatus( pEnterData ),
							pPanel
							);
						m_MemberParams.Add( pMember );

						// 移動させる.
						m_ActiveParam		= pMember;
						m_ActiveParam.panel.Setup( pEnterData, GetStatus( pEnterData ) );
						
						Vector3	pPosTarget	= POS_IN_TARGET;
						// The new panel takes the last slot. For a third member: -7 + 160 * 2 =
						// 313; the distance from 700 is 387, so the move takes about 0.55 s at
						// speed 700.
						pPosTarget.x	+= PLATE_WIDTH * ( m_MemberParams.Count - 1 );	// 表示位置はパネルの数に依存する.

						Vector3	pWork		= pPosTarget - POS_IN_START;
						float	move_time	= Mathf.Abs( pWork.magnitude ) / m_MoveSpeed;
						m_ActiveParam.panel.SetPosition( POS_IN_START );
						m_ActiveParam.panel.PlayMove( pPosTarget,move_time );

						// 自分が来た時は表示しない.
						if ( pEnterData.actorId != NetworkLib.NetworkUtil.GetActorID() ) {
							// メッセージ.
							string	pText	= string.Format( GameText.Get( "MULTI_QUEST_JOIN" ), m_ActiveParam.panel.GetUserName() );
							PlayMessage( pText );
						}

						m_State				= eUIState.ENTER_USER;
					} else {
						Debug.LogError( string.Format( "ERROR!! GetPanel() is null...\n" ) );
					}

					break;
				}

				m_ExecUpdate	= false;
			}
			break;

		case eUIState.ENTER_USER:
			// Stays in this state until the entering panel's move finishes.
			if ( m_ActiveParam == null || m_ActiveParam.panel.IsMoving() == false ) {
				m_ActiveParam	= null;
				m_State			= eUIState.WAIT;
			}
			break;

		case eUIState.LEAVE_USER:
			if ( m_ActiveParam == null || m_ActiveParam.panel.IsMoving() == false ) {
				// Once the panel has risen off view, it is hidden, returned to the pool and its
				// member removed.
				m_ActiveParam.panel.Hide();		// 画面外.
				ReleasePanel( m_ActiveParam );	// インスタンスの解放.
				m_MemberParams.Remove( m_ActiveParam );
				m_ActiveParam	= null;

				// 左寄せ処理.
				if ( 1 <= m_MemberParams.Count ) {
					int	count	= m_MemberParams.Count;
					for( int i = 0; i < count; i++ ) {
						Vector3	pNext		= POS_IN_TARGET;
						pNext.x				+= PLATE_WIDTH * ( i );
						float	move_time	= Mathf.Abs( (pNext - m_MemberParams[ i ].panel.transform.localPosition).magnitude ) / m_MoveSpeed;
						m_MemberParams[ i ].panel.PlayMove( pNext, move_time );
					}

					// Only the last panel's move is waited on before returning to WAIT.
					m_ActiveParam		= m_MemberParams[ m_MemberParams.Count -1 ];
					m_State				= eUIState.LEAVE_USER_SUB;
				} else {
					m_State				= eUIState.WAIT;
				}
			}
			break;

		case eUIState.LEAVE_USER_SUB:
			if ( m_ActiveParam == null || m_ActiveParam.panel.IsMoving() == false ) {
				m_ActiveParam	= null;
				m_State			= eUIState.WAIT;
			}
			break;
		}


		if ( m_ExecDisplayMessage == true ) {
			UpdateMessage();
		}

	}




	/**
	 * 参加者リストの情報でパネルを更新する.
	 * @param players 参加者リスト.
	 */
	private void UpdateMemberStatus( List< MultiPlayerData > players ) {
		// 現在のパネル情報の更新処理を行うのみで、レイアウトなどは行わない.
		// ※ パネルレイアウトの変更は処理が大きく負荷が高いため.

		if ( players == null ) {
			return;
		}

		// パネルを更新する.
		foreach( MultiPlayerData pPlayer in players ) {
			// メンバー情報を取得する.
			MemberParam	pMemberParam	= GetMemberParam( pPlayer.actorId );

			// Players without a member entry are skipped here; GetEnterUser picks them up.
			if ( null == pMemberParam ) {
				// 新規参加の場合は、パネルの作成自体が行われるため、ここでは処理しない.

			} else {
				// 情報の更新のみ行う.
				UIRoomMember.eStatus	pStatus	= GetStatus( pPlayer );

				// ChangeStatus is called only when the derived status differs from the stored one.
				if ( pMemberParam.status == pStatus ) {
					continue;
				}

				pMemberParam.panel.ChangeStatus( pStatus );
				pMemberParam.status	= pStatus;
			}
		}

		return;
	}




	/**
	 * 退室者を返す.
	 * プレイヤーのリストに存在しなくなったユーザーが退室したと判定する.
	 * @param players プレイヤーのリスト.
	 */
	private MemberParam GetLeaveUser( List< MultiPlayerData > players ) {
		if ( players == null ) {
			return null;
		}


		// The local member is never reported as leaving. Any other member counts as gone when no
		// non-local player has its actor ID; the first such member in list order is returned.
		foreach( MemberParam pMemberParam in m_MemberParams ) {
			// 自分は除外する.
			if ( pMemberParam.isMine == true ) {
				continue;
			}

			// 生存確認.
			bool	stay	= false;

			foreach( MultiPlayerData pPlayer in players ) {
				// プレイヤーに該当ユーザが存在するか検索.
				if ( ( pMemberParam.actorID == pPlayer.actorId )&&( pPlayer.isMine == false ) ) {
					// まだ休憩所にいる.
					stay	= true;
					break;
				}
			}

			if ( stay == false ) {
				return pMemberParam;
			}
		}

		return null;
	}

	/**
	 * 新規参加者のMultiPlayerDataを返す. いなければ null.
	 * @param players プレイヤーのリスト.
	 */
	private MultiPlayerData GetEnterUser( List< MultiPlayerData > players ) {
		if ( players == null ) {
			return null;
		}

		// 取り込まれているか.
		bool	mine_exist	= false;
		// Checks whether the local member is already listed. The local player is skipped only in
		// that case, so its own panel can still be added the first time.
		int	count		= m_MemberParams.Count;
		for( int i = 0; i < count; i++ ) {
			MemberParam	pParam	= m_MemberParams[ i ];

			if ( pParam.isMine == true ) {
				mine_exist	= true;
			}
		}


		foreach( MultiPlayerData pPlayer in players ) {
			// 自分はスルー.
			if ( ( pPlayer.isMine == true )&&( mine_exist != false ) ) {
				continue;
			}


			// Players not in the quest never get a panel.
			if ( pPlayer.isPlayQuest == false ) {
				// クエストに参加している人じゃないとだめ.
				continue;
			}

			// 参加者リストにいる人かどうかを調べる.
			if ( GetMemberParam( pPlayer.actorId ) == null ) {
				// いないので、このプレイヤーを返す.
				return pPlayer;
			}
		}

		return null;
	}




	/**
	 * 参加者のリストを複製して返す.
	 */
	private List< MultiPlayerData > ConvertPlayers( List< MultiPlayerData > players ) {
		if ( players == null ) {
			return null;
		}

		// 自分のActorIDを特定しておく.
		int	myActorID	= NetworkLib.NetworkUtil.GetActorID();

		// Returns a new list holding the same player objects, so this pass works on this frame's
		// membership.
		List< MultiPlayerData >	pPlayers	= new List< MultiPlayerData >( PANEL_MAX );
		foreach( MultiPlayerData pPlayer in players ) {
			pPlayers.Add( pPlayer );
		}

		return pPlayers;
	}




	/**
	 * actorIDからパネル情報を返す.
	 */
	private MemberParam GetMemberParam( int actorID ) {
		// Linear search; returns the first member with a matching actor ID, or null.
		foreach( MemberParam pMemberParam in m_MemberParams ) {
			if( actorID == pMemberParam.actorID ) {
				// 見つかった.
				return pMemberParam;
			}
		}

		// 該当なし.
		return null;
	}
	/**
	 * 自分の情報を返す.
	 */
	private MemberParam GetMyMemberParam() {
		int myActorID = NetworkLib.NetworkUtil.GetActorID();
		// An actor ID of -1 skips the lookup; the first member in the list is then used instead.
		if ( myActorID != -1 ) {
			return GetMemberParam( myActorID );
		}

		// パーティメンバーの中に自分は"いない"場合の対応.
		if ( ( m_MemberParams != null )&&( m_MemberParams.Count > 0 ) ) {
			// とりあえず先頭を返す.
			return m_MemberParams[ 0 ];
		}

		// 該当なし.
		return null;
	}
	/**
	 * メンバーのステータスを返す.
	 */
	private UIRoomMember.eStatus GetStatus( MultiPlayerData player ) {
		// Boss battle wins over battle; if neither flag is set, the status is MOVE.
		UIRoomMember.eStatus	status = UIRoomMember.eStatus.MOVE;
		if ( player.isBossBattle == true ) {
			status	= UIRoomMember.eStatus.BOSS_BATTLE;
		} else if ( player.isBattle == true ) {
			status	= UIRoomMember.eStatus.BATTLE;
		}
		return status;
	}




	/**
	 * メンバーパネルを取得.
	 */
	private UIRoomMemberPanel GetPanel() {
		UIRoomMemberPanel	pPanel	= null;

		// Takes the front of the pool; returns null when all panels are in use.
		if ( 0 < m_ReservePanels.Count ) {
			pPanel	= m_ReservePanels[ 0 ];
			m_ReservePanels.Remove( pPanel );
		}

		return pPanel;
	}

	/**
	 * メンバーパネルを格納.
	 */
	private void ReleasePanel( MemberParam param ) {
		if ( param == null ) {
			return;
		}

		// The panel goes back to the pool and is cleared from the member, so only one side holds
		// it.
		m_ReservePanels.Add( param.panel );
		param.panel	= null;
	}




	/**
	 * メッセージを再生.
	 */
	private void PlayMessage( string message ) {
		// ストックに追加する.
		m_MessageStock.Add( message );

		// While a message is showing, new ones only queue; UpdateMessage opens them in turn.
		if ( m_ExecDisplayMessage == true ) {
			return;
		}

		BattleManager	pBm	= Singleton< BattleManager >.Instance;

		pBm.SkillPanel.Open( message );

		m_MessageDisplayTime	= 0.0f;
		m_ExecDisplayMessage	= true;
	}
	private void UpdateMessage() {
		// After one second the front message is removed and the next one opened, so two queued
		// texts show for about 2 s in total. The timer resets to 0, so extra frame time is
		// dropped.
		m_MessageDisplayTime	+= Time.deltaTime;

		// まだ表示中.
		if ( m_MessageDisplayTime < TIME_DISPLAY_MESSAGE ) {
			return ;
		}

		// 表示時間をクリアする.
		m_MessageDisplayTime	= 0.0f;

		// 現在表示しているメッセージを除外する.
		m_MessageStock.RemoveAt( 0 );

		// 次のメッセージがあるか？.
		if ( 0 < m_MessageStock.Count ) {
			BattleManager	pBm	= Singleton< BattleManager >.Instance;
			pBm.SkillPanel.Open( m_MessageStock[ 0 ] );
		} else {
			m_MessageLabel.enabled	= false;
			m_ExecDisplayMessage	= false;
		}
	}




	/**
	 * 有効化/無効化.
	 */
	static public void SetPerformance( bool enable ) {
		// 該当インスタンスが存在しない場合はケア.
		if ( null == m_Instance ) {
			// Static entry point; does nothing when no instance exists.
			return;
		}

		m_Instance.m_EnablePerformance	= enable;
	}


	/**
	 * スタンプ通知バルーン表示.
	 */
	public void ShowStampBalloon( int actorId, int stampId ) {
		MemberParam	pMemberParam	= GetMemberParam( actorId );

		// Unknown actor IDs are ignored.
		if ( pMemberParam != null ) {
			pMemberParam.panel.PlayBalloonInAnim( stampId );
		}
	}

	/**
	 * 自分のスタンプ通知バルーン表示.
	 */
	public void ShowMyStampBalloon( int stampId ) {
		MemberParam	pMemberParam	= GetMyMemberParam();

		if ( pMemberParam != null ) {
			pMemberParam.panel.PlayBalloonInAnim( stampId );
		}
	}

	/**
	 * プレイヤーの変更後のActorId取得.
	 */
	public void OnChangedActorId( int oldId, int newId ) {
		int memberCount = m_MemberParams.Count;

		// Every entry whose ID matches oldId is rewritten.
		for (int i = 0; i < memberCount; i++) {
			MemberParam member = m_MemberParams[ i ];

			if ( member.actorID == oldId ) {
				member.actorID = newId;
			}
		}
	}
}
