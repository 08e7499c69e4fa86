using UnityEngine;

/// <summary>
/// Base of every main-menu screen. MainMenu (or UnitViewModeMenu) hands each screen the new mode
/// through ChangeMenuMode: the screen whose m_MyMode it is is shown and reset, any other shown
/// screen gets closeRequest. The screen's own Update then calls Open once no other screen is still
/// closing (m_CloseMenuCount), waits for openRequest to drop, and calls Close or WaitClose when it
/// sees closeRequest. Open puts the screen's title, under message, help key and back button on the
/// menu frame; open and close play the "MenuOpen"/"MenuClose" clips of the screen's animation when
/// it has them, else they end at the end of the frame. The static counts say how many screens are
/// opening or closing, which MainMenu reads to refuse menu changes in between.
/// </summary>
public class UIMenuCtrl : UIBase
{
	/// <summary>Which unit screen last filled the shared unit list, so a return keeps its page.</summary>
	public enum ULGroup
	{
		NONE,
		VIEW,
	}

	private const string OPEN_ANIMATION		= "MenuOpen";
	private const string CLOSE_ANIMATION	= "MenuClose";

	// Screens opening / closing right now.
	public static int m_OpenMenuCount = 0;
	public static int m_CloseMenuCount = 0;
	/// <summary>False until the menu scene has settled its screens; until then open and close skip their animations.</summary>
	public static bool m_Initialized = false;

	public static ULGroup m_UnitListGroup = ULGroup.NONE;
	public static int m_UnitListPage = 0;

	// Set by each screen in Reset.
	public UIMainMenu.MENU_MODE m_MyMode = UIMainMenu.MENU_MODE.BACK;
	/// <summary>Where back goes from this screen; BACK keeps the screen it was entered from.</summary>
	public UIMainMenu.MENU_MODE m_BackMode = UIMainMenu.MENU_MODE.BACK;
	public string m_TitleKey = null;
	/// <summary>A title text used as it is instead of m_TitleKey (a world or field name).</summary>
	public string m_ForceTitle = null;
	public float m_TitleArrowScaleMax = 1f;
	public string m_UnderMessageKey = null;
	public string m_HelpKey = null;
	public bool m_BackEnable = true;
	public bool m_EnableChangeMenuSE = true;

	/// <summary>The object whose Animation plays the open and close clips; this object when unset.</summary>
	public GameObject m_AnimationObj = null;
	/// <summary>A screen shown with this one (a shared list); hidden again when this one has closed.</summary>
	public UIMenuCtrl m_SubMenuCtrl = null;

	[HideInInspector] public bool openRequest = false;
	[HideInInspector] public bool closeRequest = false;
	[HideInInspector] public bool menuActive = false;

	private bool m_Opening = false;
	private bool m_Closing = false;
	private bool m_WaitClose = false;
	private bool m_CloseAnime = false;

	/// <summary>Whether a change away from this screen plays the select sound.</summary>
	public bool EnableChangeMenuSE
	{
		get { return m_EnableChangeMenuSE; }
	}

	/// <summary>True from WaitClose until the close has started.</summary>
	public bool waitClose
	{
		get { return m_WaitClose; }
	}

	public override void Reset()
	{
		base.Reset();

		m_TitleKey = null;
		m_ForceTitle = null;
		m_TitleArrowScaleMax = 1f;
		m_UnderMessageKey = null;
		m_HelpKey = null;
		m_BackEnable = true;
		m_EnableChangeMenuSE = true;
		menuActive = false;
		ResetButton();
	}

	/// <summary>
	/// Shows this screen when mode is its own (again from the start when it was shown already), or
	/// asks it to close when it is shown and mode is another screen's.
	/// </summary>
	public void ChangeMenuMode( UIMainMenu.MENU_MODE mode )
	{
		if( mode == m_MyMode )
		{
			if( m_Closing )
			{
				EndClose();
			}
			SetActive( true );
			closeRequest = false;
			Reset();
		}
		else if( gameObject.activeSelf && !m_Closing )
		{
			closeRequest = true;
		}
	}

	/// <summary>Shows or hides the screen's object; hiding ends any open or close still running.</summary>
	public void SetActive( bool sw )
	{
		if( !sw )
		{
			AbortTransition();
			menuActive = false;
		}
		gameObject.SetActive( sw );
	}

	/// <summary>
	/// Starts showing the screen: puts its texts and back button on the menu frame and plays the
	/// open clip. openRequest stays true until it has ended.
	/// </summary>
	public void Open()
	{
		if( m_Closing )
		{
			return;
		}
		if( !gameObject.activeSelf )
		{
			gameObject.SetActive( true );
		}

		ApplyMenuFrame();

		if( !m_Opening )
		{
			m_Opening = true;
			m_OpenMenuCount++;
		}
		openRequest = true;
		PlayAnimation( OPEN_ANIMATION );
	}

	/// <summary>
	/// Closes the screen, with its close clip when isAnime; the object is hidden once it has ended.
	/// Nothing happens while a close is already running.
	/// </summary>
	public void Close( bool isAnime )
	{
		if( m_Closing )
		{
			return;
		}
		BeginClose();
		m_CloseAnime = isAnime;
		StartCloseAnimation();
	}

	/// <summary>
	/// Closes the screen once its open has ended; counts as closing from now on, so the next screen
	/// waits for it.
	/// </summary>
	public void WaitClose()
	{
		if( m_Closing )
		{
			return;
		}
		BeginClose();
		m_CloseAnime = true;
		m_WaitClose = true;
	}

	/// <summary>
	/// A screen with no code of its own (a tab's menu of buttons that call MainMenu): it opens once
	/// no other screen is closing, with its mode's under message ("MS_" and the mode), takes taps
	/// once open, and closes when asked. Screens with code
	/// run their own Update instead; a sub screen (no mode of its own) is shown and hidden by its
	/// screen.
	/// </summary>
	void Update()
	{
		if( !BaseUpdate() || UIMainMenu.MENU_MODE.BACK == m_MyMode )
		{
			return;
		}
		if( 0 == m_Mode && 0 == m_CloseMenuCount )
		{
			m_UnderMessageKey = "MS_" + m_MyMode;
			Open();
			m_Mode = 1;
		}
		else if( 1 == m_Mode && !openRequest )
		{
			menuActive = true;
			m_Mode = 2;
		}
		else if( 2 == m_Mode && closeRequest )
		{
			Close( true );
		}
	}

	protected virtual void LateUpdate()
	{
		if( m_Opening && !IsAnimationPlaying( OPEN_ANIMATION ) )
		{
			m_Opening = false;
			m_OpenMenuCount--;
			openRequest = false;
		}

		if( m_WaitClose )
		{
			if( !m_Opening )
			{
				m_WaitClose = false;
				StartCloseAnimation();
			}
		}
		else if( m_Closing && !IsAnimationPlaying( CLOSE_ANIMATION ) )
		{
			EndClose();
		}
	}

	protected virtual void OnDisable()
	{
		AbortTransition();
	}

	//------------------------------------------------------------

	private void BeginClose()
	{
		m_Closing = true;
		m_CloseMenuCount++;
		closeRequest = false;
		menuActive = false;
		ResetButton();
	}

	private void StartCloseAnimation()
	{
		if( m_CloseAnime )
		{
			PlayAnimation( CLOSE_ANIMATION );
		}
	}

	private void EndClose()
	{
		if( m_Opening )
		{
			m_Opening = false;
			m_OpenMenuCount--;
		}
		openRequest = false;
		m_WaitClose = false;
		if( m_Closing )
		{
			m_Closing = false;
			m_CloseMenuCount--;
		}
		if( null != m_SubMenuCtrl && m_SubMenuCtrl != this )
		{
			m_SubMenuCtrl.SetActive( false );
		}
		menuActive = false;
		gameObject.SetActive( false );
	}

	/// <summary>Drops the counts of an open or close that will not finish (the object is being hidden).</summary>
	private void AbortTransition()
	{
		if( m_Opening )
		{
			m_Opening = false;
			m_OpenMenuCount--;
		}
		if( m_Closing )
		{
			m_Closing = false;
			m_CloseMenuCount--;
		}
		m_WaitClose = false;
		// A count reset by the scene (MainMenu.InitializeStaticParam) is never taken below zero.
		if( m_OpenMenuCount < 0 ) m_OpenMenuCount = 0;
		if( m_CloseMenuCount < 0 ) m_CloseMenuCount = 0;
	}

	/// <summary>The title, under message, help and back button of this screen on the menu frame.</summary>
	private void ApplyMenuFrame()
	{
		string title = null;
		if( !string.IsNullOrEmpty( m_ForceTitle ) )
		{
			title = m_ForceTitle;
		}
		else if( !string.IsNullOrEmpty( m_TitleKey ) )
		{
			title = GameText.Get( m_TitleKey );
		}

		if( null != MainMenu.Instance )
		{
			if( null != title )
			{
				MainMenu.SetMenuTitle( title, m_TitleArrowScaleMax );
			}
			else
			{
				MainMenu.Instance.SetModeTitleActive( false );
			}

			if( !string.IsNullOrEmpty( m_UnderMessageKey ) )
			{
				MainMenu.SetUnderMessageKey( m_UnderMessageKey );
			}

			MainMenu.SetHelpKey( m_HelpKey );
			MainMenu.HelpEnable( !string.IsNullOrEmpty( m_HelpKey ) );

			// A screen that is its own way back (the top screens, the maps) shows no back button.
			MainMenu.BackEnable( m_BackEnable && m_BackMode != m_MyMode );
			if( m_BackMode != UIMainMenu.MENU_MODE.BACK && m_BackMode != m_MyMode )
			{
				MainMenu.m_BackMode = m_BackMode;
			}
		}
		else if( null != UnitViewModeMenu.Instance && null != title )
		{
			UnitViewModeMenu.SetMenuTitle( title, m_TitleArrowScaleMax );
		}
	}

	private Animation GetMenuAnimation()
	{
		GameObject go = ( null != m_AnimationObj ) ? m_AnimationObj : gameObject;
		return go.GetComponent<Animation>();
	}

	/// <summary>Plays a clip of the screen's animation; false when it has no such clip (or the menus are not set up yet).</summary>
	private bool PlayAnimation( string clipName )
	{
		if( !m_Initialized )
		{
			return false;
		}
		Animation anim = GetMenuAnimation();
		if( null == anim || null == anim[ clipName ] )
		{
			return false;
		}
		anim.Stop();
		return anim.Play( clipName );
	}

	private bool IsAnimationPlaying( string clipName )
	{
		Animation anim = GetMenuAnimation();
		return null != anim && anim.IsPlaying( clipName );
	}
}
