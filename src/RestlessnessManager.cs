/*
 * Runs a two-part unsettling screen effect. ExecEvent shows the UI, tints a full-screen mask and
 * plays a sound effect, and Update then fades the mask from m_FadeStartAlpha to m_FadeEndAlpha
 * over m_DisquietingFadeOutTime. ExecEventOff later fades every UISprite under the UI over
 * m_FadeOutTime and then deactivates it. Both fades share m_CalcTime, so calling ExecEventOff
 * while the mask is still fading restarts the mask's timer as well. On an iPhone5-sized display,
 * Start shifts the listed top objects up and the bottom objects down by 88 local units.
 */
using UnityEngine;

/// <summary>
/// 不穏エフェクト関連の間借り機能
/// </summary>
public sealed class RestlessnessManager : Singleton<RestlessnessManager>
{
	// 不穏な画面効果用の色
	public	Color	PanColor;

	// 不穏な画面効果の終了alpha値
	public	float	m_FadeEndAlpha;

	// 不穏な画面効果の終了時間
	public	float	m_FadeOutTime;

	// 振動時間
	public	float	m_VibrationTime;

	// 振動強度
	public	float	m_VibrationPower;

	[SerializeField]
 	private UITexture	m_ScreenMask;

	[SerializeField]
	private	float	m_DisquietingFadeOutTime = 1.0f;
	
	public	GameObject	m_DisquietingUI = null;

	// iPhone5対応
	public	GameObject[]	m_iPhone5AttachTop;
	public	GameObject[]	m_iPhone5AttachBottom;

	// Disquieting.cs移植用
	private	float		m_CalcTime			= 0;
	private	bool		m_EffectStart		= false;
	private bool		m_EffectEnd			= false;
	private	bool		m_VibrationStart	= false;

	private	UISprite[]		m_Sprite		= null;


	// Disquieting.cs移植用
	public	float		m_FadeStartAlpha		= 1.0f;

	// 初期化
	void Start()
	{
		// 非アクティブ状態にしておく
		if(m_DisquietingUI)
			m_DisquietingUI.SetActive(false);

		if(m_ScreenMask)
		{
			// 塗りつぶしは透明に。
			m_ScreenMask.alpha	= 0.0f;
			m_ScreenMask.enabled	= false;

		}


		// エフェクト起動開始
		m_EffectStart		= false;

		// iPhone5対応
		if(SystemUtility.is_iPhone5_Display())
		{
			// 上
			for(int i=0; i<this.m_iPhone5AttachTop.Length; i++)
			{
				Vector3	p	= this.m_iPhone5AttachTop[i].transform.localPosition;
				p.y	+= 88;
				this.m_iPhone5AttachTop[i].transform.localPosition	= p;
			}
			// 下
			for(int i=0; i<this.m_iPhone5AttachBottom.Length; i++)
			{
				Vector3	p	= this.m_iPhone5AttachBottom[i].transform.localPosition;
				p.y	-= 88;
				this.m_iPhone5AttachBottom[i].transform.localPosition	= p;
			}
		}
	}
	
	public void ExecEvent()
	{
		// エフェクト起動開始
		m_EffectStart		= true;

		//--------------------------------------------
		// 不穏な効果を起動

		// UIを表示に
		if(m_DisquietingUI)
		{
			m_DisquietingUI.SetActive(true);
			// 前回の終了演出で透明になったスプライトを戻す
			if(m_Sprite != null)
				SetSpriteAlpha(1.0f);
		}

		if(m_ScreenMask)
		{
			// 時間の初期化
			m_ScreenMask.color		= PanColor;
			m_ScreenMask.alpha		= m_FadeStartAlpha;
			m_ScreenMask.enabled	= true;
			m_CalcTime	= 0;
		}

		// SEを再生
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDAttackSlash );
	}

	public void ExecEventOff()
	{
		if(null == m_DisquietingUI)
			return;

		if( !m_DisquietingUI.activeSelf )
			return;


		// 使用中の場合
		if(m_Sprite == null)
		{
			// The sprites are collected once, on the first call made while the UI is active, and
			// reused afterwards, including by ExecEvent to restore full opacity.
			m_Sprite	= m_DisquietingUI.GetComponentsInChildren<UISprite>();
		}

		if(m_Sprite == null || m_Sprite.Length < 1)
		{
			return;
		}
		m_EffectEnd		= true;
		m_CalcTime		= 0;

		// These overwrite the public fade bounds, so every later mask fade started by ExecEvent
		// also runs from 1 to 0.
		m_FadeStartAlpha	= 1.0f;
		m_FadeEndAlpha		= 0.0f;
	}

	void Update()
	{
		// 不穏演出開始
		if(m_EffectStart && m_ScreenMask)
		{
			if(m_CalcTime < m_DisquietingFadeOutTime)
			{
				m_CalcTime	+= Time.deltaTime;
				// For example, with a 1.0 second duration and 0.25 seconds elapsed, cf is 0.25 and
				// a fade from 1 to 0 gives alpha 0.75; Mathf.Lerp clamps a cf above 1.
				float	cf	= (m_CalcTime / m_DisquietingFadeOutTime);
				// 塗りつぶした色を徐々に変化させる
				m_ScreenMask.alpha	= Mathf.Lerp(m_FadeStartAlpha, m_FadeEndAlpha, cf);
			}
			else
			{
				m_ScreenMask.alpha	= 0.0f;
				m_ScreenMask.enabled	= false;
				m_EffectStart		= false;
			}
		}

		if(m_EffectEnd)
		{
			// Starts at the end value so the final frame, which skips the lerp, leaves every
			// sprite at m_FadeEndAlpha before the UI is deactivated.
			float	alpha	= m_FadeEndAlpha;
			float	cf;

			m_CalcTime	+= Time.deltaTime;
			// インターバルを超えていた場合、全てを0にして終了
			if(m_FadeOutTime <= m_CalcTime)
			{
				m_EffectEnd	= false;
				m_DisquietingUI.SetActive(false);
			}
			else
			{
				// 1フレーム前の値から、徐々にalpha値を0にしていく
				cf		= (m_CalcTime / m_FadeOutTime);
				alpha	= Mathf.Lerp(m_FadeStartAlpha, m_FadeEndAlpha, cf);
			}
			// 非表示用
			SetSpriteAlpha(alpha);
		}
	}

	private void SetSpriteAlpha(float alpha)
	{
		for(int i=0; i<m_Sprite.Length; i++)
		{
			if(null == m_Sprite[i])
				continue;

			Color	col	= m_Sprite[i].color;
			col.a	= alpha;
			m_Sprite[i].color	= col;
		}
	}
}
