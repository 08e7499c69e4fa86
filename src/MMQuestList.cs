using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The quest list of the chosen area or map event (SELECT_QUEST), where the field map, the login's
/// tutorial and the stamina shop send the player: one button per open quest of the area
/// (ClientData.m_QuestAreaID) or the event (ClientData.m_MapEventID), from the quest masters, named
/// "Quest_" and the quest's id and showing its name. A chosen quest whose stamina (ap) is more than
/// the player has leads to the stamina shop, which comes back here; else it is launched as the
/// Installer launches the tutorial's: the party is made, the quest's level data fetched, the quest
/// ordered with the party, then the battle scene loads. Back goes to the field map.
/// </summary>
public class MMQuestList : UIMenuCtrl
{
	const int INITIALIZE = 0;
	const int OPEN_LIST = 1;
	const int WAIT_OPEN = 2;
	const int WAIT_INPUT = 3;
	const int WAIT_LEVEL_DATA = 4;
	const int WAIT_ORDER = 5;
	const int WAIT_FADE = 6;
	const int END = 99;

	/// <summary>The grid the quests' buttons are laid out in.</summary>
	public UIGrid m_Grid = null;
	/// <summary>The button each quest's is copied from (its label shows the name); kept hidden.</summary>
	public GameObject m_OriginalButton = null;

	private List<GameObject> m_Buttons = new List<GameObject>();
	private MasterDataRTD.QuestMaster m_Quest = null;

	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
		m_BackMode = UIMainMenu.MENU_MODE.FIELD_MAP;
		m_UnderMessageKey = "MS_SELECT_QUEST";
		m_Quest = null;
	}

	private void Update()
	{
		if (!BaseUpdate()) {
			return;
		}

		switch (m_Mode) {
		case INITIALIZE:
			SetupList();
			m_Mode = OPEN_LIST;
			break;

		case OPEN_LIST:
			if (0 == UIMenuCtrl.m_CloseMenuCount) {
				Open();
				m_Mode = WAIT_OPEN;
			}
			break;

		case WAIT_OPEN:
			if (!openRequest) {
				menuActive = true;
				m_Mode = WAIT_INPUT;
			}
			break;

		case WAIT_INPUT:
			if (closeRequest) {
				Close(true);
				m_Mode = END;
			} else if (isClick) {
				m_Quest = FindQuest(lastHitObjName);
				ResetButton();
				if (null != m_Quest && ClientData.m_ComPlayerData.action_point < m_Quest.ap) {
					// Too little stamina: the stamina shop, which comes back here (its back mode is this list).
					m_Quest = null;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_AP, false);
				} else if (null != m_Quest) {
					// The tutorial's launch (Installer modes 7 and 8): the party, with the quest's helper where it names one, then the level data.
					ClientData.m_SelectedQuest = m_Quest;
					MainMenu.m_SelectedQuest = m_Quest;
					ClientData.CreateUnitPartyFromUnitList(0 < m_Quest.h_id ? Installer.SetUpTutorialData(0) : null);
					ClientData.CreateBattleParty();
					Singleton<ComManager>.Instance.GetLevelDataMaster(m_Quest.id, false);
					menuActive = false;
					MainMenu.BackEnable(false);
					UIBase.PlaySE_OK();
					m_Mode = WAIT_LEVEL_DATA;
				}
			}
			break;

		case WAIT_LEVEL_DATA:
			if (ComManager.IsEnd()) {
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK) {
					Singleton<ComManager>.Instance.OrderQuest(m_Quest.id, 0, 0);
					m_Mode = WAIT_ORDER;
				} else {
					BackToInput();
				}
			}
			break;

		case WAIT_ORDER:
			if (ComManager.IsEnd()) {
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK) {
					SaveDataManager.SaveLastEnemyInfo();
					ClientData.AddMapEventCount(m_Quest.map_event_id);
					Singleton<ResidentManager>.Instance.FadeOut(GlobalDefines.FadeTime_ToQuest, Dialog.eLoadingType.NORMAL);
					m_Mode = WAIT_FADE;
				} else {
					BackToInput();
				}
			}
			break;

		case WAIT_FADE:
			if (Singleton<ResidentManager>.Instance.isEffectEnd) {
				ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_GAME, false);
				m_Mode = END;
			}
			break;
		}
	}

	/// <summary>
	/// One button per open quest of the area (or of the map event), in the masters' order; the
	/// area's name as the title.
	/// </summary>
	private void SetupList()
	{
		SetupQuestButtons(Quests(), m_OriginalButton, m_Grid, m_Buttons);
		UtilQuest.AreaMasterParam area = UtilQuest.GetAreaMasterParam(ClientData.m_QuestAreaID);
		if (null != area && ClientData.eQuestGroup.AREA_MASTER == ClientData.m_QuestGroupType) {
			m_ForceTitle = area.master.name;
		}
	}

	/// <summary>
	/// The chosen area's quests, or for a map event (ClientData.m_QuestGroupType) the quests whose
	/// master names it; null without an area.
	/// </summary>
	internal static List<MasterDataRTD.QuestMaster> Quests()
	{
		if (ClientData.eQuestGroup.MAPEVENT_MASTER == ClientData.m_QuestGroupType) {
			return new List<MasterDataRTD.QuestMaster>(System.Array.FindAll(ClientData.m_QuestMaster, q => null != q && q.map_event_id == ClientData.m_MapEventID));
		}
		UtilQuest.AreaMasterParam area = UtilQuest.GetAreaMasterParam(ClientData.m_QuestAreaID);
		return (null != area) ? area.childMaster : null;
	}

	/// <summary>
	/// The list's buttons made afresh from the hidden original: one per quest (none without
	/// quests), named "Quest_" and the quest's id, labelled with its name.
	/// </summary>
	internal static void SetupQuestButtons(List<MasterDataRTD.QuestMaster> quests, GameObject original, UIGrid grid, List<GameObject> buttons)
	{
		for (int i = 0; i < buttons.Count; i++) {
			Destroy(buttons[i]);
		}
		buttons.Clear();
		original.SetActive(false);
		for (int i = 0; null != quests && i < quests.Count; i++) {
			GameObject button = Instantiate(original) as GameObject;
			button.name = "Quest_" + quests[i].id;
			button.transform.parent = grid.transform;
			button.transform.localScale = Vector3.one;
			button.GetComponentInChildren<UILabel>(true).text = quests[i].name;
			button.SetActive(true);
			buttons.Add(button);
		}
		grid.Reposition();
	}

	/// <summary>The quest of the list (Quests) whose button has this name, or null.</summary>
	internal static MasterDataRTD.QuestMaster FindQuest(string buttonName)
	{
		List<MasterDataRTD.QuestMaster> quests = Quests();
		for (int i = 0; null != quests && i < quests.Count; i++) {
			if (buttonName == "Quest_" + quests[i].id) {
				return quests[i];
			}
		}
		return null;
	}

	/// <summary>A launch the server refused (its error told by ComManager): the list takes taps again.</summary>
	private void BackToInput()
	{
		m_Quest = null;
		menuActive = true;
		MainMenu.BackEnable(true);
		m_Mode = WAIT_INPUT;
	}
}
