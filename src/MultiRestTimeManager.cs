/*
 * Runs the rest period after a multiplayer quest is cleared. Play starts it only when the session
 * is multiplayer with at least two players in the quest and a cut-in object is assigned; otherwise
 * it opens the battle tips. LocalUpdate counts 22 seconds down with the time passed in. It ends
 * the period early when that player condition fails and steps a UI sequence: clear animation,
 * system cut-in, then skip button. Disconnect and skip only zero the remaining time, and the next
 * LocalUpdate hides the cut-in and stops.
 */
using UnityEngine;

/// <summary>
/// マルチサテ再配置管理
/// </summary>
public class MultiRestTimeManager : Singleton<MultiRestTimeManager>
{
	/// <summary>
	/// Steps of the UI sequence, advanced in this order by LocalUpdate_UI, which goes back to IDEL
	/// once the skip button is shown.
	/// </summary>
	enum E_UI_STATE
	{
		IDEL,
		ADD_CLEAR_ANIM,						// クリア演出を登録
		OPEN_SYSTEM_CUTIN,					// システムカットインを表示
		OPEN_SKIP_BUTTON,					// スキップボタンを表示
	}


	#region プロパティ
	[SerializeField] const float REST_TIME = 22.0f;

	// その他UI
	[SerializeField] UIMultiSystemCutIn	m_SystemCutInObj;
	[SerializeField] GameObject			m_SkipBtnObj;
	E_UI_STATE							m_UIState;
	#endregion


	#region メンバ変数
	bool m_IsPlaying = false;

	/// <summary>
	/// One-second delays before the rest animation and before the cut-in, counted down with
	/// Time.deltaTime rather than the time passed to LocalUpdate.
	/// </summary>
	float m_AddClearAnimTime  = 1.0f;
	float m_AddSysCtuInAnimTime = 1.0f;

	float m_NowRestTime = REST_TIME;

	bool m_MultiConect = true;
	#endregion


	#region プロパティ
	public bool isPlaying
	{
		get{ return m_IsPlaying; }
	}
	#endregion
	#region メソッド
	protected override void Awake()
	{
		base.Awake();
	}
	// Use this for initialization
	void Start () 
	{
	}

	//------------------------------------------
	//--処理開始
	//------------------------------------------
	public void Play()
	{
		// Play is ignored while a period is running, so the countdown is not restarted.
		if( m_IsPlaying )
		{
			return;
		}
		// 状態を初期化
		m_UIState		= E_UI_STATE.IDEL;
		// 残り時間の初期化
		m_NowRestTime	= REST_TIME;
		// 実効条件の確認
		if( true == CheckExecRestTime() )
		{
			// オブジェクトチェック
			if( m_SystemCutInObj != null )
			{
				// 実行開始
				m_IsPlaying		= true;

				// クリアアニメーション動作開始
				m_UIState		= E_UI_STATE.ADD_CLEAR_ANIM;
			}
		}
		else
		{
			// 後ろ髪の説明を表示
			BattleManager.Instance.Tips.Open();
			m_IsPlaying = false;
		}
	}
	//------------------------------------------
	//--開始中のマルチが切れた
	//------------------------------------------
	public void MultiDisconnect()
	{
		// 強制的に終了させる
		EndRestTime();
	}
	//------------------------------------------
	//--強制終了
	//------------------------------------------
	public void FinishRestTime()
	{
		m_IsPlaying  = false;
		m_NowRestTime = 0.0f;
		m_SystemCutInObj.gameObject.SetActive(false);
	}
	//------------------------------------------
	//--ローカル更新
	//------------------------------------------
	public void LocalUpdate( float d_time )
	{
		if( m_IsPlaying == false
		||	m_SystemCutInObj == null )
		{
			return;
		}

		// 残り時間の確認
		if( m_NowRestTime <= 0.0f )
		{
			// 残り時間無しの場合強制終了
			FinishRestTime();
		}
		else
		{
			// 時間更新
			if( m_NowRestTime > 0.0f )
			{
				m_NowRestTime -= d_time;
			}
			// 実行条件の再確認
			if( false == CheckExecRestTime() )
			{
				// Leaving multiplayer or dropping below two players ends the period;
				// FinishRestTime then runs on the next call.
				m_NowRestTime = 0.0f;
			}
			// UIの挙動
			LocalUpdate_UI();
		}
	}
    private void LocalUpdate_UI()
    {
        switch (m_UIState)
        {
        case E_UI_STATE.IDEL:
            break;
        // Waits until the quest clear animation has stopped, and only then spends the delay before
        // the rest animation.
        case E_UI_STATE.ADD_CLEAR_ANIM:
            // クリアアニメーションの再生
            if (Singleton<QuestUIManager>.Instance.IsPlayClearQuest() == false)
            {
                if (m_AddClearAnimTime <= 0.0f)
                {
                    Singleton<QuestUIManager>.Instance.PlayMultiRestTimeAnim();
                    m_UIState = E_UI_STATE.OPEN_SYSTEM_CUTIN;
                }
                else
                {
                    m_AddClearAnimTime -= Time.deltaTime;
                }
            }
            break;
        case E_UI_STATE.OPEN_SYSTEM_CUTIN:
            if (m_AddSysCtuInAnimTime <= 0.0f)
            {
                m_SystemCutInObj.gameObject.SetActive(true);
                m_SystemCutInObj.enabled = true;

                m_SystemCutInObj.Play();
                m_UIState = E_UI_STATE.OPEN_SKIP_BUTTON;
            }
            else
            {
                m_AddSysCtuInAnimTime -= Time.deltaTime;
            }
            break;
        case E_UI_STATE.OPEN_SKIP_BUTTON:
            if (m_SkipBtnObj != null)
            {
                m_SkipBtnObj.SetActive(true);
                Animation anm = m_SkipBtnObj.GetComponentInChildren<Animation>();
                if (anm != null)
                {
                    // Rewind and Sample put the button animation back on its first frame, so it
                    // always plays from the start.
                    anm.Rewind();
                    anm.Sample();
                    anm.Play();
                }

                m_UIState = E_UI_STATE.IDEL;
            }
            break;
        }
    }
	//------------------------------------------
	//--実行条件の確認
	//------------------------------------------
	public bool CheckExecRestTime()
	{
		// 人数
		if( ResidentManager.IsMultiplay()
		&&	2 <= Singleton<MultiplayQuestManager>.Instance.JoinPlayerNumInQuest() )
		{
			return true;
		}
		return false;
	}
	//------------------------------------------
	//--強制終了
	//------------------------------------------
	public void EndRestTime()
	{
		// Only zeroes the time. m_IsPlaying stays true until the next LocalUpdate calls
		// FinishRestTime.
		m_NowRestTime = 0;
	}
	//------------------------------------------
	//--スキップ
	//------------------------------------------
	public void SkipRestTime()
	{
		// 残り時間を0にする
		EndRestTime();
		// マルチの切断
		Singleton<MultiplayGameManager>.Instance.DisconnectForcibly();
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
	#endregion
}
