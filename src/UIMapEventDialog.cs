/*
 * Runs a modal map-event dialog through a small state machine. The static Open_QuestType and
 * Open_RewardType calls forward to the instance registered in Awake. They fill in texts, colours,
 * button layout and banner, then set the state to Open. Update waits m_OpenWaitTime, shows the
 * root, plays the open animation and moves to Stay with buttons enabled. A button handler records
 * the choice, plays the close animation and moves to Close, which hides everything and returns to
 * Deactive once the animation ends. Callers poll GetState and GetButton; the downloaded banner
 * texture is destroyed in OnDestroy.
 */
using UnityEngine;

public class UIMapEventDialog : MonoBehaviour
{
	[SerializeField, Tooltip( "画面のコリジョン" )]
	private Collider m_ScreenCollision;

	[SerializeField, Tooltip("画面のルートオブジェクト")]
	private GameObject m_RootObject = null;

	[SerializeField, Tooltip("アニメーションオブジェクト")]
	private Animation m_AnimationObject = null;

	[SerializeField, Tooltip( "ダイアログが開くまでの待ち時間" )]
	private float m_OpenWaitTime	= 1.0f;

	[SerializeField, Tooltip("開くアニメーションの名前")]
	private string m_OpenAnimation = null;

	[SerializeField, Tooltip("閉じるアニメーションの名前")]
	private string m_CloseAnimation = null;

	[SerializeField, Tooltip("バナーの画像")]
	private UITexture m_Banner = null;

	[SerializeField, Tooltip("シール1の画像")]
	private UISprite m_SpriteSeal1 = null;

	[SerializeField, Tooltip("シール2の画像")]
	private UISprite m_SpriteSeal2 = null;

	[SerializeField, Tooltip("パターンの画像1")]
	private UISprite m_SpritePattern1 = null;

	[SerializeField, Tooltip("パターンの画像2")]
	private UISprite m_SpritePattern2 = null;

	[SerializeField, Tooltip("パターンアイコン画像")]
	private UISprite m_SpritePatternIcon = null;

	[SerializeField, Tooltip("2次元限界点テキスト")]
	private UILabel m_Text1 = null;

	[SerializeField, Tooltip("チュートリ・クエストテキスト")]
	private UILabel m_Text2 = null;

	[SerializeField, Tooltip("討伐・採掘テキスト")]
	private UILabel m_Text3 = null;

	[SerializeField, Tooltip("OKボタン")]
	private GameObject m_ButtonOK = null;

	[SerializeField, Tooltip("キャンセルボタン")]
	private GameObject m_ButtonCancel = null;

	/// <summary>
	/// Holds the first instance to run Awake; the static Open calls return null while it is unset.
	/// </summary>
	private static UIMapEventDialog m_Instance = null;

	[SerializeField, Tooltip( "Blue1のカラーコード" )]
	private Color	m_ColorBlue1;

	[SerializeField, Tooltip("Blue2のカラーコード")]
	private Color m_ColorBlue2;

	[SerializeField, Tooltip("Blue3のカラーコード")]
	private Color m_ColorBlue3;

	[SerializeField, Tooltip("Yellow1のカラーコード")]
	private Color	m_ColorYellow1;
	
	[SerializeField, Tooltip("Yellow2のカラーコード")]
	private Color	m_ColorYellow2;

	[SerializeField, Tooltip("Yellow3のカラーコード")]
	private Color	m_ColorYellow3;
	
	[SerializeField, Tooltip( "Red1のカラーコード" )]
	private Color	m_ColorRed1;
	
	[SerializeField, Tooltip("Red2のカラーコード")]
	private Color	m_ColorRed2;
	
	[SerializeField, Tooltip("Red3のカラーコード")]
	private Color	m_ColorRed3;

	[SerializeField, Tooltip("デフォルトのバナー画像になる、Assets/GameAssets/DynamicAssets/Material/gacha_banner_default.mat を入れて下さい")]
	private Texture2D m_DefaultBannerTexture = null;

	//===============================
	// 外部から設定するデータ
	public struct DialogParam
	{
		// 主に レアリティカラー。、1:blue, 2:yellow, 3:red
		public int			colorNo;

		// 出力するバナー画像 URL or名前
		public string		banner;
		/// <summary>
		/// text1 to text3 go straight into m_Text1 to m_Text3; labelCancel is applied only in the
		/// quest layout, where the cancel button is shown.
		/// </summary>
		public string		text1;
		public string		text2;
		public string		text3;
		public string		labelOK;
		public string		labelCancel;

		// パターンアイコン
		public string		patternIcon;
	}

	public enum eState
	{
		Deactive = 0,
		Open,		// 開く
		Stay,		// 開いている
		Close,		// 閉じる
	}

	//===============================
	// ボタンの返り値

	// OK
	public const int BUTTON_OK = 1;
	// キャンセル
	public const int BUTTON_CANCEL = 0;

	//===============================
	// メンバ

	// 状態
	private eState	m_State;

	// お宝枠か？
	private bool	m_TypeReward;

	// 外部から設定されたパラメータ
	private DialogParam	m_Param;

	// 何のボタンが押されたか？
	private int		m_Button;

	// ダイアログが開く前の待ち状態
	private bool	m_IsOpenWait;
	/// <summary>
	/// Counts seconds in Open while m_IsOpenWait is set; it is reset to zero when each open starts
	/// and when the wait ends.
	/// </summary>
	private float	m_Time;

	// バナーテクスチャのリソース開放先
	private Texture2D	m_DestroyTexture;

	//=============================
	// ボタン位置定数
	readonly Vector2 POS_BUTTON_OK1 = new Vector2( -121f, -231f );
	/// <summary>
	/// OK1 is used in the quest layout, which also shows the cancel button; OK2 is used in the
	/// reward layout, where OK is the only button.
	/// </summary>
	readonly Vector2 POS_BUTTON_OK2 = new Vector2(6f, -245f);


	/// <summary>
	/// Only the first instance to wake registers; later instances never become reachable through
	/// the static Open calls.
	/// </summary>
	void Awake()
	{
		if ( null == m_Instance )
		{
			m_Instance = this;
		}
	}

	void OnDestroy()
	{
		m_Instance = null;
		
		// m_DestroyTexture is set only by a successful download, so the default banner asset is
		// never destroyed here; the UITexture is cleared first so it does not keep pointing at a
		// destroyed texture.
		if (null != m_DestroyTexture)
		{
			if(null != m_Banner.mainTexture)
			{
				m_Banner.mainTexture = null;
			}
			Destroy(m_DestroyTexture);
			m_DestroyTexture = null;
		}
	}

	/// <summary>
	/// Starts hidden, with the input-catching screen collider off, until an Open call arrives.
	/// </summary>
	void Start()
	{
		SetVisible( false );
		m_ScreenCollision.enabled = false;
	}

	void Update()
	{
		if (m_State == eState.Deactive)
		{
			return;
		}

		switch (m_State)
		{
		case eState.Stay:
			break;
		case eState.Open:
			// With the default wait of 1.0 and 60 frames per second, the root is shown and the
			// open animation starts after about 60 frames.
			if(m_IsOpenWait)
			{
				m_Time += Time.deltaTime;
				
				if(m_OpenWaitTime <= m_Time)
				{
					m_IsOpenWait = false;
					m_Time = 0.0f;
					
					SetVisible(true);
					m_AnimationObject.Play( m_OpenAnimation );
				}
			}
			else if(null == m_AnimationObject || !m_AnimationObject.isPlaying)
			{
				// Buttons stay disabled until the open animation finishes, so OK and Cancel cannot
				// be pressed mid-animation; with no Animation assigned, this step happens on the
				// next frame.
				m_State = eState.Stay;

				// ボタン押せるようにする
				SetButtonCollision( true );
			}
			break;
		case eState.Close:
			// The screen collider stays enabled from the Open call until this point.
			if (null == m_AnimationObject || !m_AnimationObject.isPlaying)
			{
				m_State = eState.Deactive;
				SetVisible( false );
				m_ScreenCollision.enabled = false;
			}
			break;
		}
	}

	/// <summary>
	/// Must run in this order: m_Param is stored before SetupGameObject, which reads the button
	/// labels from m_Param rather than from its arguments.
	/// </summary>
	private void Open_QuestType_local(DialogParam param)
	{
		m_Param = param;
		m_TypeReward = false;

		SetVisible( false );
		SetupGameObject( m_TypeReward, m_Param.patternIcon );

		SetColor( m_Param.colorNo );

		m_Text1.text	= m_Param.text1;
		m_Text2.text	= m_Param.text2;
		m_Text3.text	= m_Param.text3;

		m_State = eState.Open;

		// ボタン押せないようにする
		SetButtonCollision( false );
		m_ScreenCollision.enabled = true;

		// バナー生成
		BannerLoad( m_Param.banner );

		m_IsOpenWait = true;
		m_Time = 0f;
	}

	// お宝付き専用
	private void Open_RewardType_local(DialogParam param)
	{
		m_Param = param;
		m_TypeReward = true;

		SetVisible(false);

		SetupGameObject(m_TypeReward, m_Param.patternIcon);

		SetColor(m_Param.colorNo);
		
		m_Text1.text = m_Param.text1;
		m_Text2.text = m_Param.text2;
		m_Text3.text = m_Param.text3;

		m_State = eState.Open;
		
		// ボタン押せないようにする
		SetButtonCollision(false);
		m_ScreenCollision.enabled = true;

		// バナー生成
		BannerLoad( m_Param.banner );

		m_IsOpenWait = true;
		m_Time = 0f;
	}

	private void SetVisible( bool sw )
	{
		m_RootObject.SetActive(sw);
	}

	// お宝枠か？、によって表示を切替える
	private void SetupGameObject(bool isRewardType, string patternIcon)
	{
		// Only x and y are replaced; the button's existing z depth is kept.
		Vector3 oldLocalPos	= m_ButtonOK.transform.localPosition;
		Vector2 posOK		= isRewardType ? POS_BUTTON_OK2 : POS_BUTTON_OK1;
		m_ButtonOK.transform.localPosition = new Vector3(posOK.x, posOK.y, oldLocalPos.z);

		SetButtonLabel( m_ButtonOK, m_Param.labelOK );

		bool sw = !isRewardType;
		m_ButtonCancel.SetActive( sw );
		if (sw)
		{
			SetButtonLabel( m_ButtonCancel, m_Param.labelCancel );
		}

		m_SpritePatternIcon.spriteName	= patternIcon;

		// Resets the banner on every open, so a banner from an earlier open is not shown while the
		// new one downloads.
		m_Banner.mainTexture = m_DefaultBannerTexture;
	}

	// 指定された番号のカラーコードを取得
	private Color[] GetColorTable(int colorNo)
	{
		Color[] pa = new Color[3];

		switch( colorNo )
		{
		case 1:
			pa[0] = m_ColorBlue1;
			pa[1] = m_ColorBlue2;
			pa[2] = m_ColorBlue3;
			break;

		case 2:
			pa[0] = m_ColorYellow1;
			pa[1] = m_ColorYellow2;
			pa[2] = m_ColorYellow3;
			break;

		case 3:
			pa[0] = m_ColorRed1;
			pa[1] = m_ColorRed2;
			pa[2] = m_ColorRed3;
			break;

		default:
			pa[0] = Color.white;
			pa[1] = Color.white;
			pa[2] = Color.white;
			break;
		}

		return pa;
	}

	private void SetColor( int colorNo )
	{
		// Entry 0 tints both patterns and the pattern icon, entry 1 tints seal 1 and entry 2 tints
		// seal 2.
		Color[] pa = GetColorTable( colorNo );

		m_SpritePattern1.color = pa[0];

		m_SpritePattern2.color = pa[0];

		m_SpritePatternIcon.color = pa[0];
		
		m_SpriteSeal1.color = pa[1];

		m_SpriteSeal2.color = pa[2];
	}

	/// <summary>
	/// Toggles the first Collider found under each button; a button without a child Collider is
	/// skipped.
	/// </summary>
	private void SetButtonCollision( bool sw )
	{
		GameObject[] paButton = new GameObject[]
		{
			m_ButtonOK,
			m_ButtonCancel,
		};

		Collider col = null;
		for( int i=0; i<paButton.Length; ++i )
		{
			col = paButton[i].GetComponentInChildren<Collider>();
			if( null != col )
			{
				col.enabled = sw;
			}
		}
	}

	void SetButtonLabel( GameObject button, string text )
	{
		UILabel label = button.GetComponentInChildren<UILabel>();
		if (null != label)
		{
			label.text = text;
		}
	}

	/// <summary>
	/// Returns the dialog so the caller can poll GetState until Deactive and then read GetButton;
	/// returns null when no instance has registered.
	/// </summary>
	public static UIMapEventDialog Open_QuestType( DialogParam param )
	{
		if( null == m_Instance )
		{
			return null;
        }

        m_Instance.Open_QuestType_local( param );

		return m_Instance;
	}

	public static UIMapEventDialog Open_RewardType(DialogParam param)
	{
		if( null == m_Instance )
		{
			return null;
		}

		m_Instance.Open_RewardType_local(param);

		return m_Instance;
	}

	public eState GetState()
	{
		return m_State;
	}

	/// <summary>
	/// Returns BUTTON_OK or BUTTON_CANCEL. The field starts at 0, which equals BUTTON_CANCEL, and
	/// is not reset by the Open calls, so it is meaningful only once Close has been reached after
	/// an open.
	/// </summary>
	public int GetButton()
	{
		return m_Button;
	}

	private void OnButton_OK()
	{
		// The Stay check ignores presses during open, during close and after a second press, so
		// the first choice made stays recorded.
		if( m_State != eState.Stay )
		{
			return;
		}

		m_Button = BUTTON_OK;
		m_State  = eState.Close;
		m_AnimationObject.Play( m_CloseAnimation );

		if (null != Singleton<SoundManager>.Instance)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		}
	}

	private void OnButton_Cancel()
	{
		if( m_State != eState.Stay )
		{
			return;
		}

		m_Button = BUTTON_CANCEL;
		m_State = eState.Close;
		m_AnimationObject.Play( m_CloseAnimation );

		if (null != Singleton<SoundManager>.Instance)
		{
			// Cancel plays SEIDButtonOK, while OK plays SEIDPanelSelect.
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		}
	}

	public void BannerLoad(string banner)
	{
		// A null or empty banner name keeps the default texture and requests nothing.
		if( string.IsNullOrEmpty( banner ) )
		{
			return;
		}

		MapEventBannerManager bannerMgr = Singleton< MapEventBannerManager >.Instance;
		if( null == bannerMgr )
		{
			return;
		}

		int apiTimeOutTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();

		// The single name is wrapped in a one-element GachaBanner array so the gacha banner loader
		// can be reused; the time-out comes from ResidentManager.
		MasterDataRTD.GachaBanner[] paBanner = new MasterDataRTD.GachaBanner[]
		{
			new MasterDataRTD.GachaBanner()
			{
				banner_texture = banner
			}
		};

		bannerMgr.RequestLoadBanner( paBanner, apiTimeOutTime, new MapEventBannerManager.GachaBannerLoaded(this.BannerDownloaded) );
	}

	/// <summary>
	/// Called by the banner manager; a null texture leaves the current banner, and a loaded one is
	/// remembered so OnDestroy can free it.
	/// </summary>
	public void BannerDownloaded( int id, Texture2D loadedTex )
	{
		if( null != loadedTex )
		{
			m_Banner.mainTexture = loadedTex;
			m_DestroyTexture = loadedTex;
		}
	}
}
