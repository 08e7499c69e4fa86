using System.Collections.Generic;
using NetworkLib;
using UnityEngine;

/// <summary>
/// The room list (MULTI_ROOM_SELECT), where the multiplayer intro's guest button sends the player:
/// the matching manager connects, and the rooms of its lobby are listed, one row each (named
/// "Room_" and its place in the list, showing the room's name and players), again whenever the
/// lobby's list changes. When it cannot connect the player is told so and sees the list as it is.
/// Back goes to the multiplayer intro and leaves multiplay.
/// </summary>
public class MMMultiRoomSelect : UIMenuCtrl
{
	/// <summary>
	/// Mode values for Update. Gaps between the numbers are unused.
	/// </summary>
	private const int INITIALIZE			=  0;
	private const int MENU_IN				=  2;
	private const int WAIT_START_ANIMATION	=  7;
	private const int CONNECT				=  8;
	private const int WAIT_DIALOG			=  9;
	private const int WAIT_INPUT_FIRST		= 20;
	private const int WAIT_INPUT			= 21;
	private const int END					= 99;

	/// <summary>The grid the rooms' rows are laid out in.</summary>
	public UIGrid m_Grid = null;
	/// <summary>The row each room's is copied from (its label shows the room); kept hidden.</summary>
	public GameObject m_OriginalRow = null;

	private List<GameObject> m_Rows = new List<GameObject>();
	private Dialog m_Dialog = null;

	public override void	Reset()
	{
		base.Reset();

		m_MyMode			= UIMainMenu.MENU_MODE.MULTI_ROOM_SELECT;
		m_BackMode			= UIMainMenu.MENU_MODE.MULTI_INTRO;
		m_TitleKey			= "MT_MULTI_ROOM_SELECT";
		m_UnderMessageKey	= "MS_MULTI_ROOM_SELECT";
		m_HelpKey			= "MH_MULTI_ROOM_SELECT";

		m_EnableChangeMenuSE = true;
	}

	private void Update()
	{
		if	(!BaseUpdate())
		{
			return;
		}
		MatchingManager matching = MatchingManager.GetInstance();
		switch (m_Mode)
		{
		case INITIALIZE:
			m_Dialog = null;
			SetupList(matching.GetRoomList());
			m_Mode = MENU_IN;
			break;
		//---------------------------------------------------------------------------
		case MENU_IN:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode = WAIT_START_ANIMATION;
			}
			break;
		case WAIT_START_ANIMATION:
			if (!openRequest)
			{
				m_Mode = CONNECT;
			}
			break;
		//---------------------------------------------------------------------------
		case CONNECT:
			matching.SetNetworkInfo(Application.version, ClientData.m_ComPlayerData.user_name, 0);
			matching.SetCallback(MatchingCallback.JOINED_LOBBY, OnRoomList);
			matching.SetCallback(MatchingCallback.UPDATE_ROOM_LIST, OnRoomList);
			if (matching.ConnectNetwork())
			{
				m_Mode = WAIT_INPUT_FIRST;
			}
			else
			{
				m_Dialog = Dialog.Open1B("MMM_ERROR_CONNECT", "BTN_OK", true);
				m_Mode = WAIT_DIALOG;
			}
			break;
		case WAIT_DIALOG:
			if (null == m_Dialog || m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Dialog = null;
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
				matching.ClearCallback(MatchingCallback.JOINED_LOBBY);
				matching.ClearCallback(MatchingCallback.UPDATE_ROOM_LIST);
				matching.DisconnectNetwork();
				Close(true);
				m_Mode = END;
			}
			break;
		}
	}

	//---------------------------------------------------------------------------

	private void OnRoomList(object[] args)
	{
		SetupList(MatchingManager.GetInstance().GetRoomList());
	}

	/// <summary>One row per room of the list: its name and how many players it holds of how many.</summary>
	private void SetupList(RoomInfoCustom[] rooms)
	{
		for (int i = 0; i < m_Rows.Count; i++)
		{
			Destroy(m_Rows[i]);
		}
		m_Rows.Clear();
		m_OriginalRow.SetActive(false);

		for (int i = 0; i < rooms.Length; i++)
		{
			GameObject row = Instantiate(m_OriginalRow) as GameObject;
			row.name = "Room_" + i;
			row.transform.parent = m_Grid.transform;
			row.transform.localScale = Vector3.one;
			row.GetComponentInChildren<UILabel>(true).text = rooms[i].name + "  " + rooms[i].playerCount + "/" + rooms[i].maxPlayerCount;
			row.SetActive(true);
			m_Rows.Add(row);
		}
		m_Grid.Reposition();
	}
}
