/*
 * Runs the last-quest vanishing sequence, in which the party's icons are removed one by one behind
 * cut-ins while the leader model plays staged delete effects. Start switches the component off
 * outside the last quest; otherwise Initialize must be called before anything else acts. External
 * calls to UpdatePhase advance the phase by one, and the cut-in phases call PlayCutIn, which
 * starts the Update state machine: WAIT_CUT_IN, WAIT_CUT_IN_FINISH, WAIT_ICON_EFFECT, then NONE.
 * Each pass removes the icon at m_PartyIndex and steps the index down; after slot 0,
 * m_FinishLastQuest is set.
 */
using UnityEngine;

/* ラストクエストの消滅演出を管理する
 */ 
public class LastQuestManager_V990 : Singleton<LastQuestManager_V990>
{
	//フェーズ
	private enum E_PHASE
	{
		PHASE0 = 0,			//ドーブル消滅
		PHASE1,				//カメラワーク
		PHASE2,				//カットイン(1)
		PHASE3,				//ボスキャラクター（3B）消滅Flash
		PHASE4,				//カットイン(2)
		PHASE5,				//ボスキャラクター崩れ
		PHASE6,				//カットイン(3)
		PHASE7,				//ボスキャラクター（2B）消滅Flash
		PHASE8,				//カットイン(4)
		ALL
	}
	
	//Updateの状態
	private enum E_UPDATE_STATE
	{
		NONE = 0,				//何もしないよ
		INIT,					//初期化待ち
		WAIT_CUT_IN,			//カットイン再生待ち
		WAIT_CUT_IN_FINISH,		//カットイン終了待ち
		WAIT_ICON_EFFECT,		//アイコンエフェクト終了待ち
		
		ALL
	}
	
	//==========public==============
	[HideInInspector]
	public bool m_FinishLastQuest = false;

	/// <summary>
	/// Set by each cut-in phase in UpdatePhase and cleared once that cut-in's icon has finished
	/// deleting.
	/// </summary>
	[HideInInspector]
	public bool m_IsPlayDeleteIconEffect = false;
	
	//==========private=============
	[SerializeField]
	private UICharacterIcon[] m_DeleteIconObj;
	
	/// <summary>
	/// Animation on a parent of the first icon; it plays the per-slot "icon_delete_N" clips for
	/// every slot.
	/// </summary>
	private	Animation m_ParentIconAnimation;
	
	/// <summary>
	/// Set by PlayCutIn and nulled at the start of each UpdatePhase call; the WAIT states in Update
	/// read it.
	/// </summary>
	private Animation	m_LastQuestCutInAnim;
	[SerializeField]
	private GameObject[] m_CutInObj;
	[SerializeField]
	private UISprite m_CutInSprite;
	[SerializeField]
	private UILabel	m_CutInText;
	[SerializeField]
	private Material m_CutInMat;
	
	private Animation[]  m_CutInObjAnim;
	private Animation m_CutInSpriteAnim;
	private Animation m_CutInTextAnim;

	private Character	m_Leader;
	
	[SerializeField]
	private GameObject m_CharaModelDeleteController;
	
	//状態
	private E_PHASE			m_CurrentPhase			= E_PHASE.PHASE0;
	/// <summary>
	/// Slot of the next icon to delete, counting down from the last slot. Cut-in objects use 3 -
	/// m_PartyIndex, so with four icons the first cut-in uses m_CutInObj[0] and the clip
	/// "LastCutin_out_01".
	/// </summary>
	private int				m_PartyIndex;
	/// <summary>
	/// Holds an E_UPDATE_STATE as int; INIT does nothing until PlayCutIn switches it to
	/// WAIT_CUT_IN.
	/// </summary>
	private int				m_Mode					= (int)E_UPDATE_STATE.INIT;
	
	private	bool			m_IsInitialized;		//Initalizeがコールされたかどうか
	/////////////////////////////////////
	//初期化
	/////////////////////////////////////
	void Start()
	{
		//クエスト内でなければ全て初期化、以下処理を行わない
		if( !ClientData.IsLastQuest() )
		{
			m_CharaModelDeleteController.SetActive(false);
			enabled = false;
			return;
		}
		
		m_PartyIndex		= m_DeleteIconObj.Length - 1;
			
		if( m_DeleteIconObj[0] != null )
		{
			m_ParentIconAnimation = m_DeleteIconObj[0].GetComponentInParent<Animation>();
		}
		
		m_CutInObjAnim		= new Animation[m_CutInObj.Length];
		for( int i = 0; i < m_CutInObj.Length; ++i )
		{
			m_CutInObjAnim[i] = m_CutInObj[i].GetComponent<Animation>();
		}
		
		// The sprite's animation lives on its parent, the text's on the label itself.
		m_CutInSpriteAnim	= m_CutInSprite.transform.parent.GetComponent<Animation>();
		m_CutInTextAnim		= m_CutInText.GetComponent<Animation>();
		
		// Update, UpdatePhase and PlayCutIn return early until Initialize sets this.
		m_IsInitialized		= false;
	}
	
	public void Initialize()
	{
		m_Leader = Party.GetLeaderUnit();
		// 消失スキンに変更=================================================
		UIColorFade	tmpFade	= m_CharaModelDeleteController.GetComponent<UIColorFade>();
		if(	( tmpFade != null ) && ( m_Leader != null ) )
		{
			SkinnedMeshRenderer tmpRenderer	= m_Leader.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			// Every material of the leader's first SkinnedMeshRenderer is appended to the fade's
			// target list; a second Initialize call appends them again.
			Material[] currentMat			= tmpRenderer.materials;
			for( int i = 0; i < tmpRenderer.materials.Length; ++i )
			{
				tmpFade.m_TargetMaterial.Add( tmpRenderer.materials[i] );
			}
		}
		m_IsInitialized		= true;
	}
	
	private void ChangeModelCameraLayer( int layer )
	{
		// キャラクターのレイヤーを変更する（UnitModel / Default）
		m_Leader.gameObject.layer = layer;
		
		// Iterating a Transform visits direct children only, so deeper descendants keep their
		// layer; the same holds for the effect objects below.
		foreach( Transform trans in m_Leader.gameObject.transform ){
			trans.gameObject.layer = layer;
		}
		
		if( m_Leader.m_DeleteEffect_01 != null ){
			ChangeLayer_ChildObj( m_Leader.m_DeleteEffect_01.gameObject, layer );
		}
		
		if( m_Leader.m_DeleteEffect_02 != null ){
			ChangeLayer_ChildObj( m_Leader.m_DeleteEffect_02.gameObject, layer );
		}
		
		if( m_Leader.m_DeleteEffect_03 != null ){
			ChangeLayer_ChildObj( m_Leader.m_DeleteEffect_03.gameObject, layer );
		}
	}
	
	/// <summary>
	/// レイヤー　Unitmodel
	/// </summary>
	public void ChangeLayer_UnitModel()
	{
		ChangeModelCameraLayer( LayerMask.NameToLayer("UnitModel") );
	}
	
	/// <summary>
	/// レイヤー　Default
	/// </summary>
	public void ChangeLayer_Default()
	{
		ChangeModelCameraLayer( LayerMask.NameToLayer("Default") );
	}
	
	/// <summary>
	/// 与えられた親の子供レイヤー設定
	/// </summary>
	/// <param name='parent'>
	/// 親
	/// </param>
	private void ChangeLayer_ChildObj( GameObject parent, int layer )
	{
		foreach( Transform trans in parent.transform ){
			trans.gameObject.layer = layer;
		}
	}
	
	////////////////////////////////////
	//以下駆動
	/////////////////////////////////
	
	//メインの処理
	void Update()
	{
		if(	false == m_IsInitialized )
		{
			return;
		}
		if( m_Mode == (int)E_UPDATE_STATE.NONE )
		{
			return;
		}
		
		switch( m_Mode )
		{
		case (int)E_UPDATE_STATE.INIT:
			break;
		case (int)E_UPDATE_STATE.WAIT_CUT_IN:
			// Advances only when the cut-in object, sprite and text animations all exist and have
			// stopped; a missing one leaves the state here.
			if( m_CutInObjAnim[3 - m_PartyIndex]  != null &&
				m_CutInSpriteAnim != null &&
				m_CutInTextAnim != null &&
				m_CutInObjAnim[3 - m_PartyIndex].isPlaying == false &&
				m_CutInSpriteAnim.isPlaying == false &&
				m_CutInTextAnim.isPlaying == false &&
				m_PartyIndex < m_DeleteIconObj.Length )
			{
				bool ret = false;
				// The clip suffix counts up as slots count down: m_PartyIndex 3 gives
				// "LastCutin_out_01", 0 gives "LastCutin_out_04".
				ret = m_LastQuestCutInAnim.Play( "LastCutin_out_0" + (int)( 4 - m_PartyIndex ) );

				m_Mode = (int)E_UPDATE_STATE.WAIT_CUT_IN_FINISH;
			}
			
			break;
		case (int)E_UPDATE_STATE.WAIT_CUT_IN_FINISH:
			if( m_LastQuestCutInAnim.isPlaying == false )
			{
				bool ret = false;
				m_DeleteIconObj[m_PartyIndex].PlayIconDeleteEffect();
				
				if( m_ParentIconAnimation != null ){
					// Clip number is slot plus one, e.g. slot 3 plays "icon_delete_4".
					ret = m_ParentIconAnimation.Play( "icon_delete_" + (m_PartyIndex+1) );
				}
				
				
				// Only the last icon, slot 0, also starts the character model delete animation.
				if( m_PartyIndex <= 0 ){
					Animation anim = m_CharaModelDeleteController.GetComponent<Animation>();
					if(anim != null){
						ret = anim.Play();
					}
				}
				
				//現状ここで消えていても問題なかった。(カットインが1秒後にはいる為)
				if( m_Leader != null )
				{
					// The phase here is the one current when the cut-in ends: PHASE6 swaps leader
					// effect 01 for 02, PHASE8 swaps 02 for 03; effect 01 itself starts in
					// UpdatePhase at PHASE3.
					switch( m_CurrentPhase )
					{
						//ボス1
					case E_PHASE.PHASE3:
						break;
						//ボス1
					case E_PHASE.PHASE6:
						m_Leader.m_DeleteEffect_01.Stop();
						m_Leader.m_DeleteEffect_01.gameObject.SetActive(false);
						m_Leader.m_DeleteEffect_02.Play();
						break;
						//ボス2
					case E_PHASE.PHASE8:
						m_Leader.m_DeleteEffect_02.Stop();
						m_Leader.m_DeleteEffect_02.gameObject.SetActive(false);
						m_Leader.m_DeleteEffect_03.Play();
						break;
					}
				}
				m_Mode = (int)E_UPDATE_STATE.WAIT_ICON_EFFECT;		//アイコンエフェクト終了を待つ
			}
			break;
		case (int)E_UPDATE_STATE.WAIT_ICON_EFFECT:
			// Waits for the cut-in animation, the icon's delete effect and the parent icon
			// animation all to stop.
			if( !m_LastQuestCutInAnim.isPlaying && !m_DeleteIconObj[m_PartyIndex].IsPlayIconDeleteEffect() && !m_ParentIconAnimation.isPlaying )
			{
				m_IsPlayDeleteIconEffect = false;
				if( m_PartyIndex == 0 )
				{
					// After slot 0 the screen mask runs and the finish flag is raised; mode NONE
					// then keeps Update idle.
					Singleton<GameManager>.Instance.UpdateScreenMask(1.5f);
					m_FinishLastQuest		= true;
				}
				else
				{
					m_PartyIndex--;
				}
				
				m_Mode = (int)E_UPDATE_STATE.NONE;
			}
			break;
		}
	}
	
	//最後のオブジェクト消滅のタイミングを変更する
	//余り好ましくないが、アニメーション順をそのまま取るので、UpdateのMode遷移リミットまでの値をあつかっている
	//このインクリメントはカットインと共に行われる。
	public void UpdatePhase()
	{
		if(	false == m_IsInitialized )
		{
			return;
		}
		// Cleared before the PHASE8 check, so it is nulled even when the phase no longer advances.
		m_LastQuestCutInAnim		= null;
		
		if(	m_CurrentPhase != E_PHASE.PHASE8 )
		{
			// Starting from PHASE0 the first call lands on PHASE1; cut-ins follow at PHASE2,
			// PHASE4, PHASE6 and PHASE8, four in all, each consuming one slot of m_PartyIndex.
			m_CurrentPhase = (E_PHASE)m_CurrentPhase + 1;
			//=========================================================================
			//ここでフェーズ毎のカットインと、ドーブル消滅エフェクトに必要な処理挿入する
			switch( m_CurrentPhase )
			{
				//ドーブル消滅
			case E_PHASE.PHASE0:
				//ドーブル側で判定処理は行う為、特に必要はない
				break;
			/////////////////////////////////////
			//ボス部消滅第一段階
			/////////////////////////////////////
			case E_PHASE.PHASE1:
				//EffectはUpdate内で行う
				Singleton<GameManager>.Instance.UpdateScreenMask( 1.5f );
				break;
			case E_PHASE.PHASE2:
				//カットイン
				PlayCutIn();
				m_IsPlayDeleteIconEffect	= true;
				break;
			case E_PHASE.PHASE3:
				//ボス部消滅
				Singleton<GameManager>.Instance.UpdateScreenMask( 1.5f );
				if( m_Leader != null ){
					m_Leader.m_DeleteEffect_01.Play();
				}
				break;
			
			/////////////////////////////////////	
			//ボス部維持第一段階
			/////////////////////////////////////
			case E_PHASE.PHASE4:
				//カットイン
				PlayCutIn();
				m_IsPlayDeleteIconEffect	= true;
				break;
			case E_PHASE.PHASE5:
				//ボス崩れ
				break;
			/////////////////////////////////////
			//ボス維持
			/////////////////////////////////////
			case E_PHASE.PHASE6:
				//画面マスク
				Singleton<GameManager>.Instance.UpdateScreenMask( 1.5f );
				//カットイン
				PlayCutIn();
				m_IsPlayDeleteIconEffect	= true;
				break;
			case E_PHASE.PHASE7:
				//ボス消滅エフェクト
				break;
			case E_PHASE.PHASE8:
				//カットイン
				PlayCutIn();
				m_IsPlayDeleteIconEffect	= true;
				break;
			
			//終了
			default:
				//特に処理しない
				break;
			}
		}
	}
	
	private void PlayCutIn()
	{
		if(	false == m_IsInitialized )
		{
			return;
		}
		
		m_CutInObj[3 - m_PartyIndex].SetActive( true );
		m_CutInSprite.transform.parent.gameObject.SetActive(true);
		m_CutInText.gameObject.SetActive( true );
		
		//=====カットイン画像切り替え===
		int unitId			= Party.GetUnit( m_PartyIndex ).CharaData.m_UnitMaster.flag_no;
		bool bKeepSameUnit	= false;
		string sFile;
		UIAtlas atlas;
		Singleton<ResidentManager>.Instance.GetBattleCutinFaceSpriteInfo(unitId, out sFile, out atlas, bKeepSameUnit);
		
		//カットイン画像切り替え
		m_CutInSprite.atlas		= null;
		m_CutInSprite.spriteName= null;
		m_CutInSprite.atlas		= atlas;
		m_CutInSprite.spriteName= sFile;
		
		//テキスト切り替え				
		string tmpString		= Party.GetUnit( m_PartyIndex ).CharaData.m_UnitMaster.last_text;
		// An empty last_text is replaced by a row of dots; a null one is not equal to string.Empty
		// and is assigned as is.
		if( tmpString == string.Empty ){
			tmpString			= "・・・・・・";
		}
		m_CutInText.text		= tmpString;
		
		// Taken from the parent of m_CutInObj[m_PartyIndex]; WAIT_CUT_IN_FINISH and
		// WAIT_ICON_EFFECT wait on this animation.
		m_LastQuestCutInAnim		= m_CutInObj[m_PartyIndex].transform.parent.GetComponent<Animation>();
		if( m_LastQuestCutInAnim != null )
		{
			m_LastQuestCutInAnim.transform.localScale = Vector3.one;
			if( m_CutInObjAnim[3 - m_PartyIndex]  != null )
			{
				if( m_CutInMat != null ){
					// Material alpha, sprite alpha and text alpha are each reset to 1 before their
					// animation restarts.
					m_CutInMat.SetFloat( "_Alpha", 1.0f );
				}
				m_CutInObjAnim[3 - m_PartyIndex].Play();
			}
			if( m_CutInSpriteAnim != null )
			{
				m_CutInSprite.alpha	= 1.0f;
				m_CutInSpriteAnim.Play();
			}
			if( m_CutInTextAnim != null )
			{
				m_CutInText.alpha	= 1.0f;
				m_CutInTextAnim.Play();
			}
		}
		
		// Set even if some animations were missing, which hands control to Update.
		m_Mode = (int)E_UPDATE_STATE.WAIT_CUT_IN;
	}
	
	public void Pause()
	{
	}
}
