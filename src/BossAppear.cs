/*
 * Plays an appearance animation on its own GameObject and hides the object once playback stops.
 * PlayAnimation shows the object, starts the Animation if it has clips, and arms a countdown from
 * m_VibrationTiming. Each frame, Update runs the countdown and calls PlayVibration when it
 * expires, which asks the BattleManager singleton for a shake using the serialized time and power.
 * Update then calls CheckAnimation, which deactivates the object and clears m_isPlaying when
 * playback ends or no Animation exists. StopAnimation hides and stops at once.
 */
using UnityEngine;

public class BossAppear : MonoBehaviour
{
	[SerializeField] Animation m_AnimRoot = null;
	/// <summary>
	/// Holds the bool result of Animation.Play(); Update does nothing while it is false.
	/// </summary>
	bool m_isPlaying = false;

	// 遅延時間起動用タイマー.
	float m_Timer = 0.0f;

	// 振動開始タイミング
	[SerializeField] float m_VibrationTiming = 0.0f;
	// 振動パワー
	[SerializeField] float m_VibrationPower = 0.1f;
	// 振動時間
	[SerializeField] float m_VibrationTime = 0.1f;

	// UnityのAnimationコンポーネント取得用プロパティ
	public Animation animRoot { get { return m_AnimRoot; } }

	/**
	 * Update
	 */
	void Update()
	{
		if( !m_isPlaying )
		{
			return;
		}

		// タイマー起動時は未変動なので、時間判定を行う.
		// 時間が来たら、振動動機を開始するぜ！.
		if( 0.0f < m_Timer )
		{
			// For example, a timing of 0.5 at about 60 fps fires after roughly 30 frames; a timing
			// of zero or less never arms the countdown, so there is no vibration.
			m_Timer -= Time.deltaTime;
			if( 0.0f >= m_Timer )
			{
				// タイマー満了時の処理.
				PlayVibration();

				// Zeroing keeps the outer check false, so the vibration fires once per
				// PlayAnimation.
				m_Timer = 0.0f;
			}
		}

		// ロード直後はメンバ変数がnullになっている可能性がある為.
		// 前処理としてキャッシュしておく.
		if( m_AnimRoot == null )
		{
			m_AnimRoot = GetComponent<Animation>();
		}

		// Runs during the countdown too, so an animation that ends before the timer expires hides
		// the object and the vibration is never sent.
		CheckAnimation( m_AnimRoot );
	}

	/**
	 * CheckAnimation
	 */
	void CheckAnimation( Animation anim )
	{
		if( anim == null )
		{
			// アニメーションコンポーネントが無いオブジェクトの場合は非表示にする.
			gameObject.SetActive( false );
			m_isPlaying = false;
			return;
		}

		// アニメーションが終了したら表示を消す.
		if( anim != null && !anim.isPlaying )
		{
			gameObject.SetActive( false );
			m_isPlaying = false;
		}
	}

	/**
	 * PlayAnimation
	 */
	public void PlayAnimation()
	{
		// 親トランスフォームごと非表示になっているかもしれないので表示する.
		gameObject.SetActive( true );

		Animation animRoot = (m_AnimRoot != null) ? m_AnimRoot : GetComponent<Animation>();
		if( animRoot != null )
		{
			if( 0 < animRoot.GetClipCount() )
			{
				// A failed Play() leaves m_isPlaying false, and the ternary below then leaves the
				// timer unarmed.
				m_isPlaying = animRoot.Play();
				m_Timer = m_isPlaying ? m_VibrationTiming : 0.0f;	// タイマー開始設定.
			}
		}
	}

	/**
	 * StopAnimation
	 */
	public void StopAnimation()
	{
		gameObject.SetActive( false );

		Animation animRoot = (m_AnimRoot != null) ? m_AnimRoot : GetComponent<Animation>();
		if( animRoot != null )
		{
			animRoot.Stop();
			m_isPlaying = false;
		}
	}

	/**
	 * IsPlaying
	 */
	public bool IsPlaying()
	{
		return m_isPlaying;
	}

	/**
	 * PlayVibration
	 */
	public void PlayVibration()
	{
		// With no BattleManager instance the shake is skipped without error.
		if( null == Singleton<BattleManager>.Instance )
		{
			return;
		}

		Singleton<BattleManager>.Instance.StartVibration( m_VibrationTime, m_VibrationPower );
	}
}
