using UnityEngine;

/// <summary>
/// The small menu a unit list opens on a unit: favourite (add or remove, its label m_SelectName),
/// detail and close. Its buttons send PushButton (UIBase), so the list screen reads isClick and
/// lastHitObjName ("Button_sele_fav", "Button_detail", "Button_close"). Open shows it over the wall
/// with the unit; Close takes it away, after its closing animation when asked.
/// </summary>
public class Dialog_UnitMenu : UIBase
{
	private const string OPEN_ANIMATION = "dialog_open";
	private const string CLOSE_ANIMATION = "dialog_close";

	public UILabel m_SelectName = null;
	public UnitPanel m_UnitPanel = null;

	private MasterDataRTD.UnitData m_Unit = null;
	private bool m_Closing = false;

	public MasterDataRTD.UnitData unit
	{
		get { return m_Unit; }
	}

	public void SetActive( bool active )
	{
		gameObject.SetActive( active );
	}

	public void Open( MasterDataRTD.UnitData unitData )
	{
		m_Unit = unitData;
		m_Closing = false;
		gameObject.SetActive( true );
		ResetButton();
		ResidentManager.SetDialogCollider( true );
		if( null != m_UnitPanel )
		{
			m_UnitPanel.Setup( unitData, 0, false, false, null != unitData && unitData.favorite == 1, UnitPanel.FUNC.NONE );
		}
		PlayAnimation( OPEN_ANIMATION );
	}

	/// <summary>Takes the menu away, at once or after its closing animation.</summary>
	public void Close( bool isAnime )
	{
		ResidentManager.SetDialogCollider( false );
		if( isAnime && PlayAnimation( CLOSE_ANIMATION ) )
		{
			m_Closing = true;
			return;
		}
		m_Closing = false;
		gameObject.SetActive( false );
	}

	/// <summary>Forgets the last press.</summary>
	public override void Reset()
	{
		base.Reset();
		ResetButton();
	}

	void Update()
	{
		if( m_Closing )
		{
			Animation anim = GetComponent<Animation>();
			if( null == anim || !anim.isPlaying )
			{
				m_Closing = false;
				gameObject.SetActive( false );
			}
		}
	}

	private bool PlayAnimation( string clipName )
	{
		Animation anim = GetComponent<Animation>();
		if( null == anim || null == anim[ clipName ] )
		{
			return false;
		}
		return anim.Play( clipName );
	}
}
