/*
 * Tracks the multiplayer contribution conditions (medals) of one quest and scores them.
 * CreateInstance builds a single static instance and fills its condition list from the quest
 * master's medal IDs. Game code then reports events through the static Exec methods. Each of these
 * looks up only the still-incomplete conditions of the matching type and marks them complete once
 * the master parameters are met. After EnablePerformance, the static Update runs a timer that
 * plays the medal cut-in for newly completed conditions, adds their points and re-checks the
 * medal-count conditions. While no instance exists, every public entry point does nothing or
 * returns 0 or false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MasterDataRTD;

public class MultiContributionManager
{
	/// <summary>
	/// These values are compared as ints with the type field of MultiContributionMaster records in
	/// GetCondition, so each number must match the master data.
	/// </summary>
	private enum eCondition
	{
		CREATE_ROOM			= 1,	// 部屋を作る
		PLAY_FRIEND			= 2,	// 友達と遊ぶ
		JOIN_FIST			= 3,	// 最初のクエスト中に参加
		GET_MEDAL			= 4,	// メダルを獲得

		USE_MULTISKILL		= 10,	// マルチオーラスキルを使う
		UNITED_FRONT		= 11,	// <N>回以上マルチオーラスキルを使う
		ONE_ATTACK_COMBO	= 12,	// 1回の攻撃で<N>ヒット以上コンボ

		TARGET_ENEMY_KILL		= 20,	// 特定の敵を<N>体倒す
		ENEMY_KILL				= 21,	// 敵を<N>体倒す
		TARGET_ENEMY_KILL_SHARE	= 22,	// 特定の敵を<N>体、他の人が倒す
		ENEMY_KILL_SHARE		= 23,	// <N>体以上の敵を他の人が倒す

		NO_CONTINUE			= 30,	// コンティニューしないで
		CLEAR_TIME_SAFE		= 31,	// 時間内にクリア
		CLEAR_SOUL			= 32,	// 消費ソウル<N>以下
	}

	// 条件
	private class Condition
	{
		public bool isComplete;		// 成功したかどうか
		public bool isPerformance;	// 演出したら TRUE にする
		public MultiContributionMaster	master;

		/// <summary>
		/// Each condition starts incomplete and unperformed. Only the Exec methods set isComplete,
		/// and only CheckContributingSuccess sets isPerformance.
		/// </summary>
		public Condition( MultiContributionMaster _master )
		{
			isComplete = false;
			isPerformance = false;
			master = _master;
		}
	}


	static private MultiContributionManager	m_Instance;

	/// <summary>
	/// Sum of the points of conditions whose cut-in has been played; completing a condition alone
	/// does not add to it.
	/// </summary>
	private int								m_Medal;
	private List< Condition >				m_Conditions;			// 判定条件（演出チェックも含む）
	private MultiQuestMaster				m_MultiQuestMaster;		// マルチクエストマスター

	/// <summary>
	/// Kill count per enemy ID, as reported to ExecKillEnemy.
	/// </summary>
	private Dictionary< uint, int >			m_KillEnemies;			// キルした敵
	private int								m_KillEnemyTotal;		// キルした敵の合計

	/// <summary>
	/// Holds only the length of the latest array passed to ExecKillEnemyShare, not a running total.
	/// </summary>
	private int								m_KillEnemyShare;		// 他人が倒した敵
	private int								m_UnitedFrontCount;		// 特技を使用した回数
	/// <summary>
	/// Largest combo reported so far; ExecAttackCombo returns early for smaller values.
	/// </summary>
	private int								m_ComboCountMax;		// 自分の最大コンボ数

	private bool							m_Performance;			// 演出の処理をするか
	/// <summary>
	/// Countdown in seconds to the next success check. It starts at 3 and is set to 0.5 after each
	/// check.
	/// </summary>
	private float							m_CheckTime;			// 何秒おきに演出するか

	public MultiContributionManager()
	{}

	// 最初に呼ぶ
	private void Awake()
	{}

	// 削除
	private void Destroy()
	{
		Initialize();
	}

	// 初期化
	private void Initialize()
	{
		// Clears every counter and drops the collections. Setup must follow before any Exec
		// method, because the condition lookup and ExecKillEnemy dereference them; CreateInstance
		// always calls both in that order.
		m_Medal				= 0;
		m_Conditions		= null;
		m_MultiQuestMaster	= null;
		m_KillEnemies		= null;

		m_KillEnemyTotal	= 0;
		m_KillEnemyShare	= 0;
		m_UnitedFrontCount	= 0;
		m_ComboCountMax		= 0;

		m_Performance		= false;
		m_CheckTime			= 3.0f;
	}

	// セットアップ
	private void Setup( MultiQuestMaster multiQuestMaster )
	{
		// 最大サイズ分確保
		m_Conditions		= new List< Condition >(20);
		// These capacities are only initial sizes; both collections grow if a quest has more
		// medals or enemy types.
		m_KillEnemies		= new Dictionary< uint, int >(30);

		// Creates one Condition per medal ID of the quest. IDs with no MultiContributionMaster
		// record are skipped, so the list can be shorter than GetMedals().
		foreach( uint medalID in multiQuestMaster.GetMedals() )
		{
			MultiContributionMaster contribution = ClientData.GetMultiContributionMasterRecord(medalID);
			if( contribution == null )
			{
				continue;
			}

			Condition condition		= new Condition(contribution);

			m_Conditions.Add(condition);
		}

		m_MultiQuestMaster		= multiQuestMaster;
	}

	// 更新
	private void Update_local()
	{
		// Until EnablePerformance is called, completed conditions are neither shown nor counted
		// into m_Medal.
		if( !m_Performance )
		{
			// 演出しないならスルー
			return;
		}

		// 一定時間おきに成功チェック
		if( 0.0f < m_CheckTime )
		{
			// The first check runs about three seconds after performance is enabled, then every
			// 0.5 seconds, for example at 3.0, 3.5 and 4.0 seconds.
			m_CheckTime -= Time.deltaTime;
			if( m_CheckTime <= 0.0f )
			{
				CheckContributingSuccess();

				m_CheckTime	 = 0.5f;
			}
		}
	}

	// 済み判定
	private void CheckContributingSuccess()
	{
		// The cut-in plays once per condition. After isPerformance is set the condition is
		// skipped, so its points are added only once.
		foreach( Condition condition in m_Conditions )
		{
			if( condition == null )
			{
				continue;
			}

			// 演出していない＆成功していたら演出
			if( ! condition.isComplete )	continue;
			if(   condition.isPerformance)	continue;

			// 演出にも使うし、判定にも使用している
			UIContribution.PlayGetMedal(condition.master.cutin_text, condition.master.point);

			condition.isPerformance	 = true;

			// The higher total can satisfy GET_MEDAL conditions. The ExecGetMedal call after the
			// loop marks them complete, but their own cut-in and points wait for the next check.
			m_Medal					+= condition.master.point;
		}

		// メダル条件を再判定
		ExecGetMedal();
	}

	// 指定の条件を取得
	private Condition[] GetCondition( eCondition type )
	{
		// Returns only incomplete conditions of the given type. A completed condition is therefore
		// never re-evaluated or reset by later events.
		List< Condition > result = new List< Condition >(10);

		foreach( Condition condition in m_Conditions )
		{
			if( condition.isComplete )
			{
				continue;
			}

			if( (int)type != condition.master.type )
			{
				// 条件の種類が違う
				continue;
			}

			result.Add(condition);
		}

		return result.ToArray();
	}

	// クエスト経過時間
	private static int GetQuestElapsedTime(int questRestTime)
	{
		// Turns remaining seconds into elapsed seconds, using the quest time limit in minutes from
		// global parameter record 5001. With val 10 and 420 seconds left, 600 - 420 = 180. If the
		// record is missing it returns 0.
		int elapsedTime		= 0;

		// クエストの制限時間
		int ruleID			= 5001;
		GlobalParamsMaster masterData = ClientData.GetGlobalParamsMasterRecord(ruleID);

		if( masterData != null )
		{
			elapsedTime = masterData.val * 60 - questRestTime;
		}

		return elapsedTime;
	}


	//-------------------------------------------------------------------------------
	// メイン
	//-------------------------------------------------------------------------------

	// 管理開始
	public static void CreateInstance(MultiQuestMaster multiQuest)
	{
		// Reuses an existing instance and always resets and rebuilds it from the given quest, so
		// each call starts a fresh tracking session.
		if( m_Instance == null )
		{
			m_Instance = new MultiContributionManager();
		}

		m_Instance.Initialize();
		m_Instance.Setup( multiQuest );
	}

	// 管理終了
	public static void DestroyInstance()
	{
		// After this every Exec method is ignored and the getters return 0 or false until
		// CreateInstance runs again.
		m_Instance = null;
	}

	// 敵をキルした
	public static void ExecKillEnemy(uint killEnemyID)
	{
		if( m_Instance == null )
		{
			return;
		}

		// 敵ごとのキル数
		if( m_Instance.m_KillEnemies.ContainsKey(killEnemyID) )
		{
			m_Instance.m_KillEnemies[killEnemyID]++;
		}
		else
		{
			m_Instance.m_KillEnemies.Add(killEnemyID, 1);
		}

		m_Instance.m_KillEnemyTotal++;


		Condition[] conditions;

		// 特定の敵を倒す
		conditions = m_Instance.GetCondition(eCondition.TARGET_ENEMY_KILL);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			// param_0 is the target enemy ID and param_1 the kill count. With param_1 at 3, the
			// condition completes on the third kill of that enemy.
			uint	id			= condition.master.param_0;
			if( id != killEnemyID )
			{
				// 敵が違う
				continue;
			}

			int		numKilledEnemy		= (int)condition.master.param_1;
			if( m_Instance.m_KillEnemies[killEnemyID] < numKilledEnemy )
			{
				continue;
			}

			// 成功した
			condition.isComplete	 = true;
		}

		// いずれかの敵を倒す
		conditions = m_Instance.GetCondition(eCondition.ENEMY_KILL);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			// param_0 is compared with the total of all enemies this player has killed, of any
			// type.
			int		numKilledEnemy	= (int)condition.master.param_0;
			if( m_Instance.m_KillEnemyTotal < numKilledEnemy )
			{
				continue;
			}

			// 成功した
			condition.isComplete	 = true;
		}
	}

	// 敵をみんなでキルした
	public static void ExecKillEnemyShare(uint[] deadEnemies)
	{
		if( m_Instance == null )
		{
			return;
		}
		if( deadEnemies == null
		||  deadEnemies.Length <= 0 )
		{
			return;
		}

		// Each call replaces m_KillEnemyShare and judges the share conditions on this array alone;
		// counts from earlier calls are not added.
		int totalKilledEnemy	= deadEnemies.Length;

		// 他人に倒された数
		m_Instance.m_KillEnemyShare	= totalKilledEnemy;


		Condition[] conditions;

		// 特定の敵をみんなで倒す
		conditions = m_Instance.GetCondition(eCondition.TARGET_ENEMY_KILL_SHARE);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			uint	targetEnemyId		= condition.master.param_0;
			// A param_1 of 0 still needs at least one matching entry, because the check below also
			// rejects a zero count.
			int		expectedKilledVal	= (int)condition.master.param_1;

			// 条件の敵と死んだ敵が一致するか
			int		checkedKilledVal	= 0;
			// Counts the array entries equal to the target ID. Duplicates count separately, so [7,
			// 7, 9] gives 2 for target 7.
			for( int cntKill=0; cntKill<deadEnemies.Length; cntKill++ )
			{
				if( targetEnemyId == deadEnemies[cntKill] )
				{
					// 一致した
					checkedKilledVal++;
				}
			}

			// 期待値以上キルしていないと成功にしない
			if( checkedKilledVal == 0
			||	checkedKilledVal < expectedKilledVal )
			{
				continue;
			}

			// 成功した
			condition.isComplete	= true;
		}

		// いずれかの敵をみんなでn体倒す
		conditions = m_Instance.GetCondition(eCondition.ENEMY_KILL_SHARE);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			int		numKilledEnemy	= (int)condition.master.param_0;
			if( totalKilledEnemy < numKilledEnemy )
			{
				continue;
			}

			// 成功した
			condition.isComplete	 = true;
		}
	}

	// クエストをクリアした
	public static void ExecQuestClear(int time, int continueCount, int soul)
	{
		if( m_Instance == null )
		{
			return;
		}


		Condition[] conditions = null;

		// 制限時間以内にクリアをする
		int elapsedTime = GetQuestElapsedTime(time);

		// time is the remaining quest time. param_0 is a limit in minutes, so a param_0 of 5
		// accepts up to 300 elapsed seconds.
		conditions = m_Instance.GetCondition(eCondition.CLEAR_TIME_SAFE);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			int		expectedTime	= (int)condition.master.param_0;
			expectedTime		*= 60;		// 分表記なので秒に変換
			// Assigning the comparison leaves a failed condition incomplete, since GetCondition
			// returned only incomplete ones.
			condition.isComplete = (elapsedTime <= expectedTime);
		}


		// コンティニューしないでクリア
		conditions = m_Instance.GetCondition(eCondition.NO_CONTINUE);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			// Completes only when the continue count is exactly 0.
			condition.isComplete = (0 == continueCount);
		}


		// クエスト終了時に消費したソウルが指定値以下
		conditions = m_Instance.GetCondition(eCondition.CLEAR_SOUL);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			int expectedSoul	= (int)condition.master.param_0;
			// Passes when the souls spent are at most param_0.
			condition.isComplete = (soul <= expectedSoul);
		}
	}

	// ルーム作成に成功した
	public static void ExecCreateRoom()
	{
		if( m_Instance == null )
		{
			return;
		}

		Condition[] conditions;

		// ルームを作成した
		conditions = m_Instance.GetCondition(eCondition.CREATE_ROOM);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			condition.isComplete = true;
		}

		{// 指定時間内に作成した

			// Elapsed time is fixed at 0 for the room creator. Each JOIN_FIST condition therefore
			// completes when its param_0, cast to int, is not negative.
			int elapsedTime = 0;

			conditions = m_Instance.GetCondition(eCondition.JOIN_FIST);
			foreach( Condition condition in conditions )
			{
				if( condition == null )
				{
					continue;
				}

				int		expectedTime	= (int)condition.master.param_0;
				expectedTime		*= 60;		// 分表記なので秒に変換
				condition.isComplete = (elapsedTime <= expectedTime);
			}
		}
	}

	// ルームに参加した
	public static void ExecJoinRoom(int time)
	{
		if( m_Instance == null )
		{
			return;
		}

		// time is the remaining quest time at joining. With param_0 at 2, JOIN_FIST passes if the
		// quest had run no more than 120 seconds.
		int elapsedTime = GetQuestElapsedTime(time);

		Condition[] conditions;

		// 指定時間内に参加した
		conditions = m_Instance.GetCondition(eCondition.JOIN_FIST);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			int		expectedTime	= (int)condition.master.param_0;
			expectedTime		*= 60;		// 分表記なので秒に変換
			condition.isComplete = (elapsedTime <= expectedTime);
		}
	}


	// 特技連鎖をn回繰り返した
	public static void ExecUnitedFront()
	{
		if( m_Instance == null )
		{
			return;
		}

		// The count rises before the check, so the call that reaches param_0 completes the
		// condition; a param_0 of 3 completes on the third call.
		m_Instance.m_UnitedFrontCount++;

		Condition[] conditions;

		// 特定回数使用した
		conditions = m_Instance.GetCondition(eCondition.UNITED_FRONT);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			int		expectedVal	= (int)condition.master.param_0;
			if( m_Instance.m_UnitedFrontCount < expectedVal )
			{
				continue;
			}

			condition.isComplete = true;
		}
	}

	// マルチ特技を使った
	public static void ExecMultiSkill()
	{
		if( m_Instance == null )
		{
			return;
		}
	}

	// 一回の攻撃でコンボをした
	public static void ExecAttackCombo(int comboCount)
	{
		if( m_Instance == null )
		{
			return;
		}

		// A report equal to the current maximum still goes on to the check; a smaller one returns
		// without checking.
		if( comboCount < m_Instance.m_ComboCountMax )
		{
			return;
		}

		m_Instance.m_ComboCountMax	 = comboCount;

		Condition[] conditions;

		// 特定回数使用した
		conditions = m_Instance.GetCondition(eCondition.ONE_ATTACK_COMBO);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			int		expectedVal	= (int)condition.master.param_0;
			if( m_Instance.m_ComboCountMax < expectedVal )
			{
				continue;
			}

			condition.isComplete = true;
		}
	}

	// 同じルームにいる人の名前を確認する
	public static void ExecRoomMember(MultiPlayerInfo[] players)
	{
		if( m_Instance == null )
		{
			return;
		}

		foreach( MultiPlayerInfo _player in players )
		{
			// Each player is checked on their own, so one friend in the room completes every
			// PLAY_FRIEND condition.
			ExecRoomMember(_player);
		}
	}

	// 同じルームにいる人の名前を確認する
	public static void ExecRoomMember(MultiPlayerInfo player)
	{
		if( m_Instance == null )
		{
			return;
		}

		// フレンドかどうか
		bool isFriend = ClientData.IsFriend((uint)player.userId);

		// フレンド状態だった
		if( isFriend )
		{
			Condition[] conditions;

			conditions = m_Instance.GetCondition(eCondition.PLAY_FRIEND);
			foreach( Condition condition in conditions )
			{
				if( condition == null )
				{
					continue;
				}

				condition.isComplete = true;
			}
		}
	}

	// 保持していたメダルの合計数が指定以上（現在のクエストで得た分も含む）
	public static void ExecGetMedal()
	{
		if( m_Instance == null )
		{
			return;
		}

		Condition[] conditions;

		conditions = m_Instance.GetCondition(eCondition.GET_MEDAL);
		foreach( Condition condition in conditions )
		{
			if( condition == null )
			{
				continue;
			}

			// m_Medal counts only performed conditions, so a GET_MEDAL condition completes only
			// after the cut-ins that raised the total.
			if( m_Instance.m_Medal < condition.master.param_0 )
			{
				continue;
			}

			condition.isComplete	 = true;
		}
	}


	// 連鎖した回数
	public static int GetUnitedFrontCount()
	{
		return ( m_Instance == null ) ? 0 : m_Instance.m_UnitedFrontCount;
	}

	// 他人が敵を倒した数
	public static int GetKillEnemyCountShare()
	{
		return ( m_Instance == null ) ? 0 : m_Instance.m_KillEnemyShare;
	}


	// IDを指定して達成しているかを確認する
	public static bool CheckAchievement(uint contributionID)
	{
		if( m_Instance == null )
		{
			return false;
		}

		bool isArchive = false;

		// Stops at the first condition with the given master ID; an ID that is not in the list
		// gives false.
		foreach( Condition condition in m_Instance.m_Conditions )
		{
			if( condition == null )
			{
				continue;
			}

			if( contributionID != condition.master.id )
			{
				continue;
			}

			isArchive	 = condition.isComplete;
			break;
		}

		return isArchive;
	}

	// 獲得したメダル数を取得する
	public static int GetMedal()
	{
		if( m_Instance == null )
		{
			return 0;
		}

		// Points are counted only after their cut-in, so this value can lag behind the completed
		// conditions; GetMedalFix forces the counting.
		return m_Instance.m_Medal;
	}
	public static int GetMedalFix()
	{
		if( m_Instance == null )
		{
			return 0;
		}

		// 条件がない場合は 0 を返す
		if( m_Instance.m_Conditions == null
		||  m_Instance.m_Conditions.Count < 1 )
		{
			return 0;
		}

		// Runs one check per condition so that chains settle. Each pass can complete GET_MEDAL
		// conditions that only the next pass performs and counts; with 3 conditions the check runs
		// 3 times. It also plays the cut-ins and works even when EnablePerformance was never
		// called.
		for(int i = 0; i < m_Instance.m_Conditions.Count; i++)
		{
			m_Instance.CheckContributingSuccess();
		}

		return m_Instance.m_Medal;
	}


	// 更新
	public static void Update()
	{
		if( m_Instance == null )
		{
			return;
		}

		// Call once per frame; the check interval is measured with Time.deltaTime.
		m_Instance.Update_local();
	}

	// 演出の処理を始める（クエストクリアする前の演出が終わったら使う）
	public static void EnablePerformance()
	{
		if( m_Instance == null )
		{
			return;
		}

		// Only switches on the timed checks; m_CheckTime keeps its current value.
		m_Instance.m_Performance	= true;
	}
}
