/*
 * Drives one party unit's battle icon. Init(partyIndex) binds the icon to the unit that Party
 * holds in that slot, sets up its sprites, attribute count and limit-point gauge, and turns Update
 * on only when a unit is bound. Each frame, Update asks the active- or limit-skill manager whether
 * a skill can be used and pulses the glow texture. It also redraws the gauge when points or seal
 * state change, plays the attribute-exp particle when exp rises, and refreshes the seal-turn
 * counter. OnClick opens the matching skill dialog under the same conditions, and in the last
 * quest the button stays off.
 */
using UnityEngine;

using MultiDefines;

public class UICharacterIcon : MonoBehaviour
{
	public UIAttributeCnt	AttributeCntObj;
	public UISprite			AttributeBgSprite;
	public UISprite			IconSprite;
	public UITexture		EffectSprite;

	[SerializeField]
	private GameObject m_MultiPlayerNameTop;
	[SerializeField]
	private UILabel m_MultiPlayerNameLabel;

	// 固定表示
	public UISprite sprite;
	
	public PlayerUnitData.Class ClassType;
	
	public ParticleSystem	AttributeExpEffect;
	public int				AttributeExp;
	public int				PartyNumber;
	public PlayerUnitData.UnitAttribute	AttributeType;
	public bool				AnimationFlg;

	public Collider m_ButtonCollider;

	public GameObject m_LimitSkillTop;
	// リミットスキルポイント
	public UISlicedSprite m_LimitPointBar;
	public UISlicedSprite m_LimitPointFrame;
	public UISlicedSprite m_LimitPointLevel;
	public UISlicedSprite m_LimitPointLv;
	/// <summary>
	/// Authored full-width scale of the gauge bar, captured in Awake; SetLimitSkillPoint always
	/// scales from this, so repeated redraws never compound.
	/// </summary>
	private Vector3 m_LimitPointBarScale;
	/// <summary>
	/// Last point value drawn; Update compares it with the unit's points to decide on a redraw, and
	/// SetLimitSkillPoint uses it to detect a level rise.
	/// </summary>
	private int m_CurrentLimitPoint;
	private bool m_SealSkillPrev;
	/// <summary>
	/// Gauge bar colour indexed by the gauge level lv (0 to 2) computed in SetLimitSkillPoint.
	/// </summary>
	private static readonly Color[] LIMIT_POINT_BAR_COLOR = new Color[] { new Color(0xDC/255f, 0xF0/255f, 0x37/255f),
																		 new Color(0xF9/255f, 0x98/255f, 0x5A/255f),
																		 new Color(0xED/255f, 0x41/255f, 0x63/255f) };
	private readonly Color LIMIT_POINT_BAR_COLOR_SEAL = new Color(0.55f, 0.55f, 0.55f, 1f);
	private readonly Color LIMIT_POINT_NUM_COLOR_SEAL = new Color(0.53f, 0.53f, 0.53f, 1f);
	/// <summary>
	/// Level-up effect per level; its length (3) also fixes how many gauge levels are drawn.
	/// </summary>
	private static readonly EffectData.EffectID[] LIMIT_LV_EFFECT = new EffectData.EffectID[] { EffectData.EffectID.LIMIT_LV1, EffectData.EffectID.LIMIT_LV2, EffectData.EffectID.LIMIT_LV3 };

	// 封印スキルターン数
	[SerializeField]
	private UICounterStatic m_SealSkillCounter;
	/// <summary>
	/// Last seal-turn count pushed to the counter, so SetupSealSkillTurnCounter runs only when the
	/// count changes.
	/// </summary>
	private int m_SealSkillPrevCount;

	private Character		m_Chara;

	/// <summary>
	/// Chosen in Init: ACTIVE if the unit has an active skill, else LIMIT if it has a limit skill,
	/// OTHER for an empty slot.
	/// </summary>
	private E_SKILL_TYPE m_SkillType = E_SKILL_TYPE.ACTIVE;
	private enum E_SKILL_TYPE
	{
		OTHER,		// スキルをもっていない or すでに表示している場合
		ACTIVE,
		LIMIT,
		MAX,
	}


	//エフェクト用変数
	private static float GlobalTime = 0.0f; 
	/// <summary>
	/// Shared by every icon. GlobalTime is the glow alpha, bouncing between 0.1 and 1 at TimeScale
	/// per second. This keeps all glowing icons in step.
	/// </summary>
	private static float TimeScale  = 1.2f; 
	/// <summary>
	/// Set by the first StartEffect call in a frame so the shared time advances once per frame, not
	/// once per icon; LateUpdate clears it.
	/// </summary>
	private static bool  EffectUpdateFlg = false;

	[SerializeField]
	public ParticleSystem m_IconDeleteEffect;

	void OnDestroy()
	{
		m_ButtonCollider = null;
		m_LimitSkillTop = null;
		m_LimitPointBar = null;
		m_LimitPointFrame = null;
		m_LimitPointLevel = null;
		m_LimitPointLv = null;
	}

	/// <summary>
	/// Captures the bar's scale before any gauge redraw, and starts with Update off until Init or
	/// SetActive binds a unit.
	/// </summary>
	void Awake()
	{
		if (null != m_LimitPointBar) {
			m_LimitPointBarScale = m_LimitPointBar.transform.localScale;
		}

		this.enabled = false;

		if(m_MultiPlayerNameTop != null)
		{
			m_MultiPlayerNameTop.SetActive(false);
		}
	}


	/// <summary>
	/// Re-runs Init with the stored PartyNumber.
	/// </summary>
	public void Init()
	{
		Init(PartyNumber);
	}

	/// <summary>
	/// In multiplay, the icon material name is built from the ClassType and AttributeType fields,
	/// not from the attributeType argument, so Init assigns those fields before calling this.
	/// </summary>
	public void InitIcon(string iconName=null, PlayerUnitData.UnitAttribute attributeType = PlayerUnitData.UnitAttribute.NONE)
	{
		string iconMaterialName = null;

		if(ResidentManager.IsMultiplay())
		{
			iconMaterialName = MultiDummyResources.MakeDummyIconName(ClassType, AttributeType);
		}

		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite (IconSprite, iconName, attributeType, true, iconMaterialName);
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite (AttributeBgSprite, "chara_bg", attributeType, true);

		// Background tint is looked up by the attribute's enum value.
		AttributeBgSprite.color = GlobalDefines.IconAttributeColor[(int)attributeType];

		SetEnableButton(true);
	}

	/// <summary>
	/// Shows the name plate whenever a unit and the multiplay quest manager exist; name and colour
	/// are filled only if a player record is found for the unit's multiActorId, otherwise the label
	/// keeps its previous text.
	/// </summary>
	public void UpdatePlayerName()
	{
		if(m_MultiPlayerNameTop != null && m_MultiPlayerNameLabel != null && m_Chara != null && MultiplayQuestManager.Instance != null)
		{
			MultiPlayerData data = MultiplayQuestManager.Instance.GetPlayer(m_Chara.multiActorId);

			m_MultiPlayerNameTop.SetActive(true);
			if(data != null)
			{
				m_MultiPlayerNameLabel.text = data.userName;
				m_MultiPlayerNameLabel.color = data.GetPlayerColor();
			}
		}
		else if(m_MultiPlayerNameTop != null)
		{
			m_MultiPlayerNameTop.SetActive(false);
		}
	}

	/// <summary>
	/// With a unit, the icon reads its main attribute and class, sets up sprites, attribute count
	/// and gauge, and enables Update. If the unit has neither skill kind, m_SkillType keeps its
	/// previous value. With no unit, the visuals are hidden, exp is zeroed and the type becomes
	/// OTHER.
	/// </summary>
	public void Init(int partyIndex)
	{
		PartyNumber = partyIndex;
		Character chara = Party.GetUnit(partyIndex);
		if (chara != null)
		{
			m_Chara = chara;
			if (null == m_Chara) {
				this.enabled = false;
				return;
			}

			AttributeType = chara.CharaData.GetMainAttribute(false, false);
			ClassType = chara.CharaData.ActClass;
			InitIcon(chara.CharaData.m_UnitMaster.icon_name, AttributeType);
			AttributeCntObj.Init(PartyNumber, chara.CharaData.AttributeCnt);

			// Baseline for Update, so the exp effect plays only for gains after this point.
			AttributeExp = chara.CharaData.AttributeExp;
            
			SetupLimitSkill(chara.CharaData);
            
			this.enabled= true;

			if(m_Chara.CharaData.HasActiveSkill())
			{
				m_SkillType = E_SKILL_TYPE.ACTIVE;
			}
			else if(m_Chara.CharaData.HasLimitSkill())
			{
				m_SkillType = E_SKILL_TYPE.LIMIT;
			}
		}
		else
		{
			// 持ってたら非表示にして終わる
			AttributeCntObj.gameObject.SetActive(false);
			AttributeBgSprite.enabled = false;
			IconSprite.enabled = false;
			EffectSprite.enabled = false;
			if(null != sprite)
			{
				sprite.enabled = false;
			}
			AttributeExp = 0;

			m_SkillType = E_SKILL_TYPE.OTHER;
		}

		if ( !ResidentManager.IsMultiplay () && m_MultiPlayerNameTop != null ) {
			m_MultiPlayerNameTop.SetActive (false);
		}
			
		// The button is re-enabled in both branches; SetEnableButton still forces it off in the
		// last quest.
		SetEnableButton(true);

		// Keeps the delete effect hidden until PlayIconDeleteEffect activates it.
		m_IconDeleteEffect.gameObject.SetActive( false );
	}

	/// <summary>
	/// Shifts the icon's local z by -450 minus the parent's z; e.g. icon z 10 under a parent at z
	/// 50 becomes 10 + (-450 - 50) = -490. It also hides the fixed sprite.
	/// </summary>
	public void ChangeLastQuestIcon()
	{
		Vector3 pos = Vector3.zero;
		pos = IconSprite.transform.localPosition;

		pos.z += ( -450f - IconSprite.transform.parent.localPosition.z );
		IconSprite.transform.localPosition = pos;
		if ( sprite != null )
		{
			sprite.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Only the first caller in a frame moves GlobalTime. At a limit it clamps and reverses
	/// direction; e.g. 0.95 + 0.05 s × 1.2 = 1.01 clamps to 1 and TimeScale becomes -1.2. Every
	/// glowing icon then takes that alpha.
	/// </summary>
	void StartEffect(){
		if(!EffectUpdateFlg){
			GlobalTime += Time.deltaTime * TimeScale;
			if (GlobalTime <= 0.1f){
				TimeScale = -TimeScale;
				GlobalTime = 0.1f;
			}
			else if(GlobalTime >= 1f){
				TimeScale = -TimeScale;
				GlobalTime= 1f;
			}
			EffectUpdateFlg = true;
		}

		EffectSprite.alpha = GlobalTime;
	}

	/// <summary>
	/// Hides only this icon's glow; the shared time keeps running for the others.
	/// </summary>
	void StopEffect(){
		EffectSprite.alpha = 0f;
	}
	void InitEffect(){
		GlobalTime = 0f; 
		TimeScale = 1.2f;
	}

	void Update()
	{
		bool canOpenSkillDialog = false;
		bool checkSkill = false;

		// Falls back to OTHER if the unit reference is gone, so neither skill branch runs.
		if( ( E_SKILL_TYPE.OTHER != m_SkillType ) &&
			( null == m_Chara ) )
		{
			m_SkillType = E_SKILL_TYPE.OTHER;
		}

		switch( m_SkillType )
		{
		case E_SKILL_TYPE.ACTIVE:
			ActiveSkillManager actManager = Singleton<ActiveSkillManager>.Instance;
			if( null != actManager )
			{
				// スキルダイアログを開けるか
				canOpenSkillDialog = actManager.CanOpenSkillDialog();
				// スキル使用チェック
				checkSkill = actManager.CheckSkill( PartyNumber, m_Chara.CharaData.m_AsMaster, false, false, false );
			}
			break;
		// Point changes redraw the gauge with a possible level-up effect. A seal-state flip with
		// equal points redraws it without one, to swap to or from the grey colours.
		case E_SKILL_TYPE.LIMIT:
			int limitPoint = m_Chara.CharaData.limitPoint;
			if( m_CurrentLimitPoint != limitPoint ) {
				SetLimitSkillPoint( limitPoint, true );
			} else if( m_SealSkillPrev != m_Chara.CharaData.CheckState( CharacterData.StateBit.SealSkill ) ) {
				SetLimitSkillPoint( m_Chara.CharaData.limitPoint, false );
			}
			LimitSkillManager limitManager = Singleton<LimitSkillManager>.Instance;
			if( null != limitManager )
			{
				// スキルダイアログを開けるか
				canOpenSkillDialog = limitManager.CanOpenSkillDialog();
				// スキルが撃てるか
				checkSkill = limitManager.CheckUseAnySkill( PartyNumber );
			}
			break;
		}

		// A sealed unit never glows, whatever the managers report.
		bool notSealSkill = !m_Chara.CharaData.CheckState( CharacterData.StateBit.SealSkill );

		if(canOpenSkillDialog && checkSkill == true && notSealSkill == true)
		{
			StartEffect();
		}
		else
		{
			StopEffect();
		}

		// Plays when the unit's exp passes the cached value, except for helper units. The cache is
		// then raised, so each rise plays the effect once.
		if( AttributeExp < m_Chara.CharaData.AttributeExp &&
			m_Chara.CharaData.m_UnitData.isHelper == false &&
			null != AttributeExpEffect)
		{
			AttributeExpEffect.transform.position = EffectSprite.transform.position;
			AttributeExpEffect.Play();
			// 子パーティクルは再生しないと表示されないため
			foreach( ParticleSystem particle in AttributeExpEffect.GetComponentsInChildren<ParticleSystem>() )
			{
				particle.Play();
			}
			AttributeExp = m_Chara.CharaData.AttributeExp;
		}
			
		if( null != m_Chara && m_SealSkillPrevCount != m_Chara.CharaData.GetSealSkillEffectiveTurn() ) {
			m_SealSkillPrevCount = m_Chara.CharaData.GetSealSkillEffectiveTurn();
			SetupSealSkillTurnCounter( m_SealSkillPrevCount );
		}
	}

	// アイコンのボタン: 光っているユニットのスキルダイアログを開く
	void OnClick()
	{
		// Unbound or sealed icons ignore clicks.
		if( m_Chara == null || m_Chara.CharaData.CheckState( CharacterData.StateBit.SealSkill ) )
		{
			return;
		}
		switch( m_SkillType )
		{
		case E_SKILL_TYPE.ACTIVE:
			ActiveSkillManager actManager = Singleton<ActiveSkillManager>.Instance;
			// A tutorial quest takes skills only while its lessons allow them; while a lesson's finger is on a unit icon,
			// only that icon opens, and the finger goes on to the dialog.
			TutorialManager tutorial = ClientData.IsUnclearedTutorialQuest() ? Singleton<TutorialManager>.Instance : null;
			Transform lesson = tutorial != null ? TutoArrowBattle.PointedAt( TutoArrowBattle.E_EVENT_STEP.UNIT_ICON ) : null;
			// The non-tutorial checks match the glow test in Update, so a click opens the dialog
			// only for a glowing active-skill icon.
			if( ( tutorial == null || tutorial.mb_UseSkill ) && ( lesson == null || lesson == transform ) && actManager.CanOpenSkillDialog() && actManager.CheckSkill( PartyNumber, m_Chara.CharaData.m_AsMaster, false, false, false ) )
			{
				actManager.Dialog.Open( PartyNumber );
				// Only when a lesson pointed at this icon does the arrow move from the icon to the
				// dialog.
				if( lesson != null )
				{
					tutorial.ArrowSkill_Deactive();
					tutorial.ArrowSkillDialog_Active();
				}
			}
			break;
		case E_SKILL_TYPE.LIMIT:
			LimitSkillManager limitManager = Singleton<LimitSkillManager>.Instance;
			// Limit skills have no tutorial gate; the dialog object is activated before Open is
			// called.
			if( limitManager.CanOpenSkillDialog() && limitManager.CheckUseAnySkill( PartyNumber ) )
			{
				Singleton<SelectPanelManager>.Instance.DisableSelect( SelectPanelManager.DisableBit.Default );
				limitManager.Dialog.gameObject.SetActive( true );
				limitManager.Dialog.Open( PartyNumber );
			}
			break;
		}
	}

	/// <summary>
	/// Runs after every icon's Update, so the next frame's first StartEffect advances the shared
	/// time again.
	/// </summary>
	void LateUpdate(){
		EffectUpdateFlg = false;
	}

	public void SetActive( bool isActive )
	{
		gameObject.SetActive( isActive );

		if(m_MultiPlayerNameTop != null)
		{
			m_MultiPlayerNameTop.SetActive(isActive);
		}

		SetEnable( isActive );
	}

	/// <summary>
	/// In the last quest, glow and button stay off even when enabling. Update runs only if enabled
	/// and a unit is bound.
	/// </summary>
	private void SetEnable( bool isEnable )
	{
		AttributeCntObj.gameObject.SetActive( isEnable );
		AttributeBgSprite.enabled = isEnable;
		IconSprite.enabled = isEnable;

		if( isEnable == true && ClientData.IsLastQuest() )
		{
			EffectSprite.enabled = false;
			SetEnableButton(false);
		}
		else
		{
			EffectSprite.enabled = isEnable;
			SetEnableButton(isEnable);
		}

		if(null != sprite)
		{
			sprite.enabled = isEnable;
		}

		this.enabled = isEnable && null != m_Chara;
	}

	/// <summary>
	/// The last quest overrides any request to enable, and a missing collider is tolerated.
	/// </summary>
	private void SetEnableButton(bool isEnable)
	{
		if (ClientData.IsLastQuest())
		{
			isEnable = false;
		}
		if( null != m_ButtonCollider )
		{
			m_ButtonCollider.enabled = isEnable;
		}
	}

	/// <summary>
	/// The gauge is shown only for units with a limit skill outside the last quest, and the first
	/// draw plays no effect.
	/// </summary>
	private void SetupLimitSkill(CharacterData charaData) {
		if (charaData.HasLimitSkill() && !ClientData.IsLastQuest()) {
			SetLimitSkillPoint(charaData.limitPoint, false);
			SetActiveLimitSkillUI(true);
		} else {
			SetActiveLimitSkillUI(false);
		}
	}

	public void SetActiveLimitSkillUI(bool isActive) {
		if (null != m_LimitSkillTop) {
			m_LimitSkillTop.SetActive(isActive);
		}
	}

	/// <summary>
	/// Splits points into a level and a remainder by the per-level amount. With 100 per level and a
	/// max of 300, 250 gives lv 2 and remainder 50, a half-width bar with level-3 sprites. 300
	/// gives lv min(3, 2) = 2 and a full bar. If the per-level amount is not positive, only the
	/// cached point and seal state update.
	/// </summary>
	private void SetLimitSkillPoint(int point, bool createEffect) {
		int point1Lv = LimitSkillManager.GetLimitPoint1Lv();
		bool isSealSkill = m_Chara.CharaData.CheckState( CharacterData.StateBit.SealSkill );

		if (0 < point1Lv) {
			int point1LvRemain = point % point1Lv;
			int point1LvMax = LimitSkillManager.GetLimitPointMax();
			bool isMax = point1LvMax <= point;

			// 表示GAUGE_LV
			int gaugeLv = LIMIT_LV_EFFECT.Length;
			// 0〜(gaugeLv-1)まで
			int lv = Mathf.Min(point / point1Lv, gaugeLv - 1);
			switch (lv) {
			case 0:
				if (null != m_LimitPointLevel) {
					m_LimitPointLevel.spriteName = "lskill_lv1";
				}
				if (null != m_LimitPointFrame) {
					m_LimitPointFrame.spriteName = "lskill_gage_bg";
				}
				break;
			case 1:
				if (null != m_LimitPointLevel) {
					m_LimitPointLevel.spriteName = "lskill_lv2";
				}
				if (null != m_LimitPointFrame) {
					m_LimitPointFrame.spriteName = "lskill_gage_bg";
				}
				break;
			case 2:
				if (null != m_LimitPointLevel) {
					m_LimitPointLevel.spriteName = "lskill_lv3";
				}
				if (null != m_LimitPointFrame) {
					m_LimitPointFrame.spriteName = "lskill_gage_bg2";
				}
				break;
			}

			if (null != m_LimitPointLevel) {
				m_LimitPointLevel.color = !isSealSkill ? Color.white : LIMIT_POINT_NUM_COLOR_SEAL;
			}
			if (null != m_LimitPointFrame) {
				m_LimitPointFrame.color = !isSealSkill ? Color.white : LIMIT_POINT_NUM_COLOR_SEAL;
			}
			if (null != m_LimitPointLv) {
				m_LimitPointLv.color = !isSealSkill ? Color.white : LIMIT_POINT_NUM_COLOR_SEAL;
			}

			if (null != m_LimitPointBar) {
				// At or above max, the remainder would wrap (300 % 100 = 0), so it is forced to
				// 100 to draw a full bar.
				if (isMax) {	// Lv3MAXはゲージMAXに該当
					point1LvRemain = 100;
				}

				Vector3 scale = m_LimitPointBarScale;
				// The remainder is taken as a percentage of the authored width.
				scale.x = m_LimitPointBarScale.x * point1LvRemain / 100;
				m_LimitPointBar.transform.localScale = scale;

				Color color = !isSealSkill ? LIMIT_POINT_BAR_COLOR[ lv ] : LIMIT_POINT_BAR_COLOR_SEAL;
				m_LimitPointBar.color = color;
			}

			if (createEffect) {
				// The previous level comes from the cached points and picks the effect; e.g. going
				// from 180 to 210 gives prevLv 1 < lv 2, which plays LIMIT_LV_EFFECT[1].
				int prevLv = m_CurrentLimitPoint / point1Lv;
				// 次Lv突入 or 最大値突入した
				if( prevLv < lv ||
					( m_CurrentLimitPoint < point1LvMax && point1LvMax <= point ) ) {
					Vector3 effectPos = m_LimitSkillTop.transform.position;
					Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(LIMIT_LV_EFFECT[prevLv], effectPos, 0);
				}
			}
		}

		// Cached even when nothing was drawn, so Update stops requesting redraws for this state.
		m_CurrentLimitPoint = point;
		m_SealSkillPrev = isSealSkill;
	}

	/// <summary>
	/// Compares the new count with the counter's current value. Going from 0 to a positive count
	/// plays one effect, and going from positive to 0 plays another. It then stores the count and
	/// shows the counter only while it is positive.
	/// </summary>
	private void SetupSealSkillTurnCounter( int counter )
	{
		if( null == m_SealSkillCounter ) {
			return;
		}
		// 封印が発動したら
		if( m_SealSkillCounter.Counter == 0 && 0 < counter ) {
			Vector3 sealEffectPos = m_LimitSkillTop.transform.position + Vector3.down * 0.1f;
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(
				EffectData.EffectID.DAMAGE1, sealEffectPos, 0 );
		}
		// 解除されたら
		if( 0 < m_SealSkillCounter.Counter && counter == 0 ) {
			Vector3 sealEffectPos = m_LimitSkillTop.transform.position + Vector3.down * 0.1f;
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(
				EffectData.EffectID.PANEL_PRESS, sealEffectPos, 0 );
		}
		m_SealSkillCounter.Counter = counter;
		// 表示・非表示
		bool isUiActive = m_SealSkillCounter.gameObject.activeSelf;
		// Toggles the counter only when its visibility disagrees with whether the count is above
		// zero.
		if( 0 < counter != isUiActive ) {
			m_SealSkillCounter.gameObject.SetActive( !isUiActive );
		}
	}

	public void ResetAttributeUI()
	{
		if( AttributeCntObj != null )
		{
			AttributeCntObj.ResetCountUI();
		}
	}

	public void PlayIconDeleteEffect()
	{
		m_IconDeleteEffect.gameObject.SetActive( true );
	}

	/// <summary>
	/// Reports the delete particle's playing state.
	/// </summary>
	public bool IsPlayIconDeleteEffect()
	{
		return m_IconDeleteEffect.isPlaying;
	}

}
