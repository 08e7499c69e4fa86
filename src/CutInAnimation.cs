/*
 * Drives one cut-in display. The Init overloads fill the sprites, label text and effect toggles,
 * either for an ally unit (CharacterData) or for an enemy (master data). StartAnimation arms a
 * countdown. When that countdown runs out, Update activates the object, may play the full-power
 * particle effects, and starts the per-sprite and label animations. The root Animation on the same
 * object is looked up in Init and driven separately through the Play, Rewind and Reset methods.
 * The face sprite name is kept so that UpdateUnitIcon and PlayCutInAnimation can reapply the icon
 * to the resident atlas later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// カットインのアニメーションを制御するクラス.
/// (カットイン用エフェクトも含む)
/// </summary>
public class CutInAnimation : MonoBehaviour
{
	private const string NORMAL_SPRITE_NAME			= "comB_cutin_bg";
	private const string SP_SPRITE_NAME				= "super_cutin_enemy";
	/// <summary>
	/// The text scale is written to both x and y of the label by the enemy Init, while the
	/// BG_SCALE_Y values replace only the y scale of CutInBG[0].
	/// </summary>
	private const float NORMAL_TEXT_SCALE			= 40.0f;
	private const float NORMAL_BG_SCALE_Y			= 81.0f;
	private const float SP_TEXT_SCALE				= 52.0f;
	private const float SP_BG_SCALE_Y				= 163.0f;

	/// <summary>
	/// Face icon (CutInBG[1]) scales that SetupIconSpirte applies for the special and normal enemy
	/// cut-ins.
	/// </summary>
	private static readonly Vector3 SP_ICON_SCALE	= new Vector3(128, 73, 1);
	private static readonly Vector3 NORMAL_ICON_SCALE = new Vector3(89, 38, 1);

	/// <summary>
	/// Shared by all instances: it is created by the first ally Init and assigned to every ally
	/// cut-in's UpdateHandler until AutoOff replaces it for that instance.
	/// </summary>
	private static Handler tk;

	/// <summary>
	/// Set by StartAnimation and cleared by Update once m_Delay, reduced by frame time each frame,
	/// drops below zero.
	/// </summary>
	private bool	m_IsPlayCutin		= false;
	private float	m_Delay				= 0f;
	/// <summary>
	/// Must be set before the ally Init, which passes it to the face sprite lookup and skips
	/// MakePixelPerfect when it is true; it is also passed to EventCutIn.SetCriticalBG.
	/// </summary>
	public bool		mb_Leader			= false;

	/// <summary>
	/// カットインで表示するスプライト群
	/// </summary>
	public List<UISprite>	CutInBG;

	/// <summary>
	/// リーダースキル名を表示するラベル
	/// </summary>
	public UILabel				CutInLabel;

	/// <summary>
	/// 通常カットイン.
	/// </summary>
	public UIAtlas	m_NormalCutinAtlas;
	
	/// <summary>
	/// 確率カットイン.
	/// </summary>
	public UIAtlas	m_SpCutinAtlas;

	/// <summary>
	/// CutInBG へのアニメーション参照
	/// </summary>
	UnityEngine.Animation[]	m_CutInBgAnim;

	/// <summary>
	/// CutInLabel へのアニメーション参照
	/// </summary>
	UnityEngine.Animation	m_CutInLabelAnim;

	/// <summary>
	/// The Animation on this GameObject, fetched by the first Init; until then the root-animation
	/// methods do nothing.
	/// </summary>
	UnityEngine.Animation	m_RootAnimation;

	public Handler UpdateHandler { get; set; }

	void OnDestroy()
	{
		m_RootAnimation		= null;
		m_CutInLabelAnim	= null;
		Util.Release<UnityEngine.Animation>( ref m_CutInBgAnim );
	}

	/// <summary>
	/// カットインのルートアニメーションが、再生中かどうかを返す。
	/// </summary>
	/// <returns></returns>
	public bool IsPlayingRootAnimation()
	{
		if( m_RootAnimation == null )
		{
			return false;
		}

		return m_RootAnimation.isPlaying;
	}

	/// <summary>
	/// カットインのルートアニメーションを再生する。
	/// </summary>
	public void PlayRootAnimation()
	{
		if( m_RootAnimation != null )
		{
			m_RootAnimation.Play();
		}
	}

	/// <summary>
	/// カットインのルートアニメーションを再生する。
	/// </summary>
	/// <param name="strClipName"></param>
	public void PlayRootAnimation( string strClipName )
	{
		if( m_RootAnimation != null )
		{
			m_RootAnimation.Play( strClipName );
		}
	}

	/// <summary>
	/// カットインのルートアニメーションをリセットする。
	/// </summary>
	public void ResetRootAnimation( Vector3 scrOutPos )
	{
		// Stop followed by Rewind returns the clip to its start; the object is then restored to
		// unit scale, parked at scrOutPos and deactivated.
		if( m_RootAnimation != null )
		{
			m_RootAnimation.Stop();
			m_RootAnimation.Rewind();
			transform.localScale = Vector3.one;
			transform.position = scrOutPos;
			gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// カットインのルートアニメーションをリワインド後に再生する。
	/// </summary>
	public void RewindAndPlayRootAnimation()
	{
		if ( m_RootAnimation != null )
		{
			m_RootAnimation.Rewind();
			m_RootAnimation.Play();
		}
	}

	/// <summary>
	/// SuperFlg is set true by the ally Init for criticalState 2, false for 1 and 3, and left
	/// unchanged for any other value. mb_Over6 is the inverse of useMakePixPerfect for allies and
	/// is false for enemies.
	/// </summary>
	bool SuperFlg		= false;
	bool mb_Over6		= false;

	[SerializeField]
	ParticleSystem m_Effect_FullPower	=null;	// フルパワーのエフェクト

	/// <summary>
	/// Used as elements 0 and 1 by the enemy code: element 0 is enabled for both enemy cut-in
	/// kinds, element 1 only for the special one.
	/// </summary>
	[SerializeField]
	ParticleSystem[] m_LeaderEffect		=null;	// フルパワーのエフェクト(リーダー設定時のみ)

	/// <summary>
	/// Face sprite name stored by the ally Init, reused by PlayCutInAnimation and UpdateUnitIcon to
	/// reapply the icon.
	/// </summary>
	string			m_SpriteName		=null;

	/// <summary>
	/// True after the enemy Init and false after the ally Init; PlayEffect plays the m_LeaderEffect
	/// systems only when it is true.
	/// </summary>
	bool m_IsEnemy						=false;

	/// <summary>
	/// Ally setup moves both sprites to x = -800 and takes the face icon from ResidentManager by
	/// flag_no. The label text comes from criticalState: 1 and 2 use ct_text or sct_text, or
	/// sct6_text when mb_Over6 is set; 3 uses a slot-zero game text; 4 uses multi_b_text; any other
	/// value keeps "No Setting.". The object is left inactive until Update shows it.
	/// </summary>
	public void Init( CharacterData cData, byte criticalState, bool useMakePixPerfect )
	{
		// Both sprites are used by index, so CutInBG needs at least two entries.
		CutInBG[0].transform.localPosition	= new UnityEngine.Vector3( -800, 0, 0 );
		CutInBG[1].transform.localPosition	= new UnityEngine.Vector3( -800, 0, 0 );

		// 通常CUTIN6キャラフラグ
		mb_Over6	= !useMakePixPerfect;

		// まずはいったん削除
		string texName;
		UIAtlas texAtlas;

		// 顔アイコンの画像設定(ポーズ中にロードすることもあるので、アトラス指定＋スプライト指定)
		CutInBG[1].atlas		= null;
		CutInBG[1].spriteName	= string.Empty;
		// The sprite name and atlas come back as out parameters.
		Singleton<ResidentManager>.Instance.GetBattleCutinFaceSpriteInfo( cData.m_UnitData.master.flag_no, out texName, out texAtlas, mb_Leader );
		CutInBG[1].atlas		= texAtlas;
		CutInBG[1].spriteName	= texName;
		m_SpriteName			= texName;

		// リーダー以外はピクセルパーフェクト
		if( mb_Leader == false )
		{
			CutInBG[1].MakePixelPerfect();
		}

		// テキストを設定
		string text = "No Setting.";

		// クリティカルかローリングスラッシュのカットインのセリフ設定
		if( criticalState == 1 )
		{
			// 通常CUTIN6キャラは S_CUTIN6Text にセットしてAPPにある
			if( !mb_Over6 )
			{
				text = cData.m_UnitMaster.ct_text;
			}
			else
			{
				text = cData.m_UnitMaster.sct6_text;
			}

			SuperFlg = false;
		}
		else if( criticalState == 2 )
		{
			// “必ずクリティカルが出るスキル使用時”のカットインと最大確率表示になる条件以降は special_text の参照をやめる
			if( !mb_Over6 )
			{
				text = cData.m_UnitMaster.sct_text;
			}
			else
			{
				text = cData.m_UnitMaster.sct6_text;
			}
			SuperFlg = true;
		}
		else if( criticalState == 3 )
		{
			// SlotOfZero is consumed here: it is reset after choosing SLOT_ZERO4_UI, so the next
			// state-3 cut-in for this unit gets SLOT_ZERO3_UI unless the flag is set again.
			if ( cData.SlotOfZero == true )
			{
				text	= GameText.Get( "SLOT_ZERO4_UI" );
				cData.SlotOfZero	= false;
			}
			else
			{
				text	= GameText.Get( "SLOT_ZERO3_UI" );
			}

			SuperFlg	= false;
		}
		else if( criticalState == 4 )
		{
			text = cData.m_UnitMaster.multi_b_text;
		}

		if( tk == null )
		{
			tk = new Handler( (Action)(() => {}) );
		}
		this.UpdateHandler = tk;

		if( CutInLabel != null )
		{
			this.CutInLabel.text = text;
			// The label starts hidden; PlayCutInAnimation shows it again when its animation
			// starts.
			this.CutInLabel.gameObject.SetActiveRecursively( false );
		}

		if ( m_RootAnimation == null )
		{
			m_RootAnimation = GetComponent< UnityEngine.Animation >();
		}

		// CutInBG参照たち
		m_CutInBgAnim	= new UnityEngine.Animation[ CutInBG.Count ];
		// The array is rebuilt on every ally Init, with one entry per CutInBG sprite and in the
		// same order.
		for ( int i = 0; i < CutInBG.Count; i++ )
		{
			m_CutInBgAnim[ i ] = CutInBG[ i ].GetComponent< UnityEngine.Animation >();
		}

		// CutInLabel 参照
		if( CutInLabel != null )
		{
			m_CutInLabelAnim = CutInLabel.GetComponent< UnityEngine.Animation >();
		}

		// エネミーのカットインでない
		gameObject.active	= false;
		// The enemy Init does not rebuild m_CutInBgAnim or m_CutInLabelAnim, so they keep what an
		// earlier ally Init stored, or null.
		m_IsEnemy			= false;
	}

	/// <summary>
	/// Enemy setup: normalCutin chooses the background sprite and its y scale, the front effects,
	/// the face icon template and scale, and the label text and scale.
	/// </summary>
	public void Init( MasterDataRTD.UnitMaster cMasterData, bool normalCutin )
	{
		CutInBG[0].transform.localPosition	= new UnityEngine.Vector3( -800, 0, 0 );
		CutInBG[1].transform.localPosition	= new UnityEngine.Vector3( -800, 0, 0 );

		// エネミーはcutin6未対応
		mb_Over6	= false;

		UISprite targetSprite = CutInBG[0];
		if( targetSprite != null )
		{
			bool normalEnable	= false;
			bool spEnable		= false;
			if( !normalCutin )
			{
				// 敵が放つバフの確率カットイン画像に差し替え
				targetSprite.atlas		= null;
				targetSprite.spriteName	= string.Empty;
				targetSprite.atlas		= m_SpCutinAtlas;
				targetSprite.spriteName	= SP_SPRITE_NAME;

				// サイズ変更
				UnityEngine.Vector3 localScale	= targetSprite.transform.localScale;
				localScale.y					= SP_BG_SCALE_Y;
				targetSprite.transform.localScale = localScale;
				normalEnable					= true;
				spEnable						= true;
			}
			else
			{
				// 敵が放つバフの通常カットイン画像に差し替え
				targetSprite.atlas		= null;
				targetSprite.spriteName	= string.Empty;
				targetSprite.atlas		= m_NormalCutinAtlas;
				targetSprite.spriteName	= NORMAL_SPRITE_NAME;

				// サイズ変更
				UnityEngine.Vector3 localScale	= targetSprite.transform.localScale;
				localScale.y					= NORMAL_BG_SCALE_Y;
				targetSprite.transform.localScale = localScale;
				normalEnable					= true;
				spEnable						= false;
			}

			// 前面エフェクトの差し替え
			if(    m_LeaderEffect[0] != null
				&& m_LeaderEffect[0].gameObject.activeSelf != normalEnable )
			{
				// activeSelf is compared first, so SetActive runs only when the state actually
				// changes.
				m_LeaderEffect[0].gameObject.SetActive( normalEnable );
			}

			if(    m_LeaderEffect[1] != null
				&& m_LeaderEffect[1].gameObject.activeSelf != spEnable )
			{
				m_LeaderEffect[1].gameObject.SetActive( spEnable );
			}

			// NPC顔アイコンセット
			SetupIconSpirte( cMasterData.flag_no, normalCutin );
		}

		// テキストを設定
		if( CutInLabel != null )
		{
			string text					= "No Setting.";
			UnityEngine.Vector3 localScale	= CutInLabel.transform.localScale;

			// Normal enemy cut-ins show ct_text at scale 40, and special ones show sct6_text at
			// scale 52.
			if( normalCutin )
			{
				text = cMasterData.ct_text;
				localScale.x = localScale.y = NORMAL_TEXT_SCALE;
			}
			else
			{
				text = cMasterData.sct6_text;
				localScale.x = localScale.y = SP_TEXT_SCALE;
			}

			this.CutInLabel.text		= text;
			CutInLabel.transform.localScale = localScale;
		}

		if( m_RootAnimation == null )
		{
			m_RootAnimation = GetComponent< UnityEngine.Animation >();
		}

		// エネミーのカットインだよ
		m_IsEnemy = true;
	}

	/// <summary>
	/// カットイン顔アイコンのセットアップ
	/// </summary>
	void SetupIconSpirte( int charaFlagID, bool isNormalCutin )
	{
		// The icon name is the director's template formatted with charaFlagID as argument 0.
		UISprite targetSprite = CutInBG[1];
		if( targetSprite == null )
		{
			return;
		}

		// 差し替え
		string template = string.Empty;
		if( isNormalCutin )
		{
			template = CutInDirector.ENEMY_CUTIN_NORMAL_SPRITE;
			targetSprite.transform.localScale = NORMAL_ICON_SCALE;
		}
		else
		{
			template = CutInDirector.ENEMY_CUTIN_SPECIAL_SPRITE;
			targetSprite.transform.localScale = SP_ICON_SCALE;
		}

        CutInBG[1]			= null;
		targetSprite.spriteName	= string.Empty;
		targetSprite.spriteName	= string.Format( template, charaFlagID );
		targetSprite.MakePixelPerfect();
        CutInBG[1] = targetSprite;
	}

	/// <summary>
	/// Runs the countdown. On the first frame where m_Delay goes negative, the object tree is
	/// activated, effects play and the animations start, then the flag is cleared so this happens
	/// once per StartAnimation. For example, StartAnimation(0.2f) at 60 fps fires on about the
	/// thirteenth frame, and a delay of 0 fires on the next Update.
	/// </summary>
	void Update()
	{
		if( m_IsPlayCutin )
		{
			m_Delay -= UnityEngine.Time.deltaTime;
			if( m_Delay < 0 )
			{
				base.gameObject.SetActiveRecursively( true );

				// USERカットインである、かつ確定打演出
				if( !mb_Over6 )
				{
					// For ally cut-ins without mb_Over6, the full-power effect plays only when
					// SuperFlg is set; in the other case it always plays.
					if( SuperFlg )
					{
						// The director's shared counter is reset to 0 once it exceeds 3, before
						// PlayEffect adds one.
						if ( Singleton<CutInDirector>.Instance.m_EffectCount > 3 )
						{
							Singleton<CutInDirector>.Instance.m_EffectCount	= 0;
						}

						PlayEffect();
					}
				}
				else
				{
					PlayEffect();
				}
				PlayCutInAnimation();
				m_IsPlayCutin = false;
			}
		}
	}

	/// <summary>
	/// Called only from Update once the delay has expired.
	/// </summary>
	void PlayCutInAnimation()
	{
		EventCutIn evc = this.GetComponent<EventCutIn>();
		if( evc != null )
			evc.SetCriticalBG( mb_Leader, true );

		// Re-applies the resident cut-in atlas when the icon has no atlas while the resident one
		// is loaded, for example when the icon was cleared during loading.
		if( CutInBG[1].atlas == null && Singleton<ResidentManager>.Instance.m_CutIn != null )
		{
			CutInBG[ 1 ].atlas		= Singleton<ResidentManager>.Instance.m_CutIn;
			CutInBG[ 1 ].spriteName	= m_SpriteName;
		}

		// The null test in the loop condition skips the background animations when no ally Init
		// has built the array.
		for ( int i = 0; m_CutInBgAnim != null && i < m_CutInBgAnim.Length; i++ )
		{
			m_CutInBgAnim[ i ].Play();
		}

		if ( m_CutInLabelAnim != null )
		{
			m_CutInLabelAnim.gameObject.SetActiveRecursively( true );
			m_CutInLabelAnim.Play();
		}
	}

	/// <summary>
	/// This only arms the countdown; calling it again before the delay runs out restarts it with
	/// the new value.
	/// </summary>
	public void StartAnimation( float delay )
	{
		this.m_Delay		= delay;
		this.m_IsPlayCutin	= true;
	}

	/// <summary>
	/// Gives this instance its own handler. Each time it is run, it hides the whole object tree if
	/// the root animation is not playing, which includes the case where no root Animation was
	/// found.
	/// </summary>
	public void AutoOff()
	{
		this.UpdateHandler = new Handler( () =>
		{
			if ( IsPlayingRootAnimation() == false )
			{
				this.gameObject.SetActiveRecursively( false );
			}
		} );
	}

	/// <summary>
	/// 確定打用エフェクトを再生
	/// </summary>
	void PlayEffect()
	{
		if( m_Effect_FullPower != null )
		{
			// The full-power effect is moved to the cut-in's position before it plays, and each
			// play adds one to the director's m_EffectCount.
			m_Effect_FullPower.transform.position	= base.transform.position;
			m_Effect_FullPower.Play();
			Singleton<CutInDirector>.Instance.m_EffectCount++;
		}

		// エネミーカットインだよ
		if( m_IsEnemy )
		{
			// Only the front effects that the enemy Init enabled are played.
			if(    m_LeaderEffect[0] != null
				&& m_LeaderEffect[0].gameObject.activeSelf )
			{
				m_LeaderEffect[0].Play();
			}

			if(    m_LeaderEffect[1] != null
				&& m_LeaderEffect[1].gameObject.activeSelf )
			{
				m_LeaderEffect[1].Play();
			}
		}
	}

	/// <summary>
	/// カットインのアイコン画像切り替えが原因で atlas が消えたので差し直しチェック
	/// </summary>
	public void UpdateUnitIcon()
	{
		// カットインのアイコン画像
		if(    this.CutInBG == null
			|| this.CutInBG.Count < 2 )
		{
			// The icon is CutInBG[1], so fewer than two sprites means there is nothing to update.
			return;
		}

		UISprite cutin1 = this.CutInBG[ 1 ];
		if( cutin1 != null )
		{
			// Whatever atlas the icon had is replaced by the resident m_CutIn atlas, using the
			// name from the last ally Init.
			cutin1.atlas		= null;
			cutin1.spriteName	= string.Empty;
			cutin1.atlas		= Singleton<ResidentManager>.Instance.m_CutIn;
			cutin1.spriteName	= m_SpriteName;
		}
	}
}
