using UnityEngine;

/// <summary>
/// One unit's button in the unit lists and dialogs: its icon, level, party position with the
/// in-use and leader marks, and the new and favourite marks. Setup fills it from a unit; FUNC says
/// what pressing it does (nothing, a touch and a long press for the detail, or only the long
/// press), and ReadyButton names it and sends its touches (PushButton) and long presses
/// (LongPressed) to the screen's objects, as LongPressButton does.
/// </summary>
public class UnitPanel : LongPressButton
{
	public enum FUNC
	{
		NONE,			// 押せない
		DETAIL,			// タッチ・長押し(詳細)
		DETAIL_LONG,	// 長押しで詳細
	}

	public UISprite icon = null;
	public UILabel level = null;
	public UILabel partyPosition = null;
	public UISprite m_NewIcon = null;
	public UISprite m_NewButton = null;
	public UISprite m_FavoriteIcon = null;
	public UISprite m_UseIcon = null;
	public UISprite m_LeaderIcon = null;

	[HideInInspector] public MasterDataRTD.UnitData unit = null;
	[HideInInspector] public FUNC func = FUNC.NONE;
	[HideInInspector] public int sortNo = 0;

	/// <summary>
	/// Fills the panel. partyPos: the position shown (1 on), 0 for none, -1 for the unit's place in
	/// the active party. isNewButton shows the panel as the "new" entry, flagNew the new mark.
	/// </summary>
	public void Setup( MasterDataRTD.UnitData unitData, int partyPos, bool isNewButton, bool flagNew, bool isFavorite, FUNC panelFunc )
	{
		unit = unitData;
		func = panelFunc;

		if( null != icon && null != unitData && null != unitData.master )
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( icon, unitData.master.GetIconSpriteName(),
				(PlayerUnitData.UnitAttribute)unitData.master.attribute, false, null );
		}
		if( null != level )
		{
			level.enabled = true;
			level.text = ( null != unitData ) ? "Lv" + unitData.level : string.Empty;
		}

		int position = partyPos;
		if( partyPos < 0 )
		{
			position = 0;
			if( null != unitData && null != ClientData.m_PartyInfo )
			{
				position = ClientData.m_PartyInfo.GetActivePartyMemberID( unitData.instance_id ) + 1;
			}
		}
		if( null != partyPosition )
		{
			partyPosition.text = position.ToString();
		}
		ShowPartyPos( position > 0 );
		ShowUse( position > 0, position == 1 );

		if( null != m_NewButton )
		{
			m_NewButton.enabled = isNewButton;
		}
		if( null != m_NewIcon )
		{
			m_NewIcon.enabled = flagNew;
		}
		SetFavoriteFlag( isFavorite );

		touchEnable = ( panelFunc != FUNC.NONE );
		longPressEnable = ( panelFunc != FUNC.NONE );
	}

	/// <summary>Names the panel and sets where its touches and long presses go.</summary>
	public void ReadyButton( int no, string touchName, GameObject touchTarget, string longPressName, GameObject longPressTarget )
	{
		sortNo = no;
		gameObject.name = touchName;
		touchCallbackObj = touchTarget;
		longPressedCallbackObj = longPressTarget;
		touchEnable = ( func != FUNC.NONE ) && null != touchTarget;
		longPressEnable = ( func != FUNC.NONE ) && null != longPressTarget;
	}

	/// <summary>Takes the new mark off, also from the saved new units.</summary>
	public void ClearNewFlag()
	{
		if( null != m_NewIcon )
		{
			m_NewIcon.enabled = false;
		}
		if( null != unit )
		{
			SaveDataManager.DeletePlayerUnitNewFlag( unit.instance_id );
		}
	}

	public void SetFavoriteFlag( bool favorite )
	{
		UpdateFavoriteIcon( favorite );
	}

	public void UpdateFavoriteIcon( bool favorite )
	{
		if( null != m_FavoriteIcon )
		{
			m_FavoriteIcon.enabled = favorite;
		}
	}

	public void ShowPartyPos( bool show )
	{
		if( null != partyPosition )
		{
			partyPosition.enabled = show;
		}
	}

	/// <summary>The in-use mark, or the leader mark for the leader.</summary>
	public void ShowUse( bool inUse, bool isLeader )
	{
		if( null != m_UseIcon )
		{
			m_UseIcon.enabled = inUse && !isLeader;
		}
		if( null != m_LeaderIcon )
		{
			m_LeaderIcon.enabled = inUse && isLeader;
		}
	}
}
