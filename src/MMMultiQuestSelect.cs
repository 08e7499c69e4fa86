using System.Collections.Generic;
using NetworkLib;
using UnityEngine;

/// <summary>
/// The multiplayer quest list (MULTI_QUEST_SELECT), where the multiplayer field map sends the
/// player with the chosen area (ClientData.m_QuestAreaID): one button per quest of the area, named
/// "Quest_" and the quest's id and showing its name. A chosen quest starts matching for it: the
/// room the player will host carries the quest's id, and the matching manager connects, then makes
/// the room once in the lobby. When it cannot connect, or drops back out of multiplay, the player is
/// told so and may choose again. Back goes to the multiplayer field map.
/// </summary>
public class MMMultiQuestSelect : UIMenuCtrl
{
	/// <summary>
	/// Mode values for Update. Gaps between the numbers are unused.
	/// </summary>
	private const int INITIALIZE			=  0;
	private const int MENU_IN				=  2;
	private const int WAIT_START_ANIMATION	=  7;
	private const int WAIT_INPUT_FIRST		= 20;
	private const int WAIT_INPUT			= 21;
	private const int WAIT_MATCHING			= 22;
	private const int WAIT_DIALOG			= 23;
	private const int END					= 99;

	/// <summary>Room properties of the hosted room: the quest and how the room is found.</summary>
	public const string ROOM_PROP_QUEST_ID		= "quest_id";
	public const string ROOM_PROP_MATCH_TYPE	= "match_type";

	/// <summary>The grid the quests' buttons are laid out in.</summary>
	public UIGrid m_Grid = null;
	/// <summary>The button each quest's is copied from (its label shows the name); kept hidden.</summary>
	public GameObject m_OriginalButton = null;

	private List<GameObject> m_Buttons = new List<GameObject>();
	private Dialog m_Dialog = null;

	public override void	Reset()
	{
		base.Reset();

		m_MyMode			= UIMainMenu.MENU_MODE.MULTI_QUEST_SELECT;
		m_BackMode			= UIMainMenu.MENU_MODE.MULTI_FIELD_MAP;
		m_TitleKey			= "MT_MULTI_QUEST_SELECT";
		m_UnderMessageKey	= "MS_MULTI_QUEST_SELECT";
		m_HelpKey			= "MH_MULTI_QUEST_SELECT";

		m_EnableChangeMenuSE = true;
	}

	private void Update()
	{
		if	(!BaseUpdate())
		{
			return;
		}
		switch (m_Mode)
		{
		case INITIALIZE:
			m_Dialog = null;
			SetupList();
			m_Mode = MENU_IN;
			break;
		//---------------------------------------------------------------------------
		case MENU_IN:
			// Opens once the field map has zoomed in on the area.
			if (UIMenuCtrl.m_CloseMenuCount == 0 && !UIFieldMap.IsPlaying())
			{
				Open();
				m_Mode = WAIT_START_ANIMATION;
			}
			break;
		case WAIT_START_ANIMATION:
			if (!openRequest)
			{
				m_Mode = WAIT_INPUT_FIRST;
			}
			break;
		//---------------------------------------------------------------------------
		case WAIT_INPUT_FIRST:
			MainMenu.BackEnable(true);
			menuActive = true;
			m_Mode = WAIT_INPUT;
			break;
		case WAIT_INPUT:
			if (closeRequest)
			{
				Close(true);
				m_Mode = END;
			}
			else if (isClick)
			{
				MasterDataRTD.QuestMaster quest = MMQuestList.FindQuest(lastHitObjName);
				ResetButton();
				if (null != quest)
				{
					UIBase.PlaySE_SELECT();
					menuActive = false;
					m_Mode = StartMatching(quest) ? WAIT_MATCHING : NotConnected();
				}
			}
			break;
		//---------------------------------------------------------------------------
		case WAIT_MATCHING:
			MatchingManager matching = MatchingManager.GetInstance();
			if (closeRequest)
			{
				matching.DisconnectNetwork();
				Close(true);
				m_Mode = END;
			}
			else if (matching.currentState == MatchingManager.State.IN_LOBBY)
			{
				matching.CreateRoom();
			}
			else if (matching.currentState == MatchingManager.State.OUTSIDE_MULTIPLAY)
			{
				m_Mode = NotConnected();
			}
			break;
		//---------------------------------------------------------------------------
		case WAIT_DIALOG:
			if (null == m_Dialog || m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Dialog = null;
				m_Mode = WAIT_INPUT_FIRST;
			}
			break;
		}
	}

	//---------------------------------------------------------------------------

	/// <summary>
	/// The matching manager set for hosting the quest's room (found at random by the quest's id)
	/// and connecting; false when it cannot connect.
	/// </summary>
	private bool StartMatching(MasterDataRTD.QuestMaster quest)
	{
		MatchingManager matching = MatchingManager.GetInstance();
		string userId = ClientData.m_ComPlayerData.user_id.ToString();
		matching.SetNetworkInfo(Application.version, ClientData.m_ComPlayerData.user_name, 0);
		matching.SetRoomInfo(userId, true, true, MultiDefines.Constants.PLAYER_MAX);
		matching.ClearRoomProperty();
		matching.SetRoomProperty(ROOM_PROP_QUEST_ID, quest.id, true);
		matching.SetRoomProperty(ROOM_PROP_MATCH_TYPE, (int)MatchingType.RANDOM);
		return matching.ConnectNetwork();
	}

	/// <summary>Tells the player matching could not connect; the list takes taps again after.</summary>
	private int NotConnected()
	{
		m_Dialog = Dialog.Open1B("MMM_ERROR_CONNECT", "BTN_OK", true);
		return WAIT_DIALOG;
	}

	/// <summary>One button per quest of the area, in the masters' order; the area's name as the title.</summary>
	private void SetupList()
	{
		UtilQuest.AreaMasterParam area = UtilQuest.GetAreaMasterParam(ClientData.m_QuestAreaID);
		MMQuestList.SetupQuestButtons(MMQuestList.Quests(), m_OriginalButton, m_Grid, m_Buttons);
		if (null != area)
		{
			m_ForceTitle = area.master.name;
		}
	}
}
