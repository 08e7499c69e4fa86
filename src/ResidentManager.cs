using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The object that lives through every scene. It fades the whole screen out (to a colour, with the
/// loading message shown once covered) and back in, holds the full-screen collider that blocks
/// touches behind modal dialogs, the play mode (single or multi), the cut-in face atlas used in
/// battle, and the application's settings: store, review and official page addresses, the API
/// time-out and the refund end day.
/// </summary>
public class ResidentManager : Singleton<ResidentManager>
{
	/// <summary>Where the information window is opened once after login.</summary>
	public enum EOPEN_TYPE
	{
		TITLE,
		MAINMENU,
	}

	private const float DEFAULT_FADE_TIME = 0.5f;
	private const string DEFAULT_LOADING_MESSAGE = "Loading...";
	/// <summary>Size of the screen mask and the dialog collider, larger than any screen.</summary>
	private const float SCREEN_COVER_SIZE = 4096f;
	private const int SCREEN_MASK_DEPTH = 1000;
	/// <summary>Cut-in pictures are packed in rows no wider than this.</summary>
	private const int CUTIN_ATLAS_MAX_WIDTH = 2048;
	/// <summary>Battle cut-ins whose face is missing show this one.</summary>
	private const string DEFAULT_CUTIN_ICON_NAME = "x10000";
	private const string CUTIN_ATLAS_SHADER = "Unlit/Transparent Colored";

	// Settings.
	public string m_AppAddress_Android = "https://play.google.com/store/apps/details?id=com.example.game";
	public string m_AppAddress_iOS = "https://itunes.apple.com/jp/app/id000000000";
	public string m_FaceBookOfficial = "https://www.facebook.com/rtd.game.example";
	/// <summary>Seconds an API call may take before it counts as timed out.</summary>
	public int m_ApiTimeOutTime = 30;
	/// <summary>The day (UTC, "yyyy-MM-dd") the refund period ends; empty when there is none.</summary>
	public string m_RefundEndDay = string.Empty;

	/// <summary>The full-screen widget the fades colour; clear when faded in.</summary>
	public UITexture m_ScreenMask = null;
	/// <summary>Shown over the mask once a fade-out with loading has covered the screen.</summary>
	public UILabel m_LoadingLabel = null;
	/// <summary>The full-screen collider that blocks touches behind a modal dialog.</summary>
	public BoxCollider m_DialogCollider = null;
	/// <summary>The battle cut-in faces, one sprite per picture named by its icon name.</summary>
	public UIAtlas m_CutIn = null;
	/// <summary>The login bonus dialog that lives with the resident objects.</summary>
	public UILoginBonusDialog m_UILoginBonusDialog = null;

	public GlobalDefines.GameMode gameMode = GlobalDefines.GameMode.SINGLE_PLAY;

	/// <summary>True while the information window is still to be opened at m_OpenInfoType.</summary>
	public bool m_isOpenInfo = true;
	public EOPEN_TYPE m_OpenInfoType = EOPEN_TYPE.MAINMENU;

	/// <summary>The kind of loading screen asked for by the last FadeOut.</summary>
	public Dialog.eLoadingType m_LoadingType = Dialog.eLoadingType.NORMAL;

	private bool m_isEffectEnd = true;
	private bool m_ShowLoading = false;
	private Coroutine m_FadeCoroutine = null;
	/// <summary>realtimeSinceStartup at which the server's countdown ends.</summary>
	private float m_CountDownEndTime = 0f;
	/// <summary>Cut-in pictures by party position.</summary>
	private List<Texture2D> m_PartyCutinTextures = new List<Texture2D>();
	private List<Texture2D> m_EventCutinTextures = new List<Texture2D>();

	/// <summary>True once the last fade has finished (and when none was started).</summary>
	public bool isEffectEnd
	{
		get { return m_isEffectEnd; }
	}

	public bool isMultiplay
	{
		get { return gameMode == GlobalDefines.GameMode.MULTI_PLAY; }
	}

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
		CreateScreenObjects();
	}

	public static bool IsMultiplay()
	{
		return Instance.isMultiplay;
	}

	public static void SetDialogCollider( bool enable )
	{
		Instance.m_DialogCollider.enabled = enable;
	}

	/// <summary>
	/// True once the refund end day has come.
	/// </summary>
	public static bool IsRefundEndDay()
	{
		string day = Instance.m_RefundEndDay;
		if( string.IsNullOrEmpty( day ) )
		{
			return false;
		}
		DateTime endDay;
		if( !DateTime.TryParseExact( day, "yyyy-MM-dd", CultureInfo.InvariantCulture,
			DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out endDay ) )
		{
			Debug.LogWarning( "ResidentManager: refund end day is no date : " + day );
			return false;
		}
		return DateTime.UtcNow >= endDay;
	}

	//============================================================
	// Fades

	public void FadeIn()
	{
		FadeIn( DEFAULT_FADE_TIME );
	}

	/// <summary>
	/// Hides the loading message and clears the screen mask over time seconds.
	/// </summary>
	public void FadeIn( float time )
	{
		m_ShowLoading = false;
		m_LoadingLabel.gameObject.SetActive( false );
		Color clear = m_ScreenMask.color;
		clear.a = 0f;
		StartFade( clear, time );
	}

	/// <summary>
	/// Covers the screen in white over time seconds, then shows the loading message of the type.
	/// </summary>
	public void FadeOut( float time, Dialog.eLoadingType type )
	{
		m_LoadingType = type;
		FadeOutColor( time, Color.white, true );
	}

	/// <summary>
	/// Covers the screen in the colour over time seconds; with showLoading the loading message is
	/// shown once it is covered.
	/// </summary>
	public void FadeOutColor( float time, Color color, bool showLoading )
	{
		m_ShowLoading = showLoading;
		m_LoadingLabel.text = DEFAULT_LOADING_MESSAGE;
		if( !showLoading )
		{
			m_LoadingLabel.gameObject.SetActive( false );
		}
		color.a = 1f;
		StartFade( color, time );
	}

	public void SetLoadingMessage( string message )
	{
		m_LoadingLabel.text = message;
	}

	private void StartFade( Color to, float time )
	{
		if( m_FadeCoroutine != null )
		{
			StopCoroutine( m_FadeCoroutine );
			m_FadeCoroutine = null;
		}
		m_isEffectEnd = false;
		m_FadeCoroutine = StartCoroutine( Fade( m_ScreenMask.color, to, time ) );
	}

	private IEnumerator Fade( Color from, Color to, float time )
	{
		float elapsed = 0f;
		while( elapsed < time )
		{
			m_ScreenMask.color = Color.Lerp( from, to, elapsed / time );
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		m_ScreenMask.color = to;
		if( m_ShowLoading )
		{
			m_LoadingLabel.gameObject.SetActive( true );
		}
		m_FadeCoroutine = null;
		m_isEffectEnd = true;
	}

	//============================================================
	// Dialogs and information window

	/// <summary>
	/// Closes every open dialog and frees the touches they blocked.
	/// </summary>
	public void ClosedDialog_All()
	{
		Dialog[] dialogs = FindObjectsOfType<Dialog>();
		for( int i = 0; i < dialogs.Length; ++i )
		{
			dialogs[i].Close();
		}
		m_DialogCollider.enabled = false;
	}

	/// <summary>
	/// True when the information window is still to be opened at this place.
	/// </summary>
	public bool isOpenInfo( EOPEN_TYPE type )
	{
		return m_isOpenInfo && m_OpenInfoType == type;
	}

	//============================================================
	// Settings and time

	/// <summary>
	/// A date of the master data, in seconds since 1970-01-01 UTC.
	/// </summary>
	public DateTime ConvertIntToDateTime( long unixTime )
	{
		return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddSeconds( unixTime );
	}

	public int GetApiTimeOutTime()
	{
		return m_ApiTimeOutTime;
	}

	/// <summary>
	/// The store page of the application for this device.
	/// </summary>
	public string GetAppAddress()
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return m_AppAddress_iOS;
		}
		return m_AppAddress_Android;
	}

	/// <summary>
	/// Where the player writes a review: the store page for this device.
	/// </summary>
	public string GetReviewAddress()
	{
		return GetAppAddress();
	}

	public string GetAppAdressDirect_iOS()
	{
		return m_AppAddress_iOS;
	}

	public string GetAppAdressDirect_Android()
	{
		return m_AppAddress_Android;
	}

	public string GetFaceBookOfficial()
	{
		return m_FaceBookOfficial;
	}

	/// <summary>
	/// Starts the server's countdown from its remaining seconds.
	/// </summary>
	public void SetCountDownTimer( int remainingSec )
	{
		m_CountDownEndTime = Time.realtimeSinceStartup + remainingSec;
	}

	//============================================================
	// Cut-ins

	/// <summary>
	/// The cut-in face of a unit's flag number: its sprite name in m_CutIn and the atlas.
	/// </summary>
	public void GetCutinFaceSpriteInfo( int flagNo, out string spriteName, out UIAtlas atlas )
	{
		spriteName = CutinAssetBundleManager.ICON_NAME_PREFIX + flagNo;
		atlas = m_CutIn;
	}

	/// <summary>
	/// As GetCutinFaceSpriteInfo, but a face that is not in the atlas becomes the default face,
	/// unless keepSameUnit asks to keep the unit's own sprite name.
	/// </summary>
	public void GetBattleCutinFaceSpriteInfo( int flagNo, out string spriteName, out UIAtlas atlas, bool keepSameUnit )
	{
		GetCutinFaceSpriteInfo( flagNo, out spriteName, out atlas );
		if( !keepSameUnit && ( atlas == null || atlas.GetSprite( spriteName ) == null ) )
		{
			spriteName = DEFAULT_CUTIN_ICON_NAME;
		}
	}

	/// <summary>
	/// The vertical cut-in picture of a party position; null when there is none.
	/// </summary>
	public Texture GetVerticalCutInTexture( int partyNumber )
	{
		if( partyNumber < 0 || partyNumber >= m_PartyCutinTextures.Count )
		{
			return null;
		}
		return m_PartyCutinTextures[partyNumber];
	}

	/// <summary>
	/// Takes the cut-in picture of each party position (ClientData.m_UnitParty; an empty position
	/// has none) and packs them with the event ones into m_CutIn.
	/// </summary>
	public void CreatePartyCutinTexure()
	{
		m_PartyCutinTextures.Clear();
		for( int i = 0; i < ClientData.m_UnitParty.Count; ++i )
		{
			ClientData.UnitParty unitPt = ClientData.m_UnitParty[i];
			Texture2D texture = null;
			if( unitPt != null && unitPt.unit != null && unitPt.unit.master != null )
			{
				texture = CutinAssetBundleManager.GetTexture( unitPt.unit.master.flag_no );
			}
			m_PartyCutinTextures.Add( texture );
		}
		BuildCutinAtlas();
	}

	/// <summary>
	/// Loads the cut-in pictures of a quest's events and adds them to m_CutIn.
	/// </summary>
	public void CreateEventCutinTexture( string[] iconNames )
	{
		m_EventCutinTextures.Clear();
		for( int i = 0; i < iconNames.Length; ++i )
		{
			Texture2D texture = CutinAssetBundleManager.GetTextureByMDBIconName( iconNames[i], true );
			if( texture != null )
			{
				m_EventCutinTextures.Add( texture );
			}
		}
		BuildCutinAtlas();
	}

	/// <summary>
	/// Packs the party and event cut-in pictures into m_CutIn, left to right in rows, each sprite
	/// named after its picture; a name already packed is skipped.
	/// </summary>
	private void BuildCutinAtlas()
	{
		List<Texture2D> textures = new List<Texture2D>( m_PartyCutinTextures );
		textures.AddRange( m_EventCutinTextures );

		List<UIAtlas.Sprite> sprites = new List<UIAtlas.Sprite>();
		List<string> names = new List<string>();
		int x = 0;
		int y = 0;
		int rowHeight = 0;
		int width = 0;
		for( int i = 0; i < textures.Count; ++i )
		{
			Texture2D texture = textures[i];
			if( texture == null || names.Contains( texture.name ) )
			{
				continue;
			}
			if( x > 0 && x + texture.width > CUTIN_ATLAS_MAX_WIDTH )
			{
				x = 0;
				y += rowHeight;
				rowHeight = 0;
			}
			UIAtlas.Sprite sprite = new UIAtlas.Sprite();
			sprite.name = texture.name;
			sprite.outer = new Rect( x, y, texture.width, texture.height );
			sprite.inner = sprite.outer;
			sprites.Add( sprite );
			names.Add( texture.name );

			x += texture.width;
			width = Mathf.Max( width, x );
			rowHeight = Mathf.Max( rowHeight, texture.height );
		}

		if( m_CutIn == null )
		{
			GameObject atlasObject = new GameObject( "CutinAtlas" );
			atlasObject.transform.parent = transform;
			m_CutIn = atlasObject.AddComponent<UIAtlas>();
		}
		Texture2D atlasTexture = new Texture2D( Mathf.Max( width, 1 ), Mathf.Max( y + rowHeight, 1 ) );
		atlasTexture.name = "CutinAtlas";
		Material material = new Material( Shader.Find( CUTIN_ATLAS_SHADER ) );
		material.mainTexture = atlasTexture;
		m_CutIn.spriteMaterial = material;
		m_CutIn.spriteList = sprites;
	}

	//============================================================

	/// <summary>
	/// Makes the screen mask (clear), the loading message (hidden) and the dialog collider (off) as
	/// children, for those not set already.
	/// </summary>
	private void CreateScreenObjects()
	{
		if( m_ScreenMask == null )
		{
			GameObject maskObject = CreateChild( "ScreenMask" );
			m_ScreenMask = maskObject.AddComponent<UITexture>();
			m_ScreenMask.mainTexture = new Texture2D( 2, 2 );
			m_ScreenMask.depth = SCREEN_MASK_DEPTH;
			m_ScreenMask.color = new Color( 1f, 1f, 1f, 0f );
			maskObject.transform.localScale = new Vector3( SCREEN_COVER_SIZE, SCREEN_COVER_SIZE, 1f );
		}
		if( m_LoadingLabel == null )
		{
			GameObject labelObject = CreateChild( "LoadingMessage" );
			m_LoadingLabel = labelObject.AddComponent<UILabel>();
			m_LoadingLabel.depth = SCREEN_MASK_DEPTH + 1;
			m_LoadingLabel.text = DEFAULT_LOADING_MESSAGE;
			labelObject.SetActive( false );
		}
		if( m_DialogCollider == null )
		{
			GameObject colliderObject = CreateChild( "DialogCollider" );
			m_DialogCollider = colliderObject.AddComponent<BoxCollider>();
			m_DialogCollider.size = new Vector3( SCREEN_COVER_SIZE, SCREEN_COVER_SIZE, 1f );
			m_DialogCollider.enabled = false;
		}
		if( m_UILoginBonusDialog == null )
		{
			m_UILoginBonusDialog = CreateChild( "LoginBonusDialog" ).AddComponent<UILoginBonusDialog>();
		}
	}

	private GameObject CreateChild( string name )
	{
		GameObject child = new GameObject( name );
		child.transform.parent = transform;
		child.transform.localPosition = Vector3.zero;
		return child;
	}
}
