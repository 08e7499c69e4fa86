/*
 * Extends the book with an animation sequence. PlayPopup plays the touch clip and effect 0, and
 * Update switches to the wait clip once it ends. PlayUpper plays the move clip and effect 1, and
 * the state returns to NONE when that clip finishes. It also keeps the category and style of the
 * last non-null unit for callers.
 */
using UnityEngine;

public class BookObjEureka : BookObj
{
	[SerializeField] private	Animation			m_Anim;

	private						eState				m_State;
	private						int					m_UnitCategory;
	private						int					m_UnitStyle;



	/// <summary>
	/// Overrides Awake without calling the base, so this component stays enabled and Update runs.
	/// </summary>
	protected override void Awake()
	{
	}

	protected override void Start()
	{
		base.Start();
		m_State		= eState.NONE;
	}

	protected override void Update()
	{
		base.Update();

		if( m_State == eState.NONE )
			return;

		switch( m_State )
		{
			case eState.POPUP:
				if( null==m_Anim || false==m_Anim.isPlaying )
				{
					if( null != m_Anim )
						m_Anim.Play( "RareGacha_b_wait" );
					m_State = eState.STAY;
				}
				break;

			case eState.STAY:
				break;

			case eState.UPPER:
				if( null==m_Anim || false==m_Anim.isPlaying )
					m_State = eState.NONE;
				break;
		}
	}

	public override void SetUnitData( MasterDataRTD.UnitMaster data )
	{
		base.SetUnitData( data );

		if( null != data )
		{
			m_UnitCategory	= data.category;
			m_UnitStyle		= data.style;
		}
	}

	public void PlayPopup()
	{
		if( null == m_Anim )
			return;

		m_Anim.Play( "RareGacha_touch" );
		PlayEffect( 0 );

		m_State	= eState.POPUP;
	}

	public void PlayUpper()
	{
		if( null != m_Anim )
			m_Anim.Play( "RareGacha_move" );
		PlayEffect( 1 );

		m_State	= eState.UPPER;
	}

	public int GetUnitCategory()
	{
		return m_UnitCategory;
	}
	public int GetUnitStyle()
	{
		return m_UnitStyle;
	}



	private enum	eState
	{
		NONE = 0,

		POPUP,			//出現中.
		STAY,			//カード表示中.
		UPPER,			//カードを上げる.
	};
}
