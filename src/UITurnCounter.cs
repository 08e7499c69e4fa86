// バトル開始カウンタ
public class UITurnCounter : UICounterStatic
{
	/// <summary>
	/// MAX is the number of effect kinds listed before it.
	/// </summary>
	public enum EffectType
	{
		QuickAttack,
		DelayAttack,
		InvisibleAttack,
		MAX
	}

	/// <summary>
	/// mb_ViewCenter stays set once the counter has been centred, until BattleFinish or the
	/// viewCenter setter clears it. mb_PreInvisible holds the invisibility flag used in the last
	/// redraw, so UpdateSprite also redraws when only that flag changes.
	/// </summary>
	private bool mb_ViewCenter;
	private bool mb_CntInvisible;
	private bool mb_PreInvisible;

	// フォント番号柄が違うので個別化
	UnityEngine.Vector2 m_SpriteTile_Num		= new UnityEngine.Vector2( 1, 0.091f );
	/// <summary>
	/// Tiling that shows a single digit cell of the number sprite, versus the whole question-mark
	/// sprite; Offset.y selects the digit.
	/// </summary>
	UnityEngine.Vector2 m_SpriteTile_Question	= new UnityEngine.Vector2( 1, 1 );

	// 真ん中に持って行く時のポジション
	[UnityEngine.SerializeField]
	UnityEngine.Vector3 m_Question_Pos			= new UnityEngine.Vector3( 0, -0.5f, -56 );

	private readonly EffectData.EffectID[]	m_effectID	= new EffectData.EffectID[] { EffectData.EffectID.UI_SOUL_UP, EffectData.EffectID.UI_SOUL_UP, EffectData.EffectID.UI_SOUL_UP } ;

	private static readonly UnityEngine.Color[] m_effectColor =
	{
		new UnityEngine.Color( 0.1333333954f, 0.9333333969f, 0.9411764741f, 1.0f ),
		new UnityEngine.Color( 1.0f, 0.2156862766f, 0.2980392277f, 1.0f ),
		new UnityEngine.Color( 1.0f, 0.2156862766f, 0.2980392277f, 1.0f )
	};

	// 初期化
	void Awake()
	{
		// Starting at -1 makes the first UpdateSprite redraw for any non-negative Counter.
		lastCounter = -1;
		Figure = 2;
		base.Centering();
	}

	public void Exec( int ActionCnt )
	{
		this.Counter	= ActionCnt;
	}

	void Update()
	{
		UpdateSprite();
	}

	//----------------------------------------
	//	各状態に応じて対応する
	//----------------------------------------
	public override void UpdateSprite()
	{
		if(	   lastCounter     != Counter 
			|| mb_CntInvisible != mb_PreInvisible )
		{
			// Figure starts as the total sprite count and is cut down in the digit loop to the
			// number of digits drawn.
			int figu= NumberSprites.Length;
			Figure= figu;
			int num	= Counter;
			lastCounter	= Counter;

			// カウンタ表示しない（バフやスキル使用後）
			if( mb_CntInvisible )
			{
				// The second sprite is switched off, so only the sprites still enabled show the
				// question mark.
				NumberSprites[1].enabled	= false;
				for ( int i = 0; i < figu; i++ )
				{
					if( NumberSprites[i].enabled )
					{
						NumberSprites[i].spriteName = "soul_sub_hatena";
						NumberSprites[i].Tiling		= m_SpriteTile_Question;
						NumberSprites[i].Offset		= UnityEngine.Vector2.zero;

						// カウント１０以上なら真ん中に持って行く
						if( num >= 10 || mb_ViewCenter )
						{
							mb_ViewCenter					= true;
							NumberSprites[i].transform.localPosition	= m_Question_Pos;
						}
					}
				}
			}
			// カウンタを通常表示（特に行動がない時）
			else
			{		
				// ２桁なら表示
				NumberSprites[1].enabled	= (Counter >= 10);
				UnityEngine.Vector2 offset	= new UnityEngine.Vector2(0, 0);

				for ( int i = 0; i < figu; i++ )
				{
					if( NumberSprites[i].enabled )
					{
						NumberSprites[i].spriteName = "number";
						NumberSprites[i].Tiling		= m_SpriteTile_Num;
					
						// Digits are taken least significant first, each with offset 10 minus the
						// digit. For example, Counter 27 gives offset 3 on sprite 0 and 8 on
						// sprite 1.
						offset.y					= 10 - (num%10);
						NumberSprites[i].Offset		= offset;
						NumberSprites[i].enabled	= true;
						num/= 10;

						// Without FillZero, the loop stops after the highest digit. For example,
						// 27 gives Figure 2, while 5 or 0 gives Figure 1.
						if ( num == 0 && FillZero == false )
						{
							Figure	= i + 1;
							break;
						}
					}
				}
				base.Centering();
			}

			mb_PreInvisible	= mb_CntInvisible;
		}
	}
	
	/// <summary>
	/// カウンタの演出再生
	/// </summary>
	public void	PlayEffect( EffectType efcType )
	{
		// efcType indexes m_effectColor and m_effectID directly; both hold one entry per
		// EffectType before MAX.
		int idx							= (int)efcType;
		UnityEngine.Color effectColor	= m_effectColor[ idx ];
		// The effect is spawned half a unit lower in z than the counter, and every child particle
		// system gets the color for the effect kind.
		UnityEngine.Vector3 pos			= transform.position;
		pos.z							= pos.z -0.5f;
		Effect effect					= Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle( m_effectID[idx], pos, 0.0f, false );
		UnityEngine.ParticleSystem[] particleArray = effect.GetComponentsInChildren<UnityEngine.ParticleSystem>();
		foreach( UnityEngine.ParticleSystem particle in particleArray )
		{
			particle.startColor = effectColor;
		}
	}

	// カウンターを見えなくする
	public void SetInvisible( bool flag )
	{
		mb_CntInvisible				= flag;
		if( flag )
		{
			// カウント１０以上なら真ん中に持って行く
			if( Counter >= 10 || mb_ViewCenter )
			{
				// A counter of ten or more, or an earlier centring, moves the first sprite to
				// m_Question_Pos at once instead of waiting for UpdateSprite.
				mb_ViewCenter					= true;
				NumberSprites[0].transform.localPosition	= m_Question_Pos;
			}
			else 
			{
				base.Centering();
			}
		}
		else
		{
			base.Centering();
		}
	}
	
	// カウンタを真ん中に持ってくるフラグ
	public bool viewCenter
	{
		set{ mb_ViewCenter = value; }
		get{ return mb_ViewCenter; }
	}

	// バトル終了したので初期化　
	public void BattleFinish()
	{
		// Clearing the flags and lastCounter lets the next battle start uncentred and redraw on
		// its first update.
		mb_ViewCenter		= false;
		mb_CntInvisible		= false;
		mb_PreInvisible		= false;
		lastCounter			= -1;
	}
}
