/*
 * Plays multiplayer enemy-damage events as a hit effect plus a damage counter, one event at a time
 * per player slot. Init builds one effect and one counter per slot, and every event for that slot
 * reuses them. AddDamage only queues an event. Each Update advances the event running in each slot
 * and, when a slot is empty, takes a queued event for it. Each event spreads its total damage over
 * several hits about 0.2 s apart and reports each hit's share to BattleManager. Init must run
 * before AddDamage, Update or Release.
 */
using UnityEngine;
using System.Collections.Generic;
using MultiDefines;

public class MultiDamageManager {

	/// <summary>
	/// One damage event bound to a slot's shared effect and counter. It goes through Setup, then
	/// Play, then Update until that returns false, then Release.
	/// </summary>
	private class DamageData {
		private const float COMBO_SPAN = 0.2f;			// combo間隔
		private const float LAST_COUNTER_SPAN = 0.2f;	// combo間隔

		private enum State : int { Wait, Update, End, }

		private MultiEvCmdSyncEnemyDamage m_Command;
		private State m_State;
		private Effect		m_Effect;
		private int			m_PlayerColId;
		private int			m_ActorId;
		private Color		m_Color;
		private UIDamageCounterBase		m_UICounter;
		
		private int			m_ComboCount;
		private int			m_ComboMax;
		
		private float		m_EffectTimer;
		
		private int			m_AccumDamage;
		
		private Vector3		m_Pos;


		public int playerColId{ get{ return m_PlayerColId; } }
		public int actorId{ get{ return m_ActorId; } }

		public void Setup( MultiEvCmdSyncEnemyDamage cmd, Effect effect, UIDamageCounterBase uiCounter, int actorId, int playerColId, Vector3 pos ){
			m_State = State.Wait;
			
			// The colour comes from the sending actor, not from the slot the event is shown in.
			Color color = Singleton<MultiplayQuestManager>.Instance.GetPlayerColorDmgEft( cmd.senderActorId );
			m_Color = color;
			m_Command = cmd;
			m_Effect = effect;
			m_UICounter = uiCounter;
			m_Pos = pos;
			m_PlayerColId = playerColId;
			m_ActorId = actorId;
			
			// The command reports 1 when its payload has fewer than five ints, and reports 0 when
			// it was set up with the default combo count.
			m_ComboMax = cmd.GetComboCount();
			
			ModifyComboMax();
		}
		
		/// <summary>
		/// Compresses large hit counts into the displayed hit count: 7 stays 7, 25 becomes 11, 40
		/// becomes 12, 60 becomes 13 and 120 becomes 14. A count of 0 is left unchanged.
		/// </summary>
		private void ModifyComboMax()
		{
			//表示的には100は９９。２桁までしかならないので、数１０でおさめておく。
			if( m_ComboMax <= 10 ){
				//ヒット回数が10以下なら、表示にはヒット回数をそのまま使う
			}
			else if( m_ComboMax <= 30 ){
				m_ComboMax = 11;
			}
			else if( m_ComboMax <= 50 ){
				m_ComboMax = 12;
			}
			else if( m_ComboMax <= 98 ){
				m_ComboMax = 13;
			}
			else {
				m_ComboMax = 14;
			}
		}
		
		/// <summary>
		/// The effect is turned off while its colour and position change, then turned back on.
		/// Counters reset and the first hit plays at once.
		/// </summary>
		public void Play(){
			m_State = State.Update;
			m_Effect.SetActive( false );
			m_Effect.ChangeStartColor( m_Color );
			m_Effect.transform.position = m_Pos;
			m_UICounter.SetPosition( m_Pos );
			m_Effect.SetActive( true );
			m_UICounter.gameObject.SetActive( true );
			m_UICounter.Show();
			m_ComboCount = 0;
			m_AccumDamage = 0;
			PlayDamageEffect( true );
		}
		
		/// <summary>
		/// Each call is one hit: it restarts the effect, advances the hit count and resets the
		/// interval timer. The slash sound plays only on the first hit.
		/// </summary>
		private void PlayDamageEffect( bool isFirst=false ){
			if( isFirst ){
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDAttackSlash );
			}

			m_Effect.Play();
			
			m_ComboCount ++;
			m_EffectTimer = 0f;
			
			int comboMax = m_ComboMax;
			// A combo of 0 is treated as a single hit here so the division below has a nonzero
			// divisor.
			if( comboMax <= 0 ){ comboMax = 1; }
			
			// display counter
			int allDamage = m_Command.GetDamage();
			// Integer share per hit. For example, 100 damage over 3 hits gives 33, 33 and then 34,
			// because on the last hit the accumulated total is 99 and the missing 1 is added.
			int oneDamage = allDamage / comboMax;
			m_AccumDamage += oneDamage;
			
			Vector3 effectPos = m_Effect.transform.position;

			Singleton<BattleManager>.Instance.GetTargetEnemyLifeUI().VibrateBar();	// ちょっと揺れる

			if( m_ComboCount >= comboMax ){
				// 誤差がでた場合に補正してあげる(最後のcomboのところで補正)
				if( m_AccumDamage != allDamage ){
					oneDamage += allDamage - m_AccumDamage;
				}
			}
			
			// BattleManager receives only this hit's share, keyed by the enemy instance id from
			// the command.
			Singleton<BattleManager>.Instance.AddTemporaryDamage( m_Command.GetInstanceId(), oneDamage );

			// After the last hit the running total is pinned to the exact total, so the counter
			// ends on the full damage.
			if( m_ComboCount >= comboMax ){
				m_AccumDamage = allDamage;
			}
			
			UIDamageCounterBase uiCounter = m_UICounter;
			uiCounter.Show();
			uiCounter.transform.position = effectPos;
			// The counter shows the running total so far, not this hit's share.
			uiCounter.SetDamageForMulti( m_AccumDamage, 0.75f );
            uiCounter.SetColor(m_Color);
			uiCounter.SetDisplayTime( 1 );
			uiCounter.StartNumberAnimation();


		}
		
		private void StopDamageEffect(){
			m_Effect.StopEmit();
		}
		
		/// <summary>
		/// Returns true while the event is still running. A new hit starts when the effect stops
		/// playing or 0.2 s has passed since the last hit. After the last hit it returns false
		/// under the same condition.
		/// </summary>
		public bool Update( float deltaTime ){
			bool isUpdate = m_Effect.IsPlaying();
			
			bool isNext = false;
			m_EffectTimer += deltaTime;
			if( m_EffectTimer >= COMBO_SPAN ){
				isNext = true;
			}
			
			// Compares against the unclamped combo count, so an event with a combo of 0 ends after
			// its single hit.
			if( m_ComboCount >= m_ComboMax ){
				if( !isUpdate || isNext ){
					StopDamageEffect();
					return false;
				}
			}
			else if( !isUpdate || isNext ){
				StopDamageEffect();
				PlayDamageEffect( false );
			}
			
			return true;
		}

		/// <summary>
		/// Only stops the shared effect and drops the references. The effect and counter objects
		/// belong to the manager and are destroyed only in the manager's Release.
		/// </summary>
		public void Release(){
			m_Effect.StopImmidiately();
			m_Effect = null;

			m_Command = null;
			m_UICounter = null;
		}
	}
	
	/// <summary>
	/// Position shift added per slot index. There are four entries, matching the four player slots,
	/// so playerColId must be 0 to 3.
	/// </summary>
	private static Vector3[] OFFSET_POS = new Vector3[]{
		new Vector3( 0f, 0f, 0f ),
		new Vector3( -0.2f, 0.3f, 0f ),
		new Vector3( 0.2f, 0.1f, 0f ),
		new Vector3( -0.2f, -0.1f, 0f ),
	};

	/// <summary>
	/// Indexed by player slot. A null entry means that slot is idle and can take its next queued
	/// event.
	/// </summary>
	private DamageData[] m_RunningDamage;
	private List<DamageData> m_DamageQueue = new List<DamageData>(10);
	
	private Effect[]  m_DamageEffect;
	private UIDamageCounterBase[] m_DamageCounter;

	public MultiDamageManager(){
	}

	public void Release(){
		ReleaseDamageData();
		m_RunningDamage = null;
		m_DamageQueue = null;	// 途中で終わることがあるので

		int num = m_DamageEffect.Length;
		for( int i=0; i<num; i++ ){
			Effect effect = m_DamageEffect[i];
			if( effect != null ){
				effect.StopImmidiately();
				GameObject.Destroy( effect.gameObject );
			}
			m_DamageEffect[i] = null;
		}
		m_DamageEffect = null;

		num = m_DamageCounter.Length;
		for( int i=0; i<num; i++ ){
			UIDamageCounterBase counter = m_DamageCounter[i];
			if( counter != null ){
				GameObject.Destroy( counter.gameObject );
			}
			m_DamageCounter[i] = null;
		}
		m_DamageCounter = null;
	}

	private void ReleaseDamageData()
	{
		int tableNum = m_RunningDamage.Length;
		for( int i=0; i<tableNum; i++ ){
			if( m_RunningDamage[i] != null ){
				m_RunningDamage[i].Release();
				m_RunningDamage[i] = null;
			}
		}
		
		tableNum = m_DamageQueue.Count;
		for( int i=0; i<tableNum; i++ ){
			m_DamageQueue[i].Release();
			m_DamageQueue[i] = null;
		}
		m_DamageQueue.Clear();
	}

	/// <summary>
	/// Slot count comes from Constants.PLAYER_MAX. The effects and counters start hidden and
	/// inactive, and Play turns them on.
	/// </summary>
	public void Init()
	{
		int playerNum = Constants.PLAYER_MAX;

		{
			// エフェクト
			m_DamageEffect = new Effect[playerNum];
			for( int i=0; i<playerNum; i++ ){
				m_DamageEffect[i] = ParticleManager.Instance.CreateParticle( EffectData.EffectID.HIT_MLT_1, GlobalDefines.vec3Zero, false );
				m_DamageEffect[i].SetActive( false );
			}
		}

		{
			// UI
			m_DamageCounter = new UIDamageCounterBase[playerNum];
			// Made idle, with no start delay and no weakness mark. Each damage event sets its own
			// numbers through SetDamageForMulti.
			for( int i=0; i<playerNum; i++ ){
				// Made idle, with no start delay and no weakness mark; each damage event sets its own
				// numbers through SetDamageForMulti.
				m_DamageCounter[i] = UICounterFactory.DamageCreate_Multi( 0, GlobalDefines.vec3Zero, 0f, false );
				// Auto-destroy is turned off so the counter survives between events. It is
				// destroyed only in Release.
				m_DamageCounter[i].SetAutoDestroy( false );
				m_DamageCounter[i].Hide();
				m_DamageCounter[i].gameObject.SetActive( false );
			}
		}
		{
			m_RunningDamage = new DamageData[playerNum];
		}
	}
	
	/// <summary>
	/// The event is not played here. It waits in the queue until Update finds its slot empty.
	/// </summary>
	public void AddDamage( MultiEvCmdSyncEnemyDamage damage, int actorId, int playerColId, Vector3 pos ){
		DamageData data = new DamageData();
		pos += OFFSET_POS[playerColId];
		
		data.Setup( damage, m_DamageEffect[playerColId], m_DamageCounter[playerColId], actorId, playerColId, pos );
		
		m_DamageQueue.Add(data);
	}

	/// <summary>
	/// A slot whose event ends this frame is freed but takes its next queued event only on the
	/// following frame, because pulling from the queue happens only for entries that were already
	/// null.
	/// </summary>
	public void Update()
	{
		float deltaTime = Time.deltaTime;
		
		int tableNum = m_RunningDamage.Length;
		for( int i=0; i<tableNum; i++ ){
			DamageData data = m_RunningDamage[i];
			if( data != null ){
				if( !data.Update(deltaTime) ){
					data.Release();
					m_RunningDamage[i] = null;
				}
			}
			else {
				data = GetDamageDataFromQueue( i );
				if( data != null ){
					data.Play();
					m_RunningDamage[i] = data;
				}
			}
		}
	}
	
	// 配置(set)
	private DamageData GetDamageDataFromQueue( int playerColId ){
		DamageData ret = null;
		
		int queNum = m_DamageQueue.Count;
		// The loop keeps overwriting the result, so the last matching entry in the list, the
		// newest one for the slot, is taken. Earlier entries for that slot stay queued.
		for( int que=0; que<queNum; que++ ){
			if( m_DamageQueue[que].playerColId == playerColId ){
				ret = m_DamageQueue[que];
			}
		}
		
		if( ret != null ){
			m_DamageQueue.Remove( ret );
		}
		
		return ret;
	}
	
	// バトル終了
	public void StopOnEndBattle(){
		// Drops running and queued events but keeps the per-slot effects and counters.
		ReleaseDamageData();
	}
}
