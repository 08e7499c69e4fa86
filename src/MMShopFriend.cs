/*
 * Runs a shop screen as a per-frame state machine in m_Mode. Once the menu has opened, a player
 * whose total_paid_point is nonzero gets a confirmation dialog. On Ok it starts the BuyMaxFriend
 * coroutine, polls ComManager until it finishes, then shows a result dialog and goes back. A
 * player with zero paid points gets a Buy dialog, then an age-confirmation dialog. That answer
 * sets MMShopQuartz.m_BuyerAge and either switches to SHOP_QUARTZ or goes back. Each state polls
 * m_dialog's dmode or button, so every state that reads m_dialog needs it opened by an earlier
 * state.
 */
using UnityEngine;

public class MMShopFriend : UIMenuCtrl
{
	private Dialog m_dialog;

	protected override void Start()
	{
		base.Start();
	}

	public override void Reset()
	{
		base.Reset();
		// Names this screen's own mode and its back mode (SHOP_MENU), and sets the text keys for
		// its title and bottom message.
		m_MyMode = UIMainMenu.MENU_MODE.SHOP_FRIEND_PLUS;
		m_BackMode = UIMainMenu.MENU_MODE.SHOP_MENU;
		m_TitleKey = "MT_SHOP_FRIEND";
		m_UnderMessageKey = "MS_SHOP_FRIEND";
	}

	protected void Update()
	{
		// The state machine advances only on frames where BaseUpdate returns true.
		if (!BaseUpdate())
		{
			return;
		}
		switch (m_Mode)
		{
		default:
			return;
		case 0:
			m_Mode++;
			// Back is enabled only when the player has no paid points.
			if (ClientData.m_ComPlayerData.total_paid_point != 0)
			{
				m_BackEnable = false;
			}
			else
			{
				m_BackEnable = true;
			}
			break;
		case 1:
			// Opens only after no menu is still closing, checked again each frame.
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;
		case 2:
		{
			// While openRequest is still set, the machine stays in state 2 and checks again next
			// frame.
			if (openRequest)
			{
				break;
			}
			menuActive = true;
			// With zero paid points, no purchase is attempted and control jumps to state 2000.
			if (ClientData.m_ComPlayerData.total_paid_point == 0)
			{
				m_dialog = Dialog.Open1B("DLG_FR_NO_QUARTZ", "BTN_BUY", false);
				m_Mode = 2000;
				break;
			}
			string message = string.Format(GameText.Get("DLG_FR_CONFIRM"), 5);
			m_dialog = Dialog.Open2B_Direct(message, "BTN_OK", "BTN_CANCEL", true);
			m_Mode = 100;
			break;
		}
		case 100:
			// State 100 waits for the dialog to reach Stay before state 101 reads its button.
			// State 101 keeps polling while the button is neither Ok nor Cancel.
			if (m_dialog.dmode == Dialog.Mode.Stay)
			{
				m_Mode++;
			}
			break;
		case 101:
			if (m_dialog.button == DlgButton.Ok)
			{
				StartCoroutine(Singleton<ComManager>.Instance.BuyMaxFriend());
				m_Mode = 110;
			}
			else if (m_dialog.button == DlgButton.Cancel)
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 2001;
			}
			break;
		case 110:
			// Every return code ends in state 1000 with a one-button dialog. Only OK formats the
			// updated max_friend into its message and asks the parent UI to redisplay player info.
			if (ComManager.IsEnd())
			{
				switch (ComManager.GetReturnCode())
				{
				case CommunicationRTD.PROC_CODE.OK:
				{
					string message = string.Format(GameText.Get("DLG_FR_SUCCESS"), ClientData.m_ComPlayerData.max_friend);
					m_dialog = Dialog.Open1B_Direct(message, "BTN_OK", true);
					parentUI.SendMessage("DisplayPlayerInfo");
					m_Mode = 1000;
					break;
				}
				case CommunicationRTD.PROC_CODE.BUY_MAX_FRIEND_LIMIT:
					m_dialog = Dialog.Open1B("DLG_FR_MAX", "BTN_OK", true);
					m_Mode = 1000;
					break;
				default:
					m_dialog = Dialog.Open1B("DLG_ERR_OK_ONLY", "BTN_OK", true);
					m_Mode = 1000;
					break;
				}
			}
			break;
		case 1000:
			// Any button press on the result dialog goes back.
			if (m_dialog.button != DlgButton.None)
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 2001;
			}
			break;
		case 2000:
			// A close request ends the flow through state 2001. Otherwise, once the Buy dialog
			// closes, the age confirmation opens with five texts and three buttons.
			if (closeRequest)
			{
				m_dialog.Close();
				m_Mode++;
			}
			else if (m_dialog.dmode == Dialog.Mode.Close)
			{
				string[] messages = new string[]
				{
					GameText.Get("DLG_AGECOMF_TITLE"),
					GameText.Get("DLG_AGECOMF_MESSAGE"),
					GameText.Get("DLG_AGECOMF_MES_16UNDER"),
					GameText.Get("DLG_AGECOMF_MES_16-19"),
					GameText.Get("DLG_AGECOMF_MES_20OVER")
				};
				string[] buttons = new string[]
				{
					GameText.Get("DLG_AGECOMF_BTN_16UNDER"),
					GameText.Get("DLG_AGECOMF_BTN_16-19"),
					GameText.Get("DLG_AGECOMF_BTN_20OVER")
				};
				m_dialog = Dialog.OpenAgeComform(messages, buttons, true);
				m_Mode = 4000;
				ResetButton();
			}
			break;
		case 2001:
			if (m_dialog.dmode == Dialog.Mode.Close)
			{
				Close(true);
			}
			break;
		case 4000:
		{
			// Acts only after the dialog's animation has stopped and the dialog has closed.
			// Button1 and Button2 record the age and ask a yes/no payment question. Button3
			// records the age and goes straight to SHOP_QUARTZ. Any other close goes back,
			// targeting SELECT_QUEST when m_BackQuest is set.
			if (!m_dialog.GetComponent<Animation>().isPlaying && m_dialog.dmode == Dialog.Mode.Close)
			{
				if (m_dialog.button == DlgButton.Button1)
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
					m_dialog.UseWall = false;
					m_dialog = Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
					m_Mode = 4001;
					ResetButton();
				}
				else if (m_dialog.button == DlgButton.Button2)
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
					m_dialog.UseWall = false;
					m_dialog = Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
					m_Mode = 4001;
					ResetButton();
				}
				else if (m_dialog.button == DlgButton.Button3)
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
					m_dialog = null;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
					m_Mode = 4005;
					ResetButton();
				}
				else
				{
					if (MainMenu.Instance.m_BackQuest)
					{
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
					}
					MainMenu.Instance.MenuBack();
					m_Mode = 4005;
				}
			}
			else if (closeRequest)
			{
				m_dialog.Close();
				Close(true);
			}
			else if (Input.GetKey(KeyCode.Escape) && Input.touchCount == 0)
			{
				m_dialog.CloseRequest();
				m_Mode = 4010;
			}
			break;
		}
		case 4001:
			if (m_dialog.dmode == Dialog.Mode.Close)
			{
				// Only Ok leads to the quartz shop; any other button goes back as in state 4000.
				if (m_dialog.button == DlgButton.Ok)
				{
					m_dialog = null;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
					m_Mode = 4005;
				}
				else
				{
					if (MainMenu.Instance.m_BackQuest)
					{
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
					}
					MainMenu.Instance.MenuBack();
					m_Mode = 4005;
				}
			}
			break;
		// States 4002 to 4004 do nothing.
		case 4002:
		case 4003:
		case 4004:
			break;
		// State 4005 only waits for a close request.
		case 4005:
			if (closeRequest)
			{
				Close(true);
			}
			break;
		case 4010:
			if (m_dialog.dmode == Dialog.Mode.Close)
			{
				m_dialog = Dialog.Open1B("DLG_FR_NO_QUARTZ", "BTN_BUY", false);
				m_Mode = 2000;
			}
			break;
		}
	}
}
