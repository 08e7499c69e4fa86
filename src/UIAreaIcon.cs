using UnityEngine;

/// <summary>
/// An area's icon on the field map. Setup takes the area's master and shows its name and status
/// (new: no quest of it cleared, clear: all cleared, normal: some). An area with a lock message is
/// locked while the area before it on the same field (by id) still has an uncleared quest. A tap
/// (OnClick) calls the function set with TOUCH_AREAICON, or TOUCH_LOCKICON when locked, and the
/// area id. Subclasses (UIMultiAreaIcon) add their parts to Setup, SetAlpha and SetVisible.
/// </summary>
public class UIAreaIcon : MonoBehaviour
{
	public UISprite m_Icon = null;
	public UILabel m_Name = null;
	public UISprite m_StatusNew = null;
	public UISprite m_StatusClear = null;
	public UISprite m_LockIcon = null;

	protected MasterDataRTD.QuestAreaMaster m_AreaMaster = null;
	protected AreaMenu.Area_STATUS m_Status = AreaMenu.Area_STATUS.NONE;
	protected bool m_IsLock = false;
	protected bool m_Visible = true;
	private WorldMap.TouchIconEvent m_EventFunction = null;

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		m_EventFunction = null;
		m_AreaMaster = null;
	}

	/// <summary>Whom a tap calls.</summary>
	public void SetFunction( WorldMap.TouchIconEvent func )
	{
		m_EventFunction = func;
	}

	public virtual void Setup( MasterDataRTD.QuestAreaMaster areaMaster )
	{
		m_AreaMaster = areaMaster;
		if( null != m_Name )
		{
			m_Name.text = areaMaster.name;
		}
		UpdateStatusIcon();
		SetVisible( m_Visible );
	}

	/// <summary>Reads the area's status and lock again and shows them.</summary>
	public virtual void UpdateStatusIcon()
	{
		if( null == m_AreaMaster )
		{
			return;
		}
		m_Status = GetStatus( m_AreaMaster.id );
		m_IsLock = IsLocked( m_AreaMaster );

		if( null != m_StatusNew )
		{
			m_StatusNew.enabled = m_Visible && !m_IsLock && m_Status == AreaMenu.Area_STATUS.NEW;
		}
		if( null != m_StatusClear )
		{
			m_StatusClear.enabled = m_Visible && !m_IsLock && m_Status == AreaMenu.Area_STATUS.CLEAR;
		}
		if( null != m_LockIcon )
		{
			m_LockIcon.enabled = m_Visible && m_IsLock;
		}
	}

	public virtual void SetAlpha( float alpha )
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		for( int i = 0; i < widgets.Length; i++ )
		{
			// The multiplayer icon's own parts take their alpha in its override.
			if( widgets[i].enabled )
			{
				widgets[i].alpha = alpha;
			}
		}
		Collider col = GetComponent<Collider>();
		if( null != col )
		{
			col.enabled = m_Visible && alpha > 0.99f;
		}
	}

	public virtual void SetVisible( bool enable )
	{
		m_Visible = enable;
		if( null != m_Icon )
		{
			m_Icon.enabled = enable;
		}
		if( null != m_Name )
		{
			m_Name.enabled = enable;
		}
		Collider col = GetComponent<Collider>();
		if( null != col )
		{
			col.enabled = enable;
		}
		UpdateStatusIcon();
	}

	void OnClick()
	{
		if( null == m_EventFunction || null == m_AreaMaster || !m_Visible )
		{
			return;
		}
		WorldMap.eIconEventType type = m_IsLock ? WorldMap.eIconEventType.TOUCH_LOCKICON : WorldMap.eIconEventType.TOUCH_AREAICON;
		m_EventFunction( gameObject, type, m_AreaMaster.id );
	}

	//------------------------------------------------------------

	/// <summary>New when no quest of the area is cleared, clear when all are, else normal.</summary>
	private static AreaMenu.Area_STATUS GetStatus( uint areaId )
	{
		UtilQuest.AreaMasterParam param = UtilQuest.GetAreaMasterParam( areaId );
		if( null == param || param.childMaster.Count == 0 )
		{
			return AreaMenu.Area_STATUS.NONE;
		}
		int cleared = 0;
		for( int i = 0; i < param.childMaster.Count; i++ )
		{
			if( ClientData.GetClearQuest( param.childMaster[i].id ) )
			{
				cleared++;
			}
		}
		if( cleared == 0 )
		{
			return AreaMenu.Area_STATUS.NEW;
		}
		return ( cleared == param.childMaster.Count ) ? AreaMenu.Area_STATUS.CLEAR : AreaMenu.Area_STATUS.NORMAL;
	}

	private static bool IsLocked( MasterDataRTD.QuestAreaMaster master )
	{
		if( string.IsNullOrEmpty( master.lock_dialog_msg ) )
		{
			return false;
		}
		UtilQuest.FieldMasterParam field = UtilQuest.GetFieldMasterParam( master.parent_field_id );
		if( null == field )
		{
			return false;
		}
		// The area just before this one on the field.
		UtilQuest.AreaMasterParam before = null;
		for( int i = 0; i < field.childMaster.Count; i++ )
		{
			if( field.childMaster[i].master.id < master.id &&
				( null == before || before.master.id < field.childMaster[i].master.id ) )
			{
				before = field.childMaster[i];
			}
		}
		if( null == before )
		{
			return false;
		}
		return GetStatus( before.master.id ) != AreaMenu.Area_STATUS.CLEAR;
	}
}
