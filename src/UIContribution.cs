/*
 * Queues medal-earning cut-ins in multiplay and awards the medals after each one finishes.
 * PlayGetMedal appends text and count to a first-in, first-out list. Update starts the next cut-in
 * when none is playing and the gap timer has run out, then lights the earned medals and starts a
 * 0.8 s gap once the cut-in's steps end. Init resets this state and enables the component only in
 * multiplay; it also creates the list, so it must run before Update or PlayGetMedal.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// 貢献度UI
/// </summary>
public class UIContribution : Singleton<UIContribution> {

	[SerializeField]
	private GameObject m_RootMedals;
	[SerializeField]
	private Medal[] m_Medals;

	[SerializeField]
	private GameObject m_RootMedalCutin;
	[SerializeField]
	private MedalCutin m_MedalCutin;

	private int m_MedalNum;
	/// <summary>
	/// Count carried by the running cut-in, awarded when it finishes.
	/// </summary>
	private int m_AddMedal;

	/// <summary>
	/// Caps the held medal count and sets the queue's starting capacity.
	/// </summary>
	private readonly int MEDAL_MAX= 10;

	// 獲得演出カットインスタック
	private List<CutinParam> m_CutinStock;
	// 獲得演出中
	private bool m_PlayingCutin = false;
	// メダル獲得間隔
	private float m_WaitAddMedal= 0f;

	/// <summary>
	/// Nulls the queued entries and drops the list.
	/// </summary>
	void OnDestroy(){
		if(m_CutinStock != null){
			CutinParam[] cutins = m_CutinStock.ToArray();
			for(int i= 0; i < cutins.Length; ++i){
				cutins[i]= null;
			}
			m_CutinStock.Clear();
			m_CutinStock= null;
		}
	}

	private void Init_local()
	{
		bool gameTypeIsMulti = ResidentManager.IsMultiplay();
		enabled = gameTypeIsMulti;

		// メダル貢献度表示
		m_RootMedals.SetActive( gameTypeIsMulti );
		// メダル獲得演出
		m_RootMedalCutin.SetActive( gameTypeIsMulti );

		m_MedalNum = 0;

		for( int i= 0, imax= m_Medals.Length; i < imax; ++i ) {
			m_Medals[i].SetVisible( false );
		}

		m_MedalCutin.Hide();

		m_CutinStock= new List<CutinParam>( MEDAL_MAX );
		m_PlayingCutin = false;
	}

	void Update(){
		// カットイン獲得演出
		m_MedalCutin.Update();

		// カットイン終了後メダル反映
		if(m_PlayingCutin && !m_MedalCutin.IsPlaying()){
			// Medals light only after the cut-in animation has fully ended.
			AddMedal( m_AddMedal );
			m_AddMedal = 0;
			m_PlayingCutin= false;

			// 0.8 s pause before the next queued cut-in may start.
			m_WaitAddMedal= 0.8f;
		}

		// メダル獲得演出空いてたら獲得演出開始
		if(!m_PlayingCutin && 0 < m_CutinStock.Count && m_WaitAddMedal <= 0f){
			PlayCutin();
		}

		// メダル獲得待ち時間
		if(0 < m_WaitAddMedal){
			m_WaitAddMedal-= Time.deltaTime;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public static void Init()
	{
		// Returns silently when no instance exists.
		if (null == m_Instance)
		{
			return;
		}
		m_Instance.Init_local();
	}

	// メダルを増やす
	private void AddMedal( int @add )
	{
		int startMedal= m_MedalNum;
		// Clamped to the number of medal slots; e.g. 8 held plus 5 with 10 slots lights slots 8
		// and 9 and leaves 10 held.
		int endMedal= Mathf.Min( m_Medals.Length, m_MedalNum + @add );
		// 貢献度表示するUI
		for( int i= startMedal; i < endMedal; ++i ) {
			m_Medals[i].Get();
		}

		// 獲得メダル反映
		m_MedalNum= Mathf.Min( MEDAL_MAX, endMedal );
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
	}

	// カットイン詰める
	private void PushCutin( string text, int medalNum ){
		CutinParam cutin= new CutinParam();
		cutin.message= text;
		cutin.medal= medalNum;

		m_CutinStock.Add( cutin );
	}
	// カットイン獲得演出開始
	private void PlayCutin(){
		if(m_CutinStock.Count == 0){ return; }
		if(m_PlayingCutin){ return; }

		// Takes the oldest entry first.
		CutinParam cutin= m_CutinStock[0];
		m_CutinStock.Remove( cutin );

		// 獲得演出
		m_MedalCutin.Play( cutin.message, cutin.medal );
		m_AddMedal = cutin.medal;
		m_PlayingCutin = true;

		// SE
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDCharacterRun);
	}

	/// <summary>
	/// メダルを増やす
	/// </summary>
	/// <param name="text"></param>
	/// <param name="medalNum"></param>
	public static void PlayGetMedal( string text, int medalNum ) {
		// 貢献度作らないゲームだと存在しない + 仕様上獲得してから対象の背景開くのを防ぎたい（呼び出しにif書きたくない）
		if(null == m_Instance){ return; }

		m_Instance.PushCutin( text, medalNum );
	}


	[System.Serializable]
	private class Medal
	{
		// メダル画像
		public UISprite m_MedalSprite;
		// 獲得エフェクト
		public ParticleSystem m_GetEffect;
		// 獲得アニメ
		public Animation m_GetAnim;

		/// <summary>
		/// 表示非表示
		/// </summary>
		/// <param name="visible"></param>
		public void SetVisible( bool visible )
		{
			m_MedalSprite.enabled = visible;
			// Stops the effect and its children.
			m_GetEffect.Stop (true);
		}

		/// <summary>
		/// 貢献度獲得
		/// </summary>
		public void Get()
		{
			m_MedalSprite.enabled = true;
			m_GetEffect.Play (true);
			m_GetAnim.Play( "mlt_coinGet" );
		}
	}

	/// <summary>
	/// カットイン
	/// </summary>
	[System.Serializable]
	private class MedalCutin {
		// カットイン演出のメダル（5枚用）
		public UISprite[] m_CutinMedals_5;
		// カットイン演出のメダル（10枚用）
		public UISprite[] m_CutinMedals_10;
		// カットイン獲得演出テキスト
		public UILabel m_CutinText;
		// カットイン獲得数
		public UILabel m_CutinConNum;
		// カットイン獲得演出アニメーション
		public Animation m_CutinAnimation;

		// カットインアニメ状態
		private int m_AnimStep= 0;
		// アニメ滞在時間
		private float m_DisplayTime= 0f;

		/// <summary>
		/// 非表示にする
		/// </summary>
		public void Hide(){
			// 表示位置にしておく
			m_CutinAnimation.Play("mlt_coinGet_in");
			// Play, Sample, then Stop leaves the cut-in posed on the first frame of the
			// in-animation without running it.
			m_CutinAnimation.Sample();
			m_CutinAnimation.Stop();
		}

		/// <summary>
		/// 獲得演出
		/// </summary>
		/// <param name="text">獲得内容</param>
		/// <param name="medalNum">獲得数</param>
		public void Play( string text, int medalNum ) {
			// Ignored while a previous cut-in is still in any step.
			if(m_AnimStep != 0){ return; }

			// 獲得数に合わせて表示するメダル調整
			m_CutinText.text= text;
			m_CutinConNum.text= medalNum.ToString();

			// Uses the smaller medal set when the count fits it; e.g. with five slots, 3 lights
			// three of the five, and 7 switches to the ten-slot set with seven lit.
			bool useMedal5= ( medalNum <= m_CutinMedals_5.Length );
			UISprite[] useMedal= ( useMedal5 ? m_CutinMedals_5 : m_CutinMedals_10 );
			UISprite[] unuseMedal= ( useMedal5 ? m_CutinMedals_10 : m_CutinMedals_5 );

			for( int i= 0, imax= useMedal.Length; i < imax; ++i ) {
				useMedal[i].enabled = ( i < medalNum );
			}
			for( int i= 0, imax= unuseMedal.Length; i < imax; ++i ) {
				unuseMedal[i].enabled = false;
			}

			// アニメ停止位置から再生してもらう
			m_CutinAnimation.Play("mlt_coinGet_in");

			// アニメ開始
			m_AnimStep= 1;
		}

		/// <summary>
		/// Step 0 is idle, 1 waits for the in-animation, 2 holds for 2 s, and 3 waits for the
		/// out-animation before returning to 0.
		/// </summary>
		public void Update(){
			if(0 == m_AnimStep){ return; }

			if(1 == m_AnimStep){	// アニメ開始中
				if(!m_CutinAnimation.isPlaying){
					// 滞在開始
					m_AnimStep= 2;
					m_DisplayTime= 2f;
				}
			}
			else if(2 == m_AnimStep){	// 滞在中
				m_DisplayTime-= Time.deltaTime;
				if(m_DisplayTime <= 0f){
					m_CutinAnimation.Play("mlt_coinGet_out");
					m_AnimStep= 3;
				}
			}
			else if(3 == m_AnimStep){	// アニメ終了中
				if(!m_CutinAnimation.isPlaying){
					m_AnimStep= 0;
				}
			}
		}
		public bool IsPlaying(){
			return (0 != m_AnimStep);
		}
	}
	// カットインパラメータ
	private class CutinParam {
		public string message;
		public int medal;
	}
}
