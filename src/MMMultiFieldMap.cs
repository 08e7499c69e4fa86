/*
 * Shows the multiplayer field map through a state machine on m_Mode with named constants. Once
 * other menus close, it sets up the map for ClientData.m_QuestMultiFieldID, plays the map and
 * invite panel animations, shows a one-time tutorial dialog, then waits for input. Touching an
 * area icon goes through OnAreaIcon, which stores the area, zooms in and opens multiplayer quest
 * select. A close request instead routes to the intro, the world map or another menu, each waiting
 * for its animations before Close. A pending SNS invite blocks both exits.
 */
using UnityEngine;

public class MMMultiFieldMap : UIMenuCtrl
{
	/// <summary>
	/// Values of m_Mode. Each TO_ pair starts an exit and then waits for the animations to end.
	/// </summary>
	private const int INITIALIZE			=  0;
	private const int MENU_IN				=  2;
	private const int WAIT_START_ANIMATION	=  7;
	private const int CHECK_TUTORIAL		=  8;
	private const int WAIT_TUTORIAL_DIALOG	=  9;
	private const int WAIT_INPUT_FIRST		= 20;
	private const int WAIT_INPUT			= 21;
	private const int TO_MULTI_INTRO		= 30;
	private const int TO_MULTI_INTRO2		= 31;
	private const int TO_MULTI_QUESTSELECT	= 32;
	private const int TO_OTHER_MENU			= 34;
	private const int TO_OTHER_MENU2		= 35;
	private const int TO_WORLD_MAP			= 36;
	private const int TO_WORLD_MAP2			= 37;
	private const int END					= 99;

	[SerializeField] private UIMultiInvite m_Invite = null;
	private Dialog m_Dialog = null;

	/// <summary>
	/// Index into SaveDataManager.m_MultiplayTutorialFlags that marks this map's tutorial as seen.
	/// </summary>
	private readonly int	TUTORIAL_INDEX = 1;
	private readonly string	TUTORIAL_TEXT  = "MULTI_TUTO_FIELD_MAP";

	/// <summary>
	/// Back goes to the multiplayer intro. The menu change sound stays on until OnAreaIcon turns it
	/// off after playing its own select sound.
	/// </summary>
	public override void	Reset()
	{
		base.Reset();
		
		m_MyMode			= UIMainMenu.MENU_MODE.MULTI_FIELD_MAP;
		m_BackMode			= UIMainMenu.MENU_MODE.MULTI_INTRO;
		m_TitleKey			= "MT_MULTI_FIELD_MAP";
		m_UnderMessageKey	= "MS_MULTI_FIELD_MAP";
		m_HelpKey			= "MH_MULTI_FIELD_MAP";

		m_EnableChangeMenuSE = true;
	}

	/// <summary>
	/// Run from INITIALIZE on each start, so no dialog from an earlier visit is polled.
	/// </summary>
	private void LocalReset()
	{
		m_Dialog = null;
		UtilQuest.QuestActiveCheckInitialize();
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
			LocalReset();
			m_Mode = MENU_IN;
			break;
		//---------------------------------------------------------------------------
		case MENU_IN:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				// フィールドデータのチェック
				UtilQuest.FieldMasterParam param = UtilQuest.GetFieldMasterParam(ClientData.m_QuestMultiFieldID);
				// If the selected field has no master data, the map is never opened. An error dialog is
				// shown instead, and TO_WORLD_MAP waits for it before fading back out.
				if (param == null)
				{
					UIBase.PlaySE_SELECT();
					m_Dialog = Dialog.Open1B("MMM_ERROR_QUEST_CLOSE", "BTN_OK", true);
					m_Mode = TO_WORLD_MAP;
					break;
				}

				Open();

				// Icon touches on the field map are sent to OnAreaIcon.
				UIFieldMap.Setup
				(
					ClientData.m_QuestMultiFieldID,
					new WorldMap.TouchIconEvent(OnAreaIcon),
					null,
					false,
					true
				);

				// When coming back from quest select, zooms out from the chosen area's icon
				// converted to field map coordinates, or from the origin if the area has no
				// master.
				if (MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.MULTI_QUEST_SELECT)
				{
					Vector3 zoom_pos = Vector3.zero;
					MasterDataRTD.QuestAreaMaster master = ClientData.GetQuestAreaMaster(ClientData.m_QuestAreaID);
					if (master != null)
					{
						zoom_pos		= new Vector3((float)master.icon_pos_x, (float)master.icon_pos_y, 0.0f);
						UIFieldMap.ConvertFieldMapPos(ref zoom_pos);
					}
					UIFieldMap.PlayZoomOut(UIFieldMap.eZoomOut.AREA_TO_FIELD, zoom_pos);
				}

				UIFieldMap.PlayIconAlpha(true);

				// Plays the invite panel in only if it is not already displayed.
				if (!m_Invite.IsDisplay())
				{
					m_Invite.PlayIn();
				}

				m_Mode = WAIT_START_ANIMATION;
			}
			break;
		//---------------------------------------------------------------------------
		case WAIT_START_ANIMATION:
			// Waits until the map and invite animations have both ended.
			if (!UIFieldMap.IsPlaying() && !m_Invite.IsPlaying())
			{
				m_Mode =  CHECK_TUTORIAL;
			}
			break;
		//---------------------------------------------------------------------------
		case CHECK_TUTORIAL:
			//選択可能or操作説明確認
			if (!SaveDataManager.m_MultiplayTutorialFlags[TUTORIAL_INDEX])
			{
				// Shows the tutorial only while its flag is unset. The flag is set after the
				// dialog is dismissed.
				UIBase.PlaySE_SELECT();
				m_Dialog = Dialog.Open1B(TUTORIAL_TEXT, "BTN_HAI", true);
				m_Mode = WAIT_TUTORIAL_DIALOG;
			}
			else
			{
				m_Mode = WAIT_INPUT_FIRST;
			}
			break;
		//---------------------------------------------------------------------------
		case WAIT_TUTORIAL_DIALOG:
			// A null dialog counts as already closed.
			if (null == m_Dialog || m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				SaveDataManager.m_MultiplayTutorialFlags[TUTORIAL_INDEX] = true;
				m_Dialog = null;

				m_Mode = WAIT_INPUT_FIRST;	//初回操作可能まで遅らす
			}
			break;
		//---------------------------------------------------------------------------
		case WAIT_INPUT_FIRST:
			// Turns on back and input one frame before WAIT_INPUT starts handling close requests.
			MainMenu.BackEnable(true);
			menuActive = true;
			m_Mode = WAIT_INPUT;
			break;
		//---------------------------------------------------------------------------
		case WAIT_INPUT:
			// 閉じる指示要求or関連専門メニューへ飛ぶ
			if (closeRequest && !m_Invite.IsWaitingSNS())
			{
				// Chooses the exit animation from the main menu's current m_MenuMode.
				UIMainMenu.MENU_MODE mode = MainMenu.Instance.m_MenuMode;
				switch (mode)
				{
				case UIMainMenu.MENU_MODE.MULTI_INTRO:
					m_Mode = TO_MULTI_INTRO;
					break;
				case UIMainMenu.MENU_MODE.WORLD_MAP:
				case UIMainMenu.MENU_MODE.FIELD_MAP:
					m_Mode = TO_WORLD_MAP;
					break;
				default:
					m_Mode = TO_OTHER_MENU;
					break;
				}
			}
			else
			{
				// While idle, resets the quest list update every frame.
				MainMenu.Instance.UpdateQuestListReset();
			}
			break;
		//---------------------------------------------------------------------------
		case TO_MULTI_INTRO:
			// Fades out the icons, then closes once the field map has stopped playing.
			menuActive = false;
			UIFieldMap.PlayIconAlpha(false);
			m_Mode = TO_MULTI_INTRO2;
			break;
		case TO_MULTI_INTRO2:
			if (!UIFieldMap.IsPlaying())
			{
				Close(true);
				m_Mode = END;
			}
			break;
		//---------------------------------------------------------------------------
		case TO_MULTI_QUESTSELECT:
			// Only OnAreaIcon sets this state, and it switches menus without waiting for the zoom.
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.MULTI_QUEST_SELECT, false);
			Close(true);
			m_Mode = END;
			break;
		//---------------------------------------------------------------------------
		case TO_OTHER_MENU:
			// Slides the invite panel out, then closes once every animation has ended.
			menuActive = false;
			m_Invite.PlayOutLeft(false);
			m_Mode = TO_OTHER_MENU2;
			break;
		case TO_OTHER_MENU2:
			if (!UIFieldMap.IsPlaying() && !m_Invite.IsPlaying())
			{
				Close(true);
				m_Mode = END;
			}
			break;
		//---------------------------------------------------------------------------
		case TO_WORLD_MAP:
			// Shared by two paths: the missing field error, where m_Dialog is the error dialog,
			// and a normal close, where it is null.
			if (null == m_Dialog || m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Dialog = null;

				menuActive = false;
				m_Invite.PlayOutLeft(false);
				UIScreenCloud.PlayFadeIn();
				m_Mode = TO_WORLD_MAP2;
			}
			break;
		//---------------------------------------------------------------------------
		case TO_WORLD_MAP2:
			// Switches to the world map only after the panel, the map and the cloud fade have all
			// finished.
			if (!UIFieldMap.IsPlaying() && !m_Invite.IsPlaying() && UIScreenCloud.IsFadeEnd())
			{
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, false);
				UIFieldMap.SetVisible(false);
				UIWorldMap.SetVisible(true);

				Close(true);
				m_Mode = END;
			}
			break;
		}
	}

	//---------------------------------------------------------------------------

	public bool OnAreaIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id)
	{
		// Ignores touches unless the map is idle in WAIT_INPUT with no SNS invite pending. Returns
		// true when the touch is handled.
		if (m_Mode != WAIT_INPUT)
		{
			return false;
		}
		if (m_Invite.IsWaitingSNS())
		{
			return false;
		}
		
		UIBase.PlaySE_SELECT();
		// Turns off the menu change sound, since the select sound has just played.
		m_EnableChangeMenuSE = false;

		//エリアIDから詳細IDを選択
		ClientData.SetQuestAreaID(id);
		
		Vector3 touchPos = touchObject.transform.localPosition;
		// Zeroes z so the zoom target lies on the map plane.
		touchPos.z = 0;

		UIFieldMap.PlayIconAlpha(false);
		UIFieldMap.PlayZoomIn(UIFieldMap.eZoomIn.FIELD_TO_AREA, touchPos);
		
		menuActive = false;
		m_Invite.PlayOut(false);

		m_Mode = TO_MULTI_QUESTSELECT;

		return true;
	}
}
