using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's message box. The static Open calls build one (this component on a new GameObject,
/// with message labels, up to four buttons and a wall that covers the screen behind; blank
/// placeholder visuals); a dialog placed in a scene is opened with Open or OpenNoWall. Callers
/// poll dmode and read button. The states run Deactive -> Open (opening animation) -> Stay
/// (waiting for a press) -> Close_Wait (closing animation) -> Close -> ClosingFinished -> Wait ->
/// Deactive. A press, Close or CloseRequest starts the closing, and each state lasts at least one
/// frame, so a caller that polls once a frame sees every one of them. A notice with no button
/// (connecting, loading), which its caller closes, is destroyed as it becomes Deactive, so a caller
/// that kept it reads it as gone (== null) from then on, with no frame in between.
/// Other dialogs stay, hidden and Deactive, so a caller that kept one still reads its state and
/// button (the title waits on its closed name check through the sign-up); those made by an Open
/// call go with their scene.
/// </summary>
public class Dialog : MonoBehaviour
{
	public enum Mode
	{
		Deactive = 0,		// 閉じている: nothing shown; the result stays readable
		Open,				// 開く: opening animation
		Stay,				// 入力待ち
		Close_Wait,			// 閉じる: result fixed, closing animation playing
		Close,				// closing animation over, window hidden, wall still up
		ClosingFinished,	// wall down
		Wait,				// last frame before Deactive
	}

	/// <summary>Which loading screen a fade-out shows (ResidentManager.FadeOut).</summary>
	public enum eLoadingType
	{
		NORMAL,
		YORISHIRO_TREE,
	}

	private const string	OPEN_ANIMATION		= "dialog_open";
	private const string	CLOSE_ANIMATION		= "dialog_close";
	private const float		ANIMATION_TIME		= 0.2f;
	private const int		MESSAGE_MAX			= 3;
	private const int		BUTTON_MAX			= 4;
	private const float		BUTTON_SPACE		= 200f;
	private const string	CONNECTING_TEXT		= "Connecting...";
	private const string	LOADING_TEXT		= "Loading...";

	private static readonly Vector3[] MESSAGE_POS = {
		new Vector3( 0f, 20f, 0f ),			// main message
		new Vector3( 0f, 130f, 0f ),		// title
		new Vector3( 0f, -60f, 0f ),		// sub message
	};
	private static readonly Vector3	WINDOW_SIZE		= new Vector3( 560f, 360f, 1f );
	private static readonly Vector3	BUTTON_SIZE		= new Vector3( 180f, 64f, 1f );
	private static readonly float	BUTTON_Y		= -130f;
	private static readonly Vector3	WALL_SIZE		= new Vector3( 4096f, 4096f, 1f );
	private static readonly Color	WALL_COLOR		= new Color( 0f, 0f, 0f, 0.5f );

	/// <summary>Messages[0] is the main message, [1] the title, [2] a sub message.</summary>
	public UILabel[] Messages;

	/// <summary>The pressed button; None until one is pressed (reset by each open).</summary>
	public DlgButton button = DlgButton.None;

	[SerializeField] private GameObject		m_Window = null;		// 窓: labels and buttons
	[SerializeField] private GameObject		m_Wall = null;			// 壁: blocks touches behind the window
	[SerializeField] private GameObject[]	m_Buttons = null;
	[SerializeField] private UILabel[]		m_ButtonLabels = null;

	// Every live dialog, for IsOpenDialog.
	private static List<Dialog> s_Dialogs = new List<Dialog>();

	private Mode		m_Mode = Mode.Deactive;
	private int			m_ModeFrame;
	private int			m_PressFrame;
	private bool		m_UseWall = true;
	private bool		m_CloseRequest;
	private bool		m_Ready;
	private bool		m_Notice;		// a notice with no button made by an Open call: goes once closed
	private Animation	m_Animation;

	// What each button slot returns. A placed dialog has the buttons its scene gives it (the
	// others hidden), answering Ok and Cancel on its first two.
	[SerializeField] private int	m_ButtonCount = BUTTON_MAX;
	private DlgButton[]	m_Results = { DlgButton.Ok, DlgButton.Cancel, DlgButton.Button3, DlgButton.Button4 };

	public Mode dmode
	{
		get { return m_Mode; }
	}

	/// <summary>Whether the wall shows behind the window; turning it off takes it down at once.</summary>
	public bool UseWall
	{
		get { return m_UseWall; }
		set
		{
			m_UseWall = value;
			UpdateWall();
		}
	}

	void Awake()
	{
		Setup();
	}

	void OnDestroy()
	{
		s_Dialogs.Remove( this );
	}

	void Update()
	{
		// A state is never left in the frame it was entered.
		if( Time.frameCount <= m_ModeFrame )
		{
			return;
		}
		if( m_Mode == Mode.Deactive )
		{
			return;
		}

		switch( m_Mode )
		{
		case Mode.Open:
			if( !m_Animation.isPlaying )
			{
				SetMode( Mode.Stay );
			}
			break;
		case Mode.Stay:
			// A press is held in Stay through the whole next frame, so a caller that reacts to
			// Stay with the button set (and calls Close itself) always gets to see it.
			if( m_CloseRequest || ( button != DlgButton.None && Time.frameCount > m_PressFrame + 1 ) )
			{
				StartClose();
			}
			break;
		case Mode.Close_Wait:
			if( !m_Animation.isPlaying )
			{
				SetMode( Mode.Close );
				m_Window.SetActive( false );
			}
			break;
		case Mode.Close:
			// The wall stays one frame longer than the window, so the tap that closed the dialog
			// cannot reach what is behind it.
			SetMode( Mode.ClosingFinished );
			UpdateWall();
			break;
		case Mode.ClosingFinished:
			SetMode( Mode.Wait );
			break;
		case Mode.Wait:
			SetMode( Mode.Deactive );
			// The last walled dialog to close frees the touches the screen's dialog collider blocks.
			if( m_UseWall && !IsOpenDialog() )
			{
				ResidentManager.SetDialogCollider( false );
			}
			// A closed notice is gone at once: no one reads it as Deactive.
			if( m_Notice )
			{
				DestroyImmediate( gameObject );
			}
			break;
		}
	}

	//============================================================
	// 開く

	/// <summary>
	/// Opens a dialog of the given button count with texts used as they are: mes1 is the main
	/// message, mes2 the title, mes3 a sub message; unused buttons take null.
	/// </summary>
	public static Dialog Open( DlgType type, string mes1, string mes2, string mes3,
		string btn1, string btn2, string btn3, string btn4, bool useWall )
	{
		GameObject go = new GameObject( "Dialog" );
		Dialog dlg = go.AddComponent<Dialog>();
		dlg.m_Notice = type == DlgType.NoButton;
		dlg.SetTexts( type, new string[] { mes1, mes2, mes3 }, new string[] { btn1, btn2, btn3, btn4 } );
		dlg.m_UseWall = useWall;
		dlg.OpenInternal();
		return dlg;
	}

	/// <summary>One button (Ok); message and button are text keys.</summary>
	public static Dialog Open1B( string messageKey, string buttonKey, bool useWall = true )
	{
		return Open1B_Direct( GameText.Get( messageKey ), buttonKey, useWall );
	}

	/// <summary>One button (Ok); the message is ready text, the button a text key.</summary>
	public static Dialog Open1B_Direct( string message, string buttonKey, bool useWall = true )
	{
		return Open( DlgType.Button1, message, null, null, GameText.Get( buttonKey ), null, null, null, useWall );
	}

	/// <summary>Two buttons, the first Ok and the second Cancel; all text keys.</summary>
	public static Dialog Open2B( string messageKey, string button1Key, string button2Key, bool useWall = true )
	{
		return Open2B_Direct( GameText.Get( messageKey ), button1Key, button2Key, useWall );
	}

	/// <summary>Two buttons (Ok, Cancel); the message is ready text, the buttons text keys.</summary>
	public static Dialog Open2B_Direct( string message, string button1Key, string button2Key, bool useWall = true )
	{
		return Open( DlgType.Button2, message, null, null,
			GameText.Get( button1Key ), GameText.Get( button2Key ), null, null, useWall );
	}

	/// <summary>
	/// The age check before paying: texts are the title, the message and one line per age group,
	/// buttons the three age groups (Button1 to Button3, youngest first); all ready text.
	/// </summary>
	public static Dialog OpenAgeComform( string[] texts, string[] buttons, bool useWall )
	{
		string ages = string.Empty;
		for( int i = 2; i < texts.Length; i++ )
		{
			ages += ( i > 2 ? "\n" : string.Empty ) + texts[i];
		}
		return Open( DlgType.Button3, texts[1], texts[0], ages, buttons[0], buttons[1], buttons[2], null, useWall );
	}

	/// <summary>A notice with no button while talking to the server; closed by the caller.</summary>
	public static Dialog OpenConnecting()
	{
		return Open( DlgType.NoButton, CONNECTING_TEXT, null, null, null, null, null, null, false );
	}

	/// <summary>A notice with no button while loading; the caller updates it with SetMainMessage.</summary>
	public static Dialog OpenLoading()
	{
		return Open( DlgType.NoButton, LOADING_TEXT, null, null, null, null, null, null, false );
	}

	/// <summary>A tutorial guide with one button (Ok); text keys.</summary>
	public static Dialog OpenGuid( string messageKey, string buttonKey, bool useWall )
	{
		return Open1B( messageKey, buttonKey, useWall );
	}

	/// <summary>
	/// A network error with one button (Ok); text keys. It is kept across scene loads, because the
	/// communication code that waits on it outlives the scene.
	/// </summary>
	public static Dialog OpenNetError( string messageKey, string buttonKey )
	{
		return OpenNetErrorDirect( GameText.Get( messageKey ), buttonKey );
	}

	/// <summary>As OpenNetError with the message as ready text.</summary>
	public static Dialog OpenNetErrorDirect( string message, string buttonKey )
	{
		Dialog dlg = Open1B_Direct( message, buttonKey, true );
		DontDestroyOnLoad( dlg.gameObject );
		return dlg;
	}

	/// <summary>A long text under a title with one button (Ok); title and text are ready text.</summary>
	public static Dialog OpenScroll( string title, string detail, string buttonKey, bool useWall )
	{
		return Open( DlgType.Button1, detail, title, null, GameText.Get( buttonKey ), null, null, null, useWall );
	}

	/// <summary>A story or help text with one button (Ok); the text is ready text.</summary>
	public static Dialog OpenStory( string text, string buttonKey, bool useWall = true )
	{
		return Open1B_Direct( text, buttonKey, useWall );
	}

	/// <summary>Whether any dialog is open or still closing.</summary>
	public static bool IsOpenDialog()
	{
		for( int i = 0; i < s_Dialogs.Count; i++ )
		{
			if( s_Dialogs[i].m_Mode != Mode.Deactive )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Opens a placed dialog with its texts as they are, the wall as UseWall says.</summary>
	public void Open()
	{
		OpenInternal();
	}

	/// <summary>Opens a placed dialog without the wall.</summary>
	public void OpenNoWall()
	{
		m_UseWall = false;
		OpenInternal();
	}

	public void SetMainMessage( string text )
	{
		Setup();
		Messages[0].text = text;
	}

	//============================================================
	// 閉じる

	/// <summary>Closes at once, also while opening; nothing happens once closing has started.</summary>
	public void Close()
	{
		if( m_Mode == Mode.Open || m_Mode == Mode.Stay )
		{
			StartClose();
		}
	}

	/// <summary>Asks the dialog to close as soon as it has finished opening; the button stays None.</summary>
	public void CloseRequest()
	{
		if( m_Mode == Mode.Open || m_Mode == Mode.Stay )
		{
			m_CloseRequest = true;
		}
	}

	//============================================================
	// ボタン (sent by each button's UIButtonMessage)

	public void OnButton1()
	{
		Press( 0 );
	}

	public void OnButton2()
	{
		Press( 1 );
	}

	public void OnButton3()
	{
		Press( 2 );
	}

	public void OnButton4()
	{
		Press( 3 );
	}

	private void Press( int index )
	{
		// Counts while waiting in Stay (the first press wins), and on a placed dialog used in place
		// without being opened (Deactive), whose caller clears button itself. Presses while opening
		// or closing are dropped.
		if( index >= m_ButtonCount )
		{
			return;
		}
		if( m_Mode == Mode.Stay && button == DlgButton.None )
		{
			button = m_Results[index];
			m_PressFrame = Time.frameCount;
		}
		else if( m_Mode == Mode.Deactive )
		{
			button = m_Results[index];
		}
	}

	//============================================================
	// 内部

	private void Setup()
	{
		if( m_Ready )
		{
			return;
		}
		m_Ready = true;
		s_Dialogs.Add( this );

		m_Animation = GetComponent<Animation>();
		if( m_Animation == null )
		{
			m_Animation = gameObject.AddComponent<Animation>();
		}
		AddClip( OPEN_ANIMATION );
		AddClip( CLOSE_ANIMATION );

		// A dialog placed with its own window keeps it; otherwise the widgets are built here,
		// hidden until it opens.
		if( m_Window == null )
		{
			BuildWidgets();
			m_Window.SetActive( false );
			m_Wall.SetActive( false );
		}
	}

	private void AddClip( string name )
	{
		if( m_Animation.GetClip( name ) == null )
		{
			AnimationClip clip = new AnimationClip();
			clip.length = ANIMATION_TIME;
			m_Animation.AddClip( clip, name );
		}
	}

	private void BuildWidgets()
	{
		m_Wall = NewChild( transform, "Wall" );
		m_Wall.transform.localScale = WALL_SIZE;
		m_Wall.AddComponent<UISprite>().color = WALL_COLOR;
		m_Wall.AddComponent<BoxCollider>();

		m_Window = NewChild( transform, "Window" );
		NewChild( m_Window.transform, "Background" ).AddComponent<UISprite>().transform.localScale = WINDOW_SIZE;

		Messages = new UILabel[MESSAGE_MAX];
		for( int i = 0; i < MESSAGE_MAX; i++ )
		{
			GameObject label = NewChild( m_Window.transform, "Message" + i );
			label.transform.localPosition = MESSAGE_POS[i];
			Messages[i] = label.AddComponent<UILabel>();
		}

		m_Buttons = new GameObject[BUTTON_MAX];
		m_ButtonLabels = new UILabel[BUTTON_MAX];
		for( int i = 0; i < BUTTON_MAX; i++ )
		{
			GameObject btn = NewChild( m_Window.transform, "Button" + ( i + 1 ) );
			btn.AddComponent<BoxCollider>().size = BUTTON_SIZE;
			UIButtonMessage message = btn.AddComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "OnButton" + ( i + 1 );
			NewChild( btn.transform, "Background" ).AddComponent<UISprite>().transform.localScale = BUTTON_SIZE;
			m_ButtonLabels[i] = NewChild( btn.transform, "Label" ).AddComponent<UILabel>();
			m_Buttons[i] = btn;
			btn.SetActive( i < m_ButtonCount );
		}
	}

	private static GameObject NewChild( Transform parent, string name )
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>Sets the message texts and shows as many buttons as the type has, in a centred row.</summary>
	private void SetTexts( DlgType type, string[] messages, string[] buttons )
	{
		switch( type )
		{
		case DlgType.NoButton:
			m_ButtonCount = 0;
			break;
		case DlgType.Button1:
			m_ButtonCount = 1;
			m_Results = new DlgButton[] { DlgButton.Ok };
			break;
		case DlgType.Button2:
			m_ButtonCount = 2;
			m_Results = new DlgButton[] { DlgButton.Ok, DlgButton.Cancel };
			break;
		case DlgType.Button3:
			m_ButtonCount = 3;
			m_Results = new DlgButton[] { DlgButton.Button1, DlgButton.Button2, DlgButton.Button3 };
			break;
		default:
			m_ButtonCount = 4;
			m_Results = new DlgButton[] { DlgButton.Button1, DlgButton.Button2, DlgButton.Button3, DlgButton.Button4 };
			break;
		}

		for( int i = 0; i < MESSAGE_MAX; i++ )
		{
			Messages[i].text = messages[i];
		}
		for( int i = 0; i < BUTTON_MAX; i++ )
		{
			bool used = i < m_ButtonCount;
			m_Buttons[i].SetActive( used );
			m_ButtonLabels[i].text = used ? buttons[i] : string.Empty;
			m_Buttons[i].transform.localPosition = new Vector3( ( i - ( m_ButtonCount - 1 ) * 0.5f ) * BUTTON_SPACE, BUTTON_Y, 0f );
		}
	}

	private void OpenInternal()
	{
		gameObject.SetActive( true );
		Setup();
		button = DlgButton.None;
		m_CloseRequest = false;
		SetMode( Mode.Open );
		m_Window.SetActive( true );
		UpdateWall();
		m_Animation.Play( OPEN_ANIMATION );
	}

	private void StartClose()
	{
		m_CloseRequest = false;
		SetMode( Mode.Close_Wait );
		m_Animation.Play( CLOSE_ANIMATION );
	}

	private void SetMode( Mode mode )
	{
		m_Mode = mode;
		m_ModeFrame = Time.frameCount;
	}

	private void UpdateWall()
	{
		if( m_Wall == null )
		{
			return;
		}
		bool shown = m_Mode == Mode.Open || m_Mode == Mode.Stay || m_Mode == Mode.Close_Wait || m_Mode == Mode.Close;
		m_Wall.SetActive( m_UseWall && shown );
	}
}
