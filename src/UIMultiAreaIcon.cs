/*
 * Extends the area icon with a difficulty badge, a remaining-time label, a particle effect and a
 * flashing light. Setup selects the badge from the difficulty value, builds the remaining-time
 * text from the area's first child quest, and then runs the base Setup. The SetAlpha and
 * SetVisible overrides first call the base versions. They then apply the same alpha or visibility
 * to these extras and start or stop the effects.
 */
using UnityEngine;

public class UIMultiAreaIcon : UIAreaIcon
{
	// 難易度アイコン
	[SerializeField]
	private GameObject[]	m_DifficultyIcons	= null;

	// 残り時間のテキスト
	[SerializeField]
	private UISprite		m_OpenTimeBG		= null;
	[SerializeField]
	private UILabel			m_OpenTimeLabel		= null;

	// 短縮演出のパーティクル
	[SerializeField, Tooltip( "短縮演出のパーティクル" )]
	private ParticleSystem	m_Particle			= null;

	// ピカーンエフェクト
	[SerializeField, Tooltip("ピカーンエフェクト")]
	private UISprite		m_LightEffect		= null;

	// 全部の難易度アイコンの UISprite が格納されているもの
	private UISprite[]		m_DifficultySprites	= null;

	// ピカーンタイマー
	private TweenAlpha		m_LightTween		= null;

	// 残り時間を表示するか？
	private bool			m_IsShowRestTime	= false;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_DifficultyIcons	= null;
		m_OpenTimeBG		= null;
		m_OpenTimeLabel		= null;
	}

	protected override void Start()
	{
		base.Start();
	}

	override public void Setup( MasterDataRTD.QuestAreaMaster areaMaster )
	{
		// Difficulty 10, 20 and 30 map to badge indices 0, 1 and 2. Any other value hides every
		// badge and leaves m_DifficultySprites null, so SetAlpha and SetVisible skip the badge.
		int iconIndex = -1;
		switch (areaMaster.difficulty)
		{
		case 10:
			iconIndex = 0;
			break;
		case 20:
			iconIndex = 1;
			break;
		case 30:
			iconIndex = 2;
			break;
		default:
			iconIndex = -1;
			break;
		}

		if( iconIndex < 0 )
		{
			// 見つからない
			m_DifficultySprites = null;
			for( int i=0; i<m_DifficultyIcons.Length; ++i )
			{
				if( null == m_DifficultyIcons[i] )
				{
					continue;
				}

				m_DifficultyIcons[i].SetActive( false );
			}
		}
		else
		{
			for( int i=0; i<m_DifficultyIcons.Length; ++i )
			{
				if( null == m_DifficultyIcons[i] )
				{
					continue;
				}

				// Only the badge at iconIndex stays active, and its sprites become the ones that
				// later fade and toggle.
				bool visible = iconIndex == i;
				m_DifficultyIcons[i].SetActive(visible);

				if( visible )
				{
					// 表示されているものがアクティブ、とする
					m_DifficultySprites = m_DifficultyIcons[i].GetComponentsInChildren<UISprite>();
				}
			}
		}

		// 残り時間のテキストを作る
		string restTimeText = string.Empty;
		// The text stays empty when the area has no master parameters or no child quests, or when
		// the helper returns an empty string.
		UtilQuest.AreaMasterParam paramMasterMap = UtilQuest.GetAreaMasterParam(areaMaster.id);
		if (paramMasterMap != null)
		{
			MasterDataRTD.QuestMaster questMaster = paramMasterMap.childMaster.Count <= 0 ? null : paramMasterMap.childMaster[0];
			if (questMaster != null)
			{
				restTimeText = UtilQuest.GetQuestRemainTimeText(questMaster.id);
			}
		}

		// The background and the label are enabled only for a non-empty text; SetAlpha and
		// SetVisible read this flag later.
		m_IsShowRestTime			= !string.IsNullOrEmpty( restTimeText );
		m_OpenTimeBG.enabled		= m_IsShowRestTime;
		m_OpenTimeLabel.enabled		= m_IsShowRestTime;
		
		if( m_IsShowRestTime )
		{
			m_OpenTimeLabel.text		= restTimeText;
		}

		// The light's TweenAlpha is looked up only when a light sprite is assigned; if it is
		// missing, the light is never enabled by SetAlpha.
		m_LightTween = null != m_LightEffect ? m_LightEffect.GetComponent<TweenAlpha>() : null;

		base.Setup( areaMaster );
	}

	override public void SetAlpha(float alpha)
	{
		base.SetAlpha( alpha );

		// 難易度アイコンのアルファを設定
		int spriteSize = null == m_DifficultySprites ? 0 : m_DifficultySprites.Length;
		for( int i=0; i<spriteSize; ++i )
		{
			UISprite sprite = m_DifficultySprites[i];
			// Disabled badge sprites keep their alpha, so a hidden sprite is not changed here.
			if( null == sprite || !sprite.enabled )
			{
				continue;
			}

			Color color		= sprite.color;
			color.a			= alpha;
			sprite.color	= color;
		}

		// 残り時間を表示するか？
		if( m_IsShowRestTime )
		{
			// テキストの後ろにある黒背景
			Color color		= m_OpenTimeBG.color;
			color.a			= alpha;
			m_OpenTimeBG.color = color;

			// 表示する残り時間テキスト
			color				= m_OpenTimeLabel.color;
			color.a				= alpha;
			m_OpenTimeLabel.color = color;
		}

		// 完全に表示・非表示になったら演出を切り替える
		if( 0.99f < alpha )
		{
			if( null != m_Particle )
			{
				m_Particle.Play( true );
			}

			if( null != m_LightTween )
			{
				m_LightEffect.enabled = true;
				m_LightTween.enabled = true;
			}
		}
		else if( alpha < 0.01f )
		{
			if( null != m_Particle )
			{
				m_Particle.Stop( true );
			}

			if( null != m_LightTween )
			{
				m_LightEffect.enabled = false;
				m_LightTween.enabled = false;
			}
		}
	}

	override public void SetVisible( bool enable )
	{
		base.SetVisible( enable );

		// 難易度アイコンの表示を設定
		int spriteSize = null == m_DifficultySprites ? 0 : m_DifficultySprites.Length;
		for (int i = 0; i < spriteSize; ++i)
		{
			// Unlike SetAlpha, this loop has no null check, so every entry must be a live sprite.
			m_DifficultySprites[i].enabled = enable;
		}

		// 残り時間を表示するか？
		m_OpenTimeBG.enabled		= enable && m_IsShowRestTime;
		m_OpenTimeLabel.enabled		= enable && m_IsShowRestTime;

		if( null != m_Particle )
		{
			if( enable )
			{
				m_Particle.Play( true );
			}
			else
			{
				m_Particle.Clear( true );
				m_Particle.Stop( true );
			}
		}

		if( null != m_LightEffect )
		{
			m_LightEffect.enabled = enable;
		}

		if( null != m_LightTween )
		{
			m_LightTween.enabled = enable;
			// Reset runs on both show and hide, so the light tween restarts from the beginning
			// each time visibility changes.
			m_LightTween.Reset();
		}
	}

	override public void UpdateStatusIcon()
	{
		base.UpdateStatusIcon();
	}
}
