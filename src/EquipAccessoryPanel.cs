/*
 * Fills an equip-slot panel with an accessory's icon, name and detail text, or with the empty-slot
 * look when given no accessory. OnDisable hides the icon, and LateUpdate shows it again on the
 * first frame the panel is active.
 */
using System;

[System.Serializable]
public class EquipAccessoryPanel : LongPressButton 
{
	public UISprite m_AcceIcon;		//アクセサリイメージ
	public UILabel m_AcceName;		//アクセサリ名
	public UILabel m_AcceInfo;		//アクセサリ情報

	//パネルに設定するデータ
	[NonSerialized] public MasterDataRTD.AccessoryData m_AcceData;

	public UnityEngine.GameObject  m_SelectButton;
	public UILabel				   m_ButtonText;
	public UnityEngine.GameObject  m_IconRootObject;
	
	public void SetData( MasterDataRTD.AccessoryData data )
	{
		if( null != data )
		{
			m_AcceData = data;
			
			// Without master data, the name and info both get the empty-slot text and the icon
			// keeps its previous sprite.
			if( null != m_AcceData.master )
			{
				Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(m_AcceIcon, m_AcceData.master.GetAcceIconName());
				m_AcceName.text = m_AcceData.master.name;
				m_AcceInfo.text = m_AcceData.master.detail;

			}
			else
			{
				m_AcceName.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
				m_AcceInfo.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
			}
		}
		else
		{
			SetEmptyData();
		}
	}
	
	public void SetEmptyData()
	{
		m_AcceData = null;
		Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(m_AcceIcon, "Ac_empty");
		m_AcceName.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
		m_AcceInfo.text = string.Empty;
	}
	

	
	// Update is called once per frame
	public void LateUpdate () 
	{
		if( m_AcceIcon.enabled == false )
		{
			m_AcceIcon.enabled = true;
		}
	}
	
	public void OnDisable()
	{
        m_AcceIcon.enabled = false;        
	}
}
