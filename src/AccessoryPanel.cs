/*
 * Shows one accessory as a long-press button. Setup stores the accessory and its display flags,
 * then UpdatePanel turns them into the icon sprite, the two overlay sprites and the icon tint.
 * Clear puts the panel back to the fallback icon with both overlays hidden and drops the data, but
 * leaves the stored flags as they were.
 */
using System;


[System.SerializableAttribute]
public class AccessoryPanel : LongPressButton
{
	public MasterDataRTD.AccessoryData data;
	public bool m_bEquipPanel;
	public bool m_bSelectedPanel;
	public bool m_bIconHalfFlag;
	public int m_PanelCounter;
	public bool m_IsAvailable;
	
	public UISprite icon;
	public UISprite equipPanel;
	public UISprite selectedPanel;
	
	public UnityEngine.Color IconHalfColor;

	
	public void Awake()
	{
	}
	
	public void Clear()
	{
		icon.enabled = true;
		Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(icon,"AI0");
		icon.color = UnityEngine.Color.white;
		equipPanel.enabled = false;
		selectedPanel.enabled = false;
		selectedPanel.enabled = false;
		data = null;
	}
	
	/// <summary>
	/// Every argument is stored before UpdatePanel runs, because UpdatePanel reads only the fields
	/// and none of the arguments.
	/// </summary>
	public void Setup( MasterDataRTD.AccessoryData _data,bool _equipPanel,bool _selectedPanel,bool _iconHalfFlag,int _counter,bool _available)
	{
		data = _data;
		m_bEquipPanel = _equipPanel;
		m_bSelectedPanel = _selectedPanel;
		m_bIconHalfFlag = _iconHalfFlag;
		m_PanelCounter = _counter;
		m_IsAvailable  = _available;
		UpdatePanel();
	}
	
	public void UpdatePanel()
	{
		// The real icon needs both data and its master; if either is missing, the panel falls back
		// to the same sprite that Clear uses.
		if( null != data && null != data.master )
		{
			icon.enabled = true;
			Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(icon,data.master.GetAcceIconName());
		}
		else
		{
			icon.enabled = true;
			Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(icon,"AI0");
			icon.color = UnityEngine.Color.white;
		}
		
		if( true == m_bEquipPanel )
		{
			equipPanel.enabled = true;
		}
		else
		{
			equipPanel.enabled = false;
		}
		
		if( true == m_bSelectedPanel )
		{
			selectedPanel.enabled = true;
		}
		else
		{
			selectedPanel.enabled = false;
		}
		
		// The tint is set last, so a half flag also dims the fallback icon that the branch above
		// turned white.
		if( false == m_bIconHalfFlag )
		{
			icon.color = UnityEngine.Color.white;
		}
		else
		{
			icon.color = IconHalfColor;
		}
	}    
}
