using UnityEngine;

/// <summary>
/// An event banner of the map (MasterDataRTD.EventCutinMaster): it sits on a cut-in banner,
/// shows an event's icon (from the resident cut-in atlas) and text for a while, then hides. It
/// also sets the banner's background back to the battle one for unit cut-ins.
/// </summary>
public class EventCutIn : MonoBehaviour
{
	private const string	EVENT_BG_SPRITE_NAME	= "Cutin_base";
	private const string	BATTLE_BG_SPRITE_NAME	= "Battle_Cutin_base";
	private const float		DISPLAY_TIME			= 2.0f;

	// Without these set, the banner's CutInAnimation parts are used: CutInBG[0], CutInBG[1], CutInLabel.
	[SerializeField]
	private UISprite	m_BG	= null;
	[SerializeField]
	private UISprite	m_Icon	= null;
	[SerializeField]
	private UILabel		m_Label	= null;

	private MasterDataRTD.EventCutinMaster.CutinMaster	m_Data	= null;
	private bool		m_IsPlaying	= false;
	private float		m_Timer		= 0.0f;

	public float pos_y
	{
		set
		{
			Vector3 pos = transform.localPosition;
			pos.y = value;
			transform.localPosition = pos;
		}
	}

	void Awake()
	{
		CutInAnimation cutIn = GetComponent<CutInAnimation>();
		if( cutIn != null ) {
			if( m_BG == null && cutIn.CutInBG != null && cutIn.CutInBG.Count > 0 ) {
				m_BG = cutIn.CutInBG[0];
			}
			if( m_Icon == null && cutIn.CutInBG != null && cutIn.CutInBG.Count > 1 ) {
				m_Icon = cutIn.CutInBG[1];
			}
			if( m_Label == null ) {
				m_Label = cutIn.CutInLabel;
			}
		}
	}

	void Update()
	{
		if( !m_IsPlaying ) {
			return;
		}
		m_Timer -= Time.deltaTime;
		if( m_Timer <= 0.0f ) {
			EventEnd();
		}
	}

	/// <summary>
	/// Shows an event: its icon and text on the event background, for DISPLAY_TIME seconds.
	/// </summary>
	public void SetEvent( MasterDataRTD.EventCutinMaster.CutinMaster data )
	{
		m_Data = data;
		if( m_BG != null ) {
			m_BG.spriteName = EVENT_BG_SPRITE_NAME;
		}
		ResetUnitSprite();
		if( m_Label != null ) {
			m_Label.text = ( data != null ) ? data.text : string.Empty;
			m_Label.gameObject.SetActive( true );
		}
		m_IsPlaying	= true;
		m_Timer		= DISPLAY_TIME;
		gameObject.SetActive( true );
		Animation anim = GetComponent<Animation>();
		if( anim != null ) {
			anim.Play();
		}
	}

	/// <summary>
	/// Ends the event at once and hides the banner.
	/// </summary>
	public void EventEnd()
	{
		m_IsPlaying	= false;
		m_Timer		= 0.0f;
		m_Data		= null;
		gameObject.SetActive( false );
	}

	public bool IsPlaying()
	{
		return m_IsPlaying;
	}

	/// <summary>
	/// Puts the event icon back on the banner (the cut-in atlas may have been rebuilt).
	/// </summary>
	public void ResetUnitSprite()
	{
		if( m_Icon == null || m_Data == null ) {
			return;
		}
		m_Icon.atlas		= null;
		m_Icon.spriteName	= string.Empty;
		m_Icon.atlas		= Singleton<ResidentManager>.Instance.m_CutIn;
		m_Icon.spriteName	= m_Data.icon;
	}

	/// <summary>
	/// Gives the banner the battle background (critical) or the event one; a banner that is not
	/// the leader's is fitted to its sprite.
	/// </summary>
	public void SetCriticalBG( bool leader, bool critical )
	{
		if( m_BG == null ) {
			return;
		}
		m_BG.spriteName = critical ? BATTLE_BG_SPRITE_NAME : EVENT_BG_SPRITE_NAME;
		if( !leader ) {
			m_BG.MakePixelPerfect();
		}
	}
}
