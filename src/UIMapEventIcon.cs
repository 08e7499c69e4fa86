/*
 * Drives a map-event icon that fades in after a delay, waits for a click, plays a touch effect and
 * then fades out. Setup must be called first: it colours the sprites, caches the child Animation,
 * TweenAlpha, UISprite and Collider, and starts hidden at alpha 0. PlayInAnim or Redisplay moves
 * the icon to WAIT, and Update steps it through FADE_IN to WAIT_INPUT. OnClick asks the registered
 * WorldMap callback whether the touch counts, then goes through TOUCH_ANIM to FADE_OUT or
 * FADE_OUT_ALPHA, ending in NONE. Alpha is interpolated by hand, and SetAlpha starts the child
 * tween pulse at full opacity and stops it at zero.
 */
using UnityEngine;

public class UIMapEventIcon : MonoBehaviour
{
    private enum eState
    {
        NONE = 0,
        WAIT,
        FADE_IN,			// フェードイン中
        WAIT_INPUT,			// 入力待ち
        TOUCH_ANIM,			// クリックした時の演出中
        FADE_OUT,			// フェードアウト中
        FADE_OUT_ALPHA,		// フェードアウト中（アルファ値補間でのフェードアウト）
        MAX,
    };

    [SerializeField, Tooltip("インアニメーション")]
    private AnimationClip m_AnimIn;

    [SerializeField, Tooltip("アウトアニメーション")]
    private AnimationClip m_AnimOut;

    [SerializeField, Tooltip("ループアニメーション")]
    private AnimationClip m_AnimLoop;

    [SerializeField, Tooltip("クリック演出")]
    private AnimationClip m_AnimTouch;

    [SerializeField, Tooltip("インエフェクト")]
    private ParticleSystem m_EffectIn;

    [SerializeField, Tooltip("アウトエフェクト")]
    private ParticleSystem m_EffectOut;

    [SerializeField, Tooltip("ループエフェクト")]
    private ParticleSystem m_EffectLoop;

    [SerializeField, Tooltip("クリック演出エフェクト")]
    private ParticleSystem m_EffectTouch;

    [SerializeField, Tooltip( "Blueのカラーコード" )]
    private Color m_ColorBlue;

    [SerializeField, Tooltip("Yellowのカラーコード")]
    private Color m_ColorYellow;

    [SerializeField, Tooltip("Redのカラーコード")]
    private Color m_ColorRed;

    [SerializeField, Tooltip("色を変える対象のスプライト群")]
    private UISprite[] m_ColorChangeSprite = null;

    /// <summary>
    /// Delay in WAIT before the fade-in starts; PlayInAnim waits the full delay, while Redisplay
    /// skips it.
    /// </summary>
    [SerializeField, Tooltip("消えるまでの時間")]
    private float m_HideTime = 1f;

	[SerializeField, Tooltip("アルファフェードにかける時間")]
	private float m_AlphaFadeTime = 1f;

    /// <summary>
    /// m_Animation is the single child Animation. The In, Out and Touch fields point at it only
    /// when the matching clip was actually started, so null means there is nothing to wait for.
    /// </summary>
    private Animation m_Animation	 = null;
    private Animation m_AnimationIn	 = null;
    private Animation m_AnimationOut = null;
    private Animation m_AnimationTouch = null;

    private UISprite[] m_SpriteArray = null;
    private WorldMap.TouchIconEvent m_EventFunction	= null;
    private uint m_MapEventID;
    private eState m_State	= eState.NONE;
    /// <summary>
    /// Shared between the WAIT delay and the alpha interpolation; StartAlphaAnim resets it to zero.
    /// </summary>
    private float m_Time;

	private float m_AlphaStart;
	private float m_AlphaEnd;
	private bool  m_IsPlayingAlpha;

	private TweenAlpha[]	m_TweenAlpha	= null;
    private Collider		m_Collider = null;
	/// <summary>
	/// Set by Setup; it chooses between the alpha-only fade-out and the out animation plus out
	/// effect.
	/// </summary>
	private bool			m_TouchAlphaFade = false;

    private void Update()
    {
        if (m_State == eState.NONE)
        {
            return;
        }

        switch (m_State)
        {
        case eState.WAIT:
            m_Time += Time.deltaTime;
            // Once the delay passes, the alpha fade from 0 to 1 starts together with the in
            // animation and in effect.
            if (m_HideTime <= m_Time)
            {
                m_State = eState.FADE_IN;
				StartAlphaAnim(true);

                if (PlayAnimation(m_AnimIn))
                {
                    m_AnimationIn = m_Animation;
                }
                bool isEffectIn = PlayEffect(m_EffectIn);

                // If no in clip or Animation exists, the loop animation starts now; likewise the
                // loop effect starts when there is no in effect.
                if (null == m_AnimationIn)
                {
                    // インアニメーションの再生がなければ、ループを再生
                    PlayAnimation(m_AnimLoop);
                }
                if (!isEffectIn)
                {
                    PlayEffect(m_EffectLoop);
                }
            }
            break;

        case eState.FADE_IN:
            {
				UpdateAlphaAnim();

                bool isAlphaFinished        = !m_IsPlayingAlpha;
                // Input is enabled only when both the alpha fade and any in animation have
                // finished.
                bool isAnimInFinished       = (null == m_AnimationIn || !m_AnimationIn.isPlaying);

                if (isAlphaFinished && isAnimInFinished)
                {
                    m_State = eState.WAIT_INPUT;
                    SetCollision(true);

                    // The loop animation is started here only if an in animation played; otherwise
                    // it was already started in WAIT.
                    if (null != m_AnimationIn)
                    {
                        m_AnimationIn = null;
                        if (PlayAnimation(m_AnimLoop))
                        {
                        }
                    }
                    if (null != m_EffectLoop && !m_EffectLoop.isPlaying)
                    {
                        PlayEffect(m_EffectLoop);
                    }
                }
            }
            break;

        case eState.WAIT_INPUT:
            break;

        case eState.TOUCH_ANIM:
            {
                // Leaves TOUCH_ANIM only when both the touch animation and the touch effect have
                // finished; a missing one counts as finished.
                bool isAnimTouchFinished    = (null == m_AnimationTouch || !m_AnimationTouch.isPlaying);
                bool isEffectTouchFinished  = (null == m_EffectTouch || !m_EffectTouch.isPlaying);

                if (isAnimTouchFinished && isEffectTouchFinished)
                {
                    SetState_FadeOut();
                }
            }
            break;

        case eState.FADE_OUT:
            if (null == m_AnimationOut || !m_AnimationOut.isPlaying)
            {
                m_State = eState.NONE;
                // Setting alpha to 0 also switches the child tweens off through SetAlpha.
                SetAlpha(0.0f);
            }
            break;

		case eState.FADE_OUT_ALPHA:
			UpdateAlphaAnim();

			if (!m_IsPlayingAlpha)
			{
				m_State = eState.NONE;
			}
			break;
		}
    }

    /// <summary>
    /// Returns false without touching anything when the clip or the Animation is missing. Otherwise
    /// it stops the current clip, adds the clip under its own name on first use and plays it.
    /// </summary>
    private bool PlayAnimation( AnimationClip clip )
    {
        if( null == clip || null == m_Animation )
        {
            return false;
        }

        m_Animation.Stop();
        if( null == m_Animation.GetClip( clip.name ) )
        {
            m_Animation.AddClip( clip, clip.name );
        }
        m_Animation.Play( clip.name );

        return true;
    }

    /// <summary>
    /// Returns false only for a null system; Stop then Play restarts an effect that is already
    /// running.
    /// </summary>
    private bool PlayEffect(ParticleSystem particle)
    {
        if (null == particle)
        {
            return false;
        }

        particle.Stop();
        particle.Play();

        return true;
    }

    /// <summary>
    /// Stops and clears the four effects and their child systems, so no particles remain visible.
    /// </summary>
    private void ParticleOff()
    {
        ParticleSystem[] ary = new ParticleSystem[]
        {
            m_EffectIn,
            m_EffectOut,
            m_EffectLoop,
            m_EffectTouch,
        };

        for( int i=0; i<ary.Length; ++i )
        {
            if( null == ary[i] )
            {
                continue;
            }

            ary[i].Stop(true);
            ary[i].Clear(true);
        }
    }

    private void SetAlpha(float alpha)
    {
        if (null == m_SpriteArray || m_SpriteArray.Length < 1)
        {
            return;
        }

        // Clamps to the range 0 to 1; for example 1.3 becomes 1 and -0.2 becomes 0.
        alpha = Mathf.Max(Mathf.Min(1.0f, alpha), 0 );

        foreach (UISprite sprite in m_SpriteArray)
        {
            if (null == sprite)
            {
                continue;
            }
            Color color = sprite.color;
            color.a     = alpha;
            sprite.color = color;
        }

		// アルファフェードの場合は特殊なので、ここで再生開始・終了する
		{
			bool isSetTween = false;
			bool isPlay		= false;
			
			// Only the exact bounds touch the tweens: full opacity starts the pulse, zero stops
			// it, and values in between leave them as they are.
			if (1.0f <= alpha)
			{
				isSetTween	= true;
				isPlay		= true;
			}
			else if( alpha <= 0.0f )
			{
				isSetTween	= true;
				isPlay		= false;
			}

			if (isSetTween)
			{
				SetTweenAlpha(isPlay);
			}
		}
    }

	/// <summary>
	/// true fades from 0 to 1, false from 1 to 0. Non-Once tweens are disabled so they do not
	/// overwrite the hand-driven alpha.
	/// </summary>
	private void StartAlphaAnim( bool sw )
	{
		m_Time = 0.0f;

		m_AlphaStart	= sw ? 0.0f : 1.0f;
		m_AlphaEnd		= sw ? 1.0f : 0.0f;

		m_IsPlayingAlpha		= true;
		SetTweenAlpha( false );
	}

	private void UpdateAlphaAnim()
	{
		// Time advances before alpha is computed, so the start value itself never trips the end
		// check on the first frame.
		m_Time += Time.deltaTime;
		
		float width = m_AlphaEnd - m_AlphaStart;
		// A linear ramp: with m_AlphaFadeTime 1, a start of 0 and an end of 1, alpha is 0.25 after
		// 0.25 s; once it reaches a bound, SetAlpha clamps it onto that bound.
		float alpha = m_AlphaStart + width * (m_Time / m_AlphaFadeTime);

		if( alpha <= 0.0f || 1.0f <= alpha )
		{
			m_IsPlayingAlpha = false;
		}

		SetAlpha( alpha );
	}

    private void SetCollision(bool enable)
    {
        // m_Collider is assigned in Setup, so this must not run before Setup.
        m_Collider.enabled = enable;
    }

    private void SetState_FadeOut()
    {
		if (m_TouchAlphaFade)
		{
			StartAlphaAnim( false );
			m_State = eState.FADE_OUT_ALPHA;
		}
		else
		{
			// Clearing m_AnimationTouch lets a later PlayAnimation failure leave m_AnimationOut
			// null, which FADE_OUT treats as already finished.
			m_AnimationTouch = null;
			if (PlayAnimation( m_AnimOut ))
			{
				m_AnimationOut = m_Animation;
			}
		
			PlayEffect( m_EffectOut );
			SetTweenAlpha( false );

			m_State = eState.FADE_OUT;
		}
    }

	private void SetTweenAlpha( bool sw )
	{
		if (m_TweenAlpha == null)
		{
			return;
		}

		foreach (TweenAlpha tween in m_TweenAlpha)
		{
			if (null == tween)
			{
				continue;
			}
			
			// true restarts each tween at alpha 1, starts a 1-second tween to 0 and sets it to
			// ping-pong. false disables only tweens whose style is not Once, so Once tweens keep
			// running.
			if (sw)
			{
				tween.enabled	= sw;
				tween.alpha		= 1.0f;
				TweenAlpha.Begin(tween.gameObject, 1.0f, 0f);
				tween.style		= UITweener.Style.PingPong;
			}
			else if (tween.style != UITweener.Style.Once)
			{
				tween.enabled	= sw;
			}
		}
	}

    public void Setup(int colorNo, uint mapEventID , bool touchAlpha )
    {
        Color color = Color.white;
        // Colour 1 is blue, 2 yellow and 3 red; any other number leaves the sprites white.
        switch (colorNo)
        {
            case 1: color = m_ColorBlue; break;
            case 2: color = m_ColorYellow; break;
            case 3: color = m_ColorRed; break;
        }

        foreach (var s in m_ColorChangeSprite)
        {
            if (null == s)
            {
                continue;
            }

            s.color = color;
        }

		m_TweenAlpha = GetComponentsInChildren<TweenAlpha>();
		SetTweenAlpha( false );

        m_Animation = GetComponentInChildren<Animation>();
        m_AnimationIn = null;
        m_AnimationOut = null;
        m_AnimationTouch = null;

        m_SpriteArray = GetComponentsInChildren<UISprite>();
        m_Collider = GetComponent<Collider>();
        
        m_MapEventID = mapEventID;
        // Ends hidden and not clickable; the icon stays in its current state until PlayInAnim or
        // Redisplay.
        SetAlpha(0.0f);
        SetCollision(false);

		m_TouchAlphaFade = touchAlpha;
    }

    /// <summary>
    /// アイコンがクリックされた時の通知関数を登録する
    /// </summary>
    public void SetFunction(WorldMap.TouchIconEvent func)
    {
        m_EventFunction = func;
    }

    /// <summary>
    /// イベント開始
    /// </summary>
    public void Redisplay()
    {
        m_State = eState.WAIT;
        // Starting m_Time at m_HideTime makes the next Update pass the WAIT check at once, so the
        // fade-in begins without delay.
        m_Time = m_HideTime;
    }

    public void Hide()
    {
		// Can interrupt any state: it fades from 1 down to 0 and kills all particles at once.
		m_State = eState.FADE_OUT_ALPHA;
		StartAlphaAnim( false );
		ParticleOff();
    }

    public void PlayInAnim()
    {
        SetAlpha(0.0f);
        SetCollision(false);
        m_State = eState.WAIT;
        // Waits the full m_HideTime, and clears any references left over from a previous show.
        m_Time = 0.0f;
        m_AnimationIn = null;
        m_AnimationOut = null;
        m_AnimationTouch = null;
    }

    public void SetVisible(bool enable)
    {
        gameObject.SetActive(enable);
    }

    private void OnClick()
    {
        // Clicks are ignored outside WAIT_INPUT, and also when no callback is registered or the
        // callback returns false.
        if (m_State != eState.WAIT_INPUT)
        {
            return;
        }

        bool enable = false;
        if (m_EventFunction != null)
        {
            enable = m_EventFunction(this.gameObject, WorldMap.eIconEventType.TOUCH_MAPEVENTICON, m_MapEventID);
        }

        if (enable)
        {
			if( m_TweenAlpha != null )
			{
				foreach (TweenAlpha tween in m_TweenAlpha)
				{
					TweenAlpha.Begin( tween.gameObject, 0.3f, 1.0f );
				}
			}

            if (PlayAnimation(m_AnimTouch))
            {
                m_AnimationTouch = m_Animation;
            }
            bool isParticlePlay = PlayEffect(m_EffectTouch);

            // If neither a touch animation nor a touch effect could start, the fade-out begins
            // immediately.
            if (null != m_AnimationTouch || isParticlePlay)
            {
                m_State = eState.TOUCH_ANIM;
            }
            else
            {
                SetState_FadeOut();
            }
            // The collider is disabled at once, so later clicks are not delivered while the touch
            // and fade-out play.
            SetCollision(false);
        }
    }
}
