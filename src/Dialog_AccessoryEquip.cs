/*
 * Shows one unit's stats and accessory slots in a dialog. Open places and shows the dialog, then
 * ReSetData fills the stat labels and builds one panel per slot, cloning or reusing a template
 * button. SetButton sets each panel's buttons for the current mode. The click handlers only record
 * the chosen accessory in m_isClick and m_ClickData for outside code to read, and ResetClick or
 * Open clears them. Close plays the close animation, and Deactive later hides the dialog and
 * destroys the cloned panels.
 */
using System;
using System.Collections.Generic;
using MasterDataRTD;
using UnityEngine;

public sealed class Dialog_AccessoryEquip : MonoBehaviour
{
	/// <summary>
	/// In MODE_EQUIP_UNEQUIP every slot shows its select button, labelled unequip or equip, and
	/// only empty slots keep an active icon button. In MODE_UNEQUIP the select button appears only
	/// on filled slots. MODE_NOT_BUTTON shows no buttons.
	/// </summary>
	public enum EQUIP_ACCE_MODE
	{
		MODE_EQUIP_UNEQUIP,
		MODE_UNEQUIP,
		MODE_NOT_BUTTON
	}

	[SerializeField]
	private UnitData m_UnitData;

	/// <summary>
	/// Set true by Close and false by Open; while true, SetPanelClick and SetPanelIconClick ignore
	/// input.
	/// </summary>
	public bool m_isClose;

	public UILabel m_LabelName;

	public UILabel m_LabelNowLevel;

	public UISprite m_SpriteClass;

	public UISprite m_SpriteMainAttribute;

	public UISprite m_SpriteSubAttribute;

	public UILabel m_LabelHP;

	public UILabel m_LabelAttack;

	public UILabel m_LabelHeal;

	public UILabel m_LabelNowEquip;

	public UILabel m_LabelMaxEquip;

	public UILabel m_LabelHPEquip;

	public UILabel m_LabelAttackEquip;

	public UILabel m_LabelHealEquip;

	[SerializeField]
	private UIDraggablePanel m_DragPanel;

	[SerializeField]
	private UIGrid m_Grid;

	[SerializeField]
	private Transform m_OriginalButton;

	/// <summary>
	/// Slot panels in slot order; the first entry is the panel under m_OriginalButton itself rather
	/// than a clone.
	/// </summary>
	private List<EquipAccessoryPanel> m_List;

	public UISprite m_UnitIcon;

	public UILabel m_LabelIconNowBonus;

	/// <summary>
	/// Once set by a click handler, this blocks ClickOK and further panel clicks until ResetClick
	/// or Open clears it.
	/// </summary>
	public bool m_isClick;

	/// <summary>
	/// Null when the clicked slot was empty, so a null value with m_isClick set means an empty slot
	/// was chosen.
	/// </summary>
	public AccessoryData m_ClickData;

	/// <summary>
	/// Set by SetPause; while true, ClickOK and both click handlers do nothing.
	/// </summary>
	private bool m_Pause;

	[SerializeField]
	private UIDragPanelContents m_DragPanelContents;

	public EQUIP_ACCE_MODE m_Mode;

	/// <summary>
	/// Keeps the dialog hidden until Open is called.
	/// </summary>
	public void Start()
	{
		base.gameObject.SetActive(false);
	}

	public void Open(UnitData unitData, EQUIP_ACCE_MODE mode)
	{
		Vector3 localPosition = base.gameObject.transform.localPosition;
		localPosition.x = 0f;
		base.gameObject.transform.localPosition = localPosition;
		base.gameObject.SetActive(true);
		// Paired with the false call in Close.
		ResidentManager.SetDialogCollider(true);
		base.GetComponent<Animation>().Play("dialog_open");
		m_UnitData = unitData;
		m_isClose = false;
		m_isClick = false;
		m_ClickData = null;
		m_Pause = false;
		m_DragPanelContents.enabled = true;
		// m_Mode must be set before ReSetData, because SetButton reads it for every slot.
		m_Mode = mode;
		ReSetData();
		m_DragPanel.ResetMomentum();
		m_DragPanel.ResetPosition();
	}

	public void ReSetData()
	{
		// With no unit, the labels and panels keep whatever they showed before.
		if (m_UnitData == null)
		{
			return;
		}
		m_LabelName.text = m_UnitData.master.name;
		m_LabelNowLevel.text = m_UnitData.level.ToString();
		Util.SetClassSpriteName(m_SpriteClass, m_UnitData.master.style);
		Util.SetAttributeSpriteName(m_SpriteMainAttribute, m_UnitData.master.attribute);
		Util.SetAttributeSpriteName(m_SpriteSubAttribute, m_UnitData.master.sub_a1);
		m_LabelHP.text = m_UnitData.hp.ToString();
		m_LabelAttack.text = m_UnitData.attack.ToString();
		m_LabelHeal.text = m_UnitData.heal.ToString();
		// Counts the filled slots; a null array counts as zero.
		int equipCount = 0;
		if (m_UnitData.accessories != null)
		{
			for (int i = 0; i < m_UnitData.accessories.Length; i++)
			{
				if (m_UnitData.accessories[i] != null)
				{
					equipCount++;
				}
			}
		}
		m_LabelNowEquip.text = equipCount.ToString();
		m_LabelNowEquip.color = GlobalDefines.UnitPanelInfo_Bonus;
		m_LabelMaxEquip.text = UnitData.ACCESSORY_SLOT_NUM.ToString();
		// Shows the accessory effect as current minus base. For example, hp 1200 and baseHP 1000
		// give "+200", while 950 gives "-50" from ToString. A zero difference hides the label and
		// returns both labels to the default color.
		int equipBonus = m_UnitData.hp - m_UnitData.baseHP;
		if (equipBonus != 0)
		{
			if (equipBonus > 0)
			{
				m_LabelHPEquip.text = "+" + equipBonus;
			}
			else
			{
				m_LabelHPEquip.text = equipBonus.ToString();
			}
			m_LabelHPEquip.enabled = true;
			m_LabelHP.color = GlobalDefines.AccessoryEquipParamColor;
			m_LabelHPEquip.color = GlobalDefines.AccessoryEquipParamColor;
		}
		else
		{
			m_LabelHPEquip.enabled = false;
			m_LabelHP.color = GlobalDefines.DefaultParamColor;
			m_LabelHPEquip.color = GlobalDefines.DefaultParamColor;
		}
		equipBonus = m_UnitData.attack - m_UnitData.baseAttack;
		if (equipBonus != 0)
		{
			if (equipBonus > 0)
			{
				m_LabelAttackEquip.text = "+" + equipBonus;
			}
			else
			{
				m_LabelAttackEquip.text = equipBonus.ToString();
			}
			m_LabelAttackEquip.enabled = true;
			m_LabelAttack.color = GlobalDefines.AccessoryEquipParamColor;
			m_LabelAttackEquip.color = GlobalDefines.AccessoryEquipParamColor;
		}
		else
		{
			m_LabelAttackEquip.enabled = false;
			m_LabelAttack.color = GlobalDefines.DefaultParamColor;
			m_LabelAttackEquip.color = GlobalDefines.DefaultParamColor;
		}
		equipBonus = m_UnitData.heal - m_UnitData.baseHeal;
		if (equipBonus != 0)
		{
			if (equipBonus > 0)
			{
				m_LabelHealEquip.text = "+" + equipBonus;
			}
			else
			{
				m_LabelHealEquip.text = equipBonus.ToString();
			}
			m_LabelHealEquip.enabled = true;
			m_LabelHeal.color = GlobalDefines.AccessoryEquipParamColor;
			m_LabelHealEquip.color = GlobalDefines.AccessoryEquipParamColor;
		}
		else
		{
			m_LabelHealEquip.enabled = false;
			m_LabelHeal.color = GlobalDefines.DefaultParamColor;
			m_LabelHealEquip.color = GlobalDefines.DefaultParamColor;
		}
		string iconSpriteName = m_UnitData.master.GetIconSpriteName();
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, iconSpriteName, PlayerUnitData.UnitAttribute.FIRE, false, null);
		// The sum of the three bonus values, shown only when it is positive.
		int iconBonus = m_UnitData.bonus_life + m_UnitData.bonus_attack + m_UnitData.bonus_heal;
		if (iconBonus > 0)
		{
			m_LabelIconNowBonus.color = GlobalDefines.Color_UnitPanel_Delux;
			m_LabelIconNowBonus.text = "+" + iconBonus;
			m_LabelIconNowBonus.enabled = true;
		}
		else
		{
			m_LabelIconNowBonus.enabled = false;
		}
		if (m_List == null)
		{
			m_List = new List<EquipAccessoryPanel>(UnitData.ACCESSORY_SLOT_NUM);
		}
		EquipAccessoryPanel equipAccessoryPanel = null;
		Transform slotTransform = null;
		bool isReused = false;
		// When m_List is empty, slot 0 uses the template itself and every later slot clones it
		// under the same parent. On later calls, slots that are already in m_List are reused.
		for (int j = 0; j < UnitData.ACCESSORY_SLOT_NUM; j++)
		{
			isReused = false;
			if (m_List.Count == 0)
			{
				slotTransform = m_OriginalButton.transform;
			}
			else if (m_List.Count <= j)
			{
				slotTransform = UnityEngine.Object.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity);
				slotTransform.parent = m_OriginalButton.parent;
				slotTransform.localPosition = Vector3.zero;
				slotTransform.localScale = Vector3.one;
			}
			else
			{
				// Panels kept from an earlier call are reused in place and not added to m_List
				// again; isReused marks that case.
				slotTransform = m_List[j].transform;
				isReused = true;
			}
			equipAccessoryPanel = slotTransform.GetComponentInChildren<EquipAccessoryPanel>();
			if (m_UnitData.accessories == null)
			{
				equipAccessoryPanel.SetEmptyData();
			}
			else
			{
				// Indexes up to ACCESSORY_SLOT_NUM, so a non-null array is expected to have at
				// least that many entries.
				equipAccessoryPanel.SetData(m_UnitData.accessories[j]);
			}
			SetButton(equipAccessoryPanel);
			if (!isReused)
			{
				// New slots are named by their zero-padded index, for example "000" and "001".
				slotTransform.name = $"{m_List.Count:000}";
				m_List.Add(equipAccessoryPanel);
			}
		}
		// Asks the grid to lay out the new or refreshed panels.
		m_Grid.repositionNow = true;
	}

	public void SetButton(EquipAccessoryPanel ap)
	{
		switch (m_Mode)
		{
		case EQUIP_ACCE_MODE.MODE_EQUIP_UNEQUIP:
		{
			ap.m_SelectButton.SetActive(true);
			UIButtonMessage iconButton = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
			if (ap.m_AcceData != null)
			{
				ap.m_ButtonText.text = GameText.Get("BTN_UNEQUIP");
				if (iconButton != null)
				{
					iconButton.enabled = false;
				}
			}
			else
			{
				ap.m_ButtonText.text = GameText.Get("BTN_EQUIP");
				if (iconButton != null)
				{
					iconButton.enabled = true;
				}
			}
			break;
		}
		case EQUIP_ACCE_MODE.MODE_UNEQUIP:
		{
			UIButtonMessage iconButton = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
			if (iconButton != null)
			{
				iconButton.enabled = false;
			}
			if (ap.m_AcceData != null)
			{
				ap.m_SelectButton.SetActive(true);
				ap.m_ButtonText.text = GameText.Get("BTN_UNEQUIP");
			}
			else
			{
				ap.m_SelectButton.SetActive(false);
			}
			break;
		}
		case EQUIP_ACCE_MODE.MODE_NOT_BUTTON:
		{
			UIButtonMessage iconButton = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
			if (iconButton != null)
			{
				iconButton.enabled = false;
			}
			ap.m_SelectButton.SetActive(false);
			break;
		}
		}
	}

	public void ResetClick()
	{
		m_isClick = false;
		m_ClickData = null;
	}

	public void Close()
	{
		// The dialog stays active until Deactive is called; m_isClose lets outside code see that
		// closing has begun.
		base.GetComponent<Animation>().Play("dialog_close");
		ResidentManager.SetDialogCollider(false);
		m_isClose = true;
	}

	public void Deactive()
	{
		base.gameObject.SetActive(false);
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				// The template is skipped so the next ReSetData can use it again as slot 0.
				if (m_OriginalButton != m_List[i].transform)
				{
					UnityEngine.Object.Destroy(m_List[i].transform.gameObject);
				}
			}
			m_List.Clear();
			// Runs only when panels were actually removed.
			Util.GcCollect();
		}
	}

	public void ClickOK()
	{
		// m_isClose is not checked here, but a press during the close animation is still rejected
		// by the isPlaying test.
		if (!base.GetComponent<Animation>().isPlaying && !m_isClick && !m_Pause)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			Close();
		}
	}

	public void SetPause(bool pause)
	{
		m_Pause = pause;
		if (m_Pause)
		{
			// Stops the slot list from being dragged while paused.
			m_DragPanelContents.enabled = false;
		}
		else
		{
			m_DragPanelContents.enabled = true;
		}
	}

	public void SetPanelClick(GameObject obj)
	{
		if (!base.GetComponent<Animation>().isPlaying && !m_isClick && !m_Pause && !m_isClose)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			for (int i = 0; i < m_List.Count; i++)
			{
				// Matches the panel whose select button is the object that sent the click.
				if (!(m_List[i].m_SelectButton.transform != obj.transform))
				{
					m_isClick = true;
					m_ClickData = m_List[i].m_AcceData;
					break;
				}
			}
		}
	}

	public void SetPanelIconClick(GameObject obj)
	{
		if (!base.GetComponent<Animation>().isPlaying && !m_isClick && !m_Pause && !m_isClose)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			for (int i = 0; i < m_List.Count; i++)
			{
				// Same search as SetPanelClick, but matched against each panel's icon root object.
				if (!(m_List[i].m_IconRootObject.transform != obj.transform))
				{
					m_isClick = true;
					m_ClickData = m_List[i].m_AcceData;
					break;
				}
			}
		}
	}
}
