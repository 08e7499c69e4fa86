/*
 * Runs the battle screen's enemy-side UI: per-enemy life bars and action counters, damage number
 * popups, the kill effect, the DvG info panel and a full-screen white fade. SetupBattleUISet
 * clones a life-bar template and a turn-counter template into each m_UISet entry. Most other
 * methods act only on m_targetUISet, the targeted enemy's set, so they need setup done and a
 * target chosen. Damage counters and the kill effect share one delay formula built on the target's
 * damageCount, so popups follow the hits in order. The fade is a small timer that StartFade arms
 * and each UpdateFade call advances by Time.deltaTime.
 */
using UnityEngine;

/******************************************************************/
/******************************************************************/
public sealed partial class BattleManager : Singleton<BattleManager>
{
	// イベントハンドラ
	public delegate void BattleHandler();


	//-------------------- [ 敵関連UIの処理 ] --------------------//
	//--------------------------------------------------//
	public void SetActiveBattleUI(bool state)
	{
		// Shows or hides every per-enemy set, then applies the same flag to the target's counter
		// again through a recursive activation.
		SetActiveEnemyUI(state);
		SetActiveTurnCounter(state);
	}

	// ターンゲージ
	public UILifeEnemy GetTargetEnemyLifeUI()
	{
		// Without a target set this returns null, but the life-bar helpers further down use the
		// result unchecked, so they need m_targetUISet assigned first.
		if(m_targetUISet == null){
			return null;
		}
		return m_targetUISet.m_lifeBar;
	}
	public UITurnCounter GetTargetEnemyTurnCounter()
	{
		if(m_targetUISet == null){
			return null;
		}
		return m_targetUISet.m_turnCounter;
	}
	public Vector3 GetTargetEnemyTurnCounterPosition(float offsetZ = 0.0f)
	{
		// Unlike the getters above, this reads m_targetUISet directly, so a target must exist;
		// offsetZ only moves depth, e.g. -0.1 lowers z by 0.1.
		Vector3	pos = m_targetUISet.m_turnCounter.transform.position;
		pos.z += offsetZ;
		return pos;
	}
	// 行動回数表示をアップデート
	public void UpdateTurnCounter()
	{
		// Enemy i is paired with m_UISet[i], so m_UISet must hold at least m_enemyNum entries;
		// each counter is given the enemy's currentActionCnt to show.
		for(int i = 0; i < m_enemyNum; ++i){
			Enemy cenemy = GetEnemy(i);
			m_UISet[i].m_turnCounter.Exec(cenemy.currentActionCnt);
		}
	}
	public void UpdateTurnCounterSprite()
	{
		for(int i = 0; i < m_enemyNum; ++i){
			Enemy cenemy = GetEnemy(i);
			m_UISet[i].m_turnCounter.Exec(cenemy.currentActionCnt);
			// Same refresh as UpdateTurnCounter, followed by a sprite rebuild on each counter.
			m_UISet[i].m_turnCounter.UpdateSprite();
		}
	}
	public void EndTurnCounter()
	{
		for(int i = 0; i < m_enemyNum; ++i){
			// Reached from OnKillEnemy_UI and covers every enemy's counter, not just the target's.
			m_UISet[i].m_turnCounter.BattleFinish();
		}
	}
	public void SetActiveTurnCounter(bool flag) {
		UITurnCounter ui = GetTargetEnemyTurnCounter();
		if(ui != null)
			ui.gameObject.SetActiveRecursively(flag);
	}
	//--------------------------------------------------//
	// ゲージ付きUI
	private void SetupBattleUISet()
	{
		// チェインUIの初期化
		m_Chain.Init();
		// 敵の数だけあるUIの発注したオブジェクトを削除する
		int num = m_UISet.Length;
		// Clones from an earlier setup are destroyed first so repeated setups do not pile up
		// copies in the scene.
		for(int i = 0; i < num; ++i)
		{
			if(m_UISet[i] != null)
			{
				m_UISet[i].Release();
			}
		}
		// ターゲットのHPの長さで作るUIの割り振りを決める ※昔のゲートと一緒やん
		MonsterLifeScale = m_targetEnemy.LifeBarLength-1;
		UILifeEnemy baseLifeUI = MonsterLife[MonsterLifeScale];
		for(int i = 0; i < m_enemyNum; ++i){
			// Every enemy's bar is cloned from the target's template, and Setup staggers each
			// clone by its index.
			m_UISet[i].Setup(i, baseLifeUI, TurnCounter.GetComponent<UITurnCounter>());
		}
		// Only the target's bar is filled with enemy data here.
		InitUILifeEnemy();
	}
	private void SetupBattleUISet_AfterChangeUnitEnemy()
	{
		// After the enemy unit changes, the existing clones are kept and only the target's bar is
		// re-initialized.
		InitUILifeEnemy();
	}
	public void InitUILifeEnemy()
	{
		GetTargetEnemyLifeUI().Init(m_targetEnemy);
	}
	public void UpdateEnemyLifeBar()
	{
		GetTargetEnemyLifeUI().UpdateLifeBar();
	}

	public void ClearTempDamage_EnemyLifeBar()
	{
		GetTargetEnemyLifeUI().ClearTemporaryDamage();
	}

	public void SetPredictionEnemyDamage(int damage)
	{
		GetTargetEnemyLifeUI().SetPredictionEnemyDamage(damage);
	}
	//--------------------------------------------------//
	// Enemy周りのUIをOn/Offする
	private void SetActiveEnemyUI(bool sw)
	{
		int num = m_UISet.Length;
		for(int i = 0; i < num; ++i)
		{
			if(m_UISet[i] != null)
			{
				m_UISet[i].SetActive(sw);
			}
		}

		// The multiplayer enemy timer appears only when showing and m_EnemyTurnWaitTime is above
		// zero; a zero wait keeps it hidden even when sw is true.
		UIMultiplayEnemyTimer.SetVisible(sw && 0 < m_EnemyTurnWaitTime);
	}
	//--------------------------------------------------//
	public UITurnCounter ActiveTurnCounter()
	{
		UITurnCounter ret = null;
		if(m_targetUISet != null)
		{
			// Gives the same result as GetTargetEnemyTurnCounter, null when there is no target.
			ret = m_targetUISet.m_turnCounter;
		}
		return ret;
	}
	//-------------------- [ UIからのリクエスト ] --------------------//
	// ダメージカウンター生成
	public void CreateTotalDamageUI()
	{
		//	トータルは１つのみ
		if(null==UICounterFactory.Total)
		{
			//	座標と、ディレイ
			Vector3 pos = EffectPos.position;
			// Created only while UICounterFactory.Total is null, so later calls during the same
			// attack keep the first counter; it sits at the effect anchor plus the UI manager's
			// offset.
			pos += Singleton<UIManager>.Instance.offsetEnemyTotalDamage;

			//	ディレイは初回
			UICounterFactory.TotalDamageCreate(0, pos, GlobalDefines.BattleEffectStartDelay + m_targetEnemy.damageCount*GlobalDefines.BattleEffectDelay);

			// 靴を持たせとりあえず長めにとっておく
			Singleton<BattleManager>.Instance.FinishCount = GlobalDefines.BattleFinishFirstCount;
		}
	}
	// ダメージカウンター生成
	public UIDamageCounterBase CreateDamageUI(int damage, ref Vector3 pos, int weaknessAttr)
	{
		UIDamageCounterBase damageCounter;

		// Each hit waits one BattleEffectDelay step per damage already counted on the target: with
		// damageCount 2 the popup appears after BattleEffectStartDelay plus two steps.
		float delay = GlobalDefines.BattleEffectStartDelay + m_targetEnemy.damageCount*GlobalDefines.BattleEffectDelay;
		damageCounter = UICounterFactory.DamageCreate(damage, pos, delay, (weaknessAttr > 0), true);
		// A weaknessAttr above zero marks a weakness hit, which gets the attribute's color;
		// ordinary hits keep their color but shrink to 0.75 scale.
		if (weaknessAttr > 0)
		{
			damageCounter.SetColor(GlobalDefines.GetWeakDamageAttrColor(weaknessAttr));
		}
		else
		{
			damageCounter.SetScale(0.75f, false);
		}
		return damageCounter;
	}
	// ダメージカウンター生成 これは威力を補正しないので問題ない
	public void CreateDamageUI(int damage, ref Vector3 pos, float delay, int weaknessAttr)
	{
		UIDamageCounterBase damageCounter;
		// The caller chooses the delay, and ordinary hits keep full scale, unlike the overload
		// above.
		damageCounter = UICounterFactory.DamageCreate(damage, pos, delay, (weaknessAttr > 0), true);
		if ( weaknessAttr > 0 ) {
			damageCounter.SetColor(GlobalDefines.GetWeakDamageAttrColor(weaknessAttr));
		}
	}
	//ダメージカウンターの座標を入手する
	public void GetDamagePos(out Vector3 pos, bool enableRandom = true)
	{
		pos = EffectPos.position;
		if(enableRandom)
		{
			// Jitter spreads stacked numbers apart: x moves by 0 to 0.3 and y by -0.03 to 0.3.
			pos.x += UnityEngine.Random.Range(0.0f, 0.3f);
			pos.y += UnityEngine.Random.Range(-0.03f, 0.3f);
		}
		// The 0.5 depth offset is applied with or without jitter, the same as in GetEnemyHealPos.
		pos.z += 0.5f;
	}
	//エネミー回復位置
	public void GetEnemyHealPos(out Vector3 pos)
	{
		pos = EffectPos.position;
		pos.z += 0.5f;
	}

	// ゆっくり演出
	public Effect CreateFinishEffectUI()
	{
		// まず座標を入手する
		Vector3 pos;
		// The enemy's world position is converted to UI-world space, then moved slightly up-right
		// and 0.2 toward lower z.
		pos = Singleton<UIManager>.Instance.WorldToUIWorld(m_targetEnemy.transform.position);
		pos.x += 0.1f;
		pos.y += 0.15f;
		pos.z -= 0.2f;
		// ディレイは最後の攻撃から発生させる
		float delay=GlobalDefines.BattleEffectStartDelay + m_targetEnemy.damageCount*GlobalDefines.BattleEffectDelay;
		// Using the damage-counter delay formula makes the kill effect start with the last queued
		// hit.
		Effect effect = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.KILL_ENEMY, pos, delay, false);
		// KillFlg is set as soon as the effect is requested, before it plays.
		m_targetEnemy.KillFlg = true;
		return effect;
	}



	//--------------------------------------------//
	// スペシャル
	// Enemyにアクセス出来るのがここしかないので設定する
	public void SetInvisibleTurn(bool flag)
	{
		UITurnCounter ui = GetTargetEnemyTurnCounter();
		// Only the target's counter is affected; with no target nothing happens.
		if(ui != null)
			ui.SetInvisible(flag);
	}
	//--------------------------------------------------//
	// ターンカウンターを中心に置くかどうか
	public bool GetTurnCenter()
	{
		var ui = GetTargetEnemyTurnCounter();
		bool ret = false;
		// False when no target counter exists.
		if(ui != null)
			ret = ui.viewCenter;
		return ret;
	}
	public void SetTurnCenter(bool flag)
	{
		var ui = GetTargetEnemyTurnCounter();
		if(ui != null)
			ui.viewCenter = flag;
	}
	//--------------------------------------------------//
	// 連鎖成功UIを出す
	public void FadeOutChainUI(bool chainSuccess)
	{
		// The chain UI fades only while its object is active.
		if(m_Chain.gameObject.activeSelf){
			m_Chain.FadeOut(chainSuccess);
		}
	}


	//--------------------------------------------------//
	// ＤＶＧ文書を出す
	// Enemyに依存するのでここに
	public static void ShowDvGTextUI(Enemy enemy)
	{
		// Static so a caller needs only an Enemy; returns at once when either the manager instance
		// or the enemy is missing.
		if(Singleton<BattleManager>.Instance == null || enemy == null)
			return;
		// 説明文が違うのは敵だけ
		// enemy.Type holds EnemyData.ENEMY_TYPE; the DvG field objects MINE, GOLD and NOTHING (an
		// orb that gives nothing) and the special RAGE_BOSS are 48 to 51 there.
		switch(enemy.Type){
		case (int)EnemyData.ENEMY_TYPE.MINE:
			Singleton<BattleManager>.Instance.SkillPanel.Open(GameText.Get("DVG_FIELD_MINE"));
			break;
		case (int)EnemyData.ENEMY_TYPE.GOLD:
			Singleton<BattleManager>.Instance.SkillPanel.Open(GameText.Get("DVG_FIELD_GOLD"));
			break;
		case (int)EnemyData.ENEMY_TYPE.NOTHING:
		// These two types open no panel at all.
		case (int)EnemyData.ENEMY_TYPE.RAGE_BOSS:
			break;
		default:
			// Any other type shows the generic enemy text, unless the enemy reports itself as a
			// field object, in which case nothing is shown.
			if(enemy.IsFieldObject() == false){
				Singleton<BattleManager>.Instance.SkillPanel.Open(GameText.Get("DVG_FIELD_ENEMY"));
			}
			break;
		}
	}
	//--------------------------------------------------//
	public void StopSlotCounterUI()
	{
		// Each animation may be absent and is stopped on its own.
		if(m_SlotAnimation != null)
			m_SlotAnimation.Exit();
		if(m_UISkillCounter != null)
			m_UISkillCounter.Exit();
	}

	//-------------------- [ イベント処理 ] --------------------//
	private void OnKillEnemy_UI()
	{
		EndTurnCounter();
	}

	//---------------------------------- 画面白くする
	private void FadeOut(float time) {
		// FadeOut turns the screen white from clear; FadeIn runs the reverse.
		StartFade(time, FADE_COLOR_CLEAR, FADE_COLOR_WHITE);
	}
	private void FadeIn(float time) {
		StartFade(time, FADE_COLOR_WHITE, FADE_COLOR_CLEAR);
	}
	private bool FadePlaying() {
		return m_PlayingFade;
	}
	private void InitFade() {
		if (null == m_ScreenMask)
		{
			return;
		}
		// Resets to an idle, clear mask; when m_ScreenMask is missing, every fade method returns
		// without effect.
		m_PlayingFade = false;
		m_FadeTimeLimit = 0.0f;
		m_FadeTime = 0.0f;
		m_FadeColorStart = FADE_COLOR_CLEAR;
		m_FadeColorEnd = FADE_COLOR_WHITE;
		m_ScreenMask.color = FADE_COLOR_CLEAR;
	}
	private void StartFade(float time, Color start, Color end)
	{
		if (null == m_ScreenMask)
		{
			return;
		}
		m_PlayingFade = true;
		m_FadeTimeLimit = time;
		m_FadeTime = 0.0f;
		m_FadeColorStart = start;
		m_FadeColorEnd = end;
		// The mask is enabled and set to the start color at once, so the first frame already shows
		// it.
		m_ScreenMask.enabled = true;
		m_ScreenMask.color = start;
	}
	private void UpdateFade()
	{
		if (null == m_ScreenMask)
		{
			return;
		}
		if (m_PlayingFade == false)
		{
			return;
		}
		m_FadeTime += Time.deltaTime;
		// Once the time passes the limit it is clamped, so the final rate is exactly 1; the mask
		// is disabled only for a fully transparent end color, so a white fade-out keeps covering
		// the screen.
		if (m_FadeTimeLimit <= m_FadeTime)
		{
			m_FadeTime = m_FadeTimeLimit;
			m_PlayingFade = false;
			if (m_FadeColorEnd.a <= 0.0f)
			{
				m_ScreenMask.enabled = false;
			}
		}
		// Example: a 0.5 s fade after 0.25 s gives rate 0.5, a color halfway between start and
		// end.
		float fadeRate = m_FadeTime / m_FadeTimeLimit;
		m_ScreenMask.color = Color.Lerp(m_FadeColorStart, m_FadeColorEnd, fadeRate);
	}
	//------------------------------------------------------------//
	//------------------------------------------------------------//
	[System.Serializable]
	private class BattleUISet
	{
		/// <summary>
		/// One enemy's cloned life bar and turn counter; Setup fills both fields and Release
		/// destroys them.
		/// </summary>
		public UILifeEnemy		m_lifeBar;		// ライフバー
		public UITurnCounter	m_turnCounter;		// 敵行動数
		public BattleUISet(){}
		// ゲージ追加 idxは零以上の順
		public void Setup(int idx, UILifeEnemy orgLifeEnemy, UITurnCounter orgTurnCounter)
		{
			// ライフゲージ
			Object lifeObj = (GameObject)Object.Instantiate(orgLifeEnemy.gameObject);
			GameObject lifeObj2 = lifeObj as GameObject;
			UILifeEnemy life = lifeObj2.GetComponent<UILifeEnemy>();
			Transform lifeTrans = lifeObj2.transform;
			Transform orgLifeTrans = orgLifeEnemy.transform;
			// The clone first takes the template's parent and world position, then gets an offset
			// local position.
			lifeTrans.parent = orgLifeTrans.parent;
			lifeTrans.position = orgLifeTrans.position;
			Vector3 lifeP = orgLifeTrans.localPosition;
			// Each index shifts -100 in x and +30 in y: idx 2 sits 200 left and 60 up from the
			// template, and idx 0 lies on top of it.
			lifeP.x += -100*idx;
			lifeP.y += 30*idx;
			lifeTrans.localPosition = lifeP;
			lifeTrans.localScale = orgLifeTrans.localScale;
			m_lifeBar = life;
			// ターンカウンター
			Object counterObj = (GameObject)Object.Instantiate(orgTurnCounter.gameObject);
			GameObject counterObj2 = counterObj as GameObject;
			UITurnCounter counter = counterObj2.GetComponent<UITurnCounter>();
			Transform turnTrans = counterObj2.transform;
			Transform orgTurnTrans = orgTurnCounter.transform;
			// The counter clone is placed the same way, with the same per-index offsets.
			turnTrans.parent = orgTurnTrans.parent;
			turnTrans.position = orgTurnTrans.position;
			Vector3 counterP = orgTurnTrans.localPosition;
			counterP.x += -100*idx;
			counterP.y += 30*idx;
			turnTrans.localPosition = counterP;
			turnTrans.localScale = orgTurnTrans.localScale;
			m_turnCounter = counter;
		}
		// 解除
		public void Release()
		{
			if(m_lifeBar != null){
				// Fields are nulled after Destroy so a second Release or SetActive skips them.
				Object.Destroy(m_lifeBar.gameObject);
				m_lifeBar = null;
			}
			if(m_turnCounter != null){
				Object.Destroy(m_turnCounter.gameObject);
				m_turnCounter = null;
			}
		}
		// アクティブ
		// BattleOptionUIとかじゃなかったらどうするの？
		public void SetActive(bool sw)
		{
			if(m_lifeBar != null){
				m_lifeBar.gameObject.SetActive(sw);
				// 2014/06/30
				if(sw){
					m_lifeBar.SetActivePreDamage(sw);
				}
			}
			if(m_turnCounter != null){
				m_turnCounter.gameObject.SetActive(sw);
			}
		}
	}

	private enum BattleSequence
	{
		/// <summary>
		/// Members count up from Idle = 0 in declaration order, so inserting one shifts every later
		/// value.
		/// </summary>
		Idle = 0,

		StartBattle,
		StartBattle_Sub1,
		StartBattle_Sub2,
		StartBattle_Sub3,
		DropUnitBookOnRestore,

		ChangeToClearQuestPhase,
		ChangeToClearQuestPhase_Sub1,
		ChangeToClearQuestPhase_Sub2,

		ChangeToMovePhase,
		ChangeToMovePhase_Sub1,

		CheckDeathPartyEnemy,

		KillEnemy,                      // 敵を死亡時の処理
		ReturnToPartyTurn,              // プレイヤーターンへ返す確認

		PartyResurrection,              // ここで復活処理を行う
		DropUnitBook_To_Tuto,           // チュートリアル専用 本を出現させて消す
		WaitUnitBookDropAnimation,      // 本が降りるの待機
		UnitBookDropAnim_To_Tuto,       // 降りるアニメーション
		UnitBookDropAnim_Sub1,          // 待機

		ChangeToGameOverPhase,
		ChangeToGameOverPhase_Sub1,     // 待機

		PartyPanelAttack,               // パネルを押しての攻撃
		PartyPanelAttack_Body,          // 2014/3/7 中身作ってから登録
		WaitCutinAnimation,             // 2014/3/19 演出中

		StartPartyAttack,
		StartEnemyAction,
		StartEnemyAction_Sub1,
		EnemyAttack,
		CounterAttack,                  // カウンター攻撃
		ExecAllUnitAttack,              // for. trophy mission
		ExecSkillAttack,                // スキル攻撃
		WaitFinishCount,                // FinishCount・・・攻撃状態に入ってから次のシーケンスに行くまでの待機時間

		ExtendedEnemyAction,
		UseActiveSkill,
		WaitActiveSkill,
		WaitActiveSkill_Sub1,

		BossRush,
		Multi_JoinPlayer,           // 敵をマルチ用に変更
		Multi_ProgressTurnByTime,
	}

	//射撃演出および敵の被ダメージ処理用
	public struct ClassParam
	{
		/// <summary>
		/// Stored as a byte, so the attack count is limited to 0 through 255.
		/// </summary>
		public byte AttackCnt;
		public float AttackScale;
		public int AttackLinkCnt;
	}

	private enum eBossRushStep
	{
		/// <summary>
		/// START and START_RESTORE are fixed at 0 and 1, and the following steps continue from 2.
		/// </summary>
		START = 0,
		START_RESTORE = 1,

		WAIT_NOTICE_UI_START,
		WAIT_NOTICE_UI_PLAYING,
		WAIT_NOTICE_UI_AFTER,

		WAIT_FADEOUT,
		WAIT_FADEIN,
		WAIT_BOSS_APPEAR,

		END,
	}
}
