/*
 * Runs a state machine, one step per frame in m_Mode, that opens this menu and offers to buy more
 * accessory slots through dialogs held in m_dialog. With no paid points it shows a buy prompt
 * (2000) leading to an age-bracket dialog (4000/4001), which stores MMShopQuartz.m_BuyerAge and
 * switches to SHOP_QUARTZ. Otherwise a confirmation (100/101) starts ComManager.BuyMaxAccessory as
 * a coroutine; step 110 polls it and shows the result, and then 1000 and 2001 go back and close
 * the menu.
 */
using UnityEngine;

public class MMShopAccessorySlot : UIMenuCtrl
{
	private Dialog m_dialog = null;

	// Use this for initialization
	override protected void Start ()
	{
		base.Start();
	}

	override public void Reset ()
	{
		base.Reset ();

		m_MyMode		= UIMainMenu.MENU_MODE.SHOP_ACCESSORY_SLOT_PLUS;
		m_BackMode		= UIMainMenu.MENU_MODE.SHOP_MENU;

		m_TitleKey			= "MT_SHOP_ACCESSORY_BOX";
		m_UnderMessageKey	= "MS_SHOP_ACCESSORY_BOX";
		m_TitleArrowScaleMax = 1.2f;
	}

	// Update is called once per frame
	protected void Update ()
	{
		if( !BaseUpdate() ) return;

		switch( m_Mode )
		{
		//< 初期化
		case 0:
			m_Mode++;
			// Back is enabled only when the player holds no paid points.
			if( ClientData.m_ComPlayerData.total_paid_point != 0 )
				m_BackEnable = false;
			else
				m_BackEnable = true;
		break;
		//< メニューが開ける状態かチェック
		case 1:
			// Open waits until m_CloseMenuCount is 0, retrying each frame.
			if( m_CloseMenuCount == 0 )
			{
				Open();
				m_Mode++;
			}
			break;
		//< メニュー開くまでちょっち待機
		case 2:
			// The state holds at 2 while openRequest is still true.
			if( openRequest == true )
				break;
			menuActive	= true;
			//< 有償ポイントが0の時は購入へ
			if( ClientData.m_ComPlayerData.total_paid_point == 0 )
			{
				m_dialog = Dialog.Open1B( "DLG_AC_NO_QUARTZ", "BTN_BUY", false );
				m_Mode = 2000;
			}
			else
			{
				//メッセージ開く
				string text = string.Format( GameText.Get ("DLG_AC_CONFIRM"), 5);
				m_dialog = Dialog.Open2B_Direct( text, "BTN_OK", "BTN_CANCEL", true );
				m_Mode = 100;
			}
			break;
		case 100:
			// Buttons are read in step 101 only after the dialog reaches Stay.
			if( Dialog.Mode.Stay == m_dialog.dmode )
			{
				m_Mode++;
			}
			break;
		//< スロット増やすかどうか確認
		case 101:
			// The button is checked each frame without waiting for the dialog to close; a result
			// other than Ok or Cancel keeps the state at 101.
			if( m_dialog.button == DlgButton.Ok )
			{
				StartCoroutine( Singleton<ComManager>.Instance.BuyMaxAccessory() );
				m_Mode = 110;
			}
			else if( m_dialog.button == DlgButton.Cancel )
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 2001;
			}
			break;
		//< クォーツ購入描画
		case 2000:
			// closeRequest closes the prompt; step 2001 then closes the menu once the dialog has
			// finished closing.
			if( closeRequest == true )
			{
				m_dialog.Close();
				m_Mode++;
			}
			else if( m_dialog.dmode == Dialog.Mode.Close )
			{
				// Five texts and three labels; Button1, Button2 and Button3 in step 4000 map to
				// the three age brackets in order.
				string[] text1 = {
							GameText.Get("DLG_AGECOMF_TITLE")
            				,GameText.Get("DLG_AGECOMF_MESSAGE")
							,GameText.Get("DLG_AGECOMF_MES_16UNDER")
							,GameText.Get("DLG_AGECOMF_MES_16-19")
            				,GameText.Get("DLG_AGECOMF_MES_20OVER")
						 };
				string[] btnText1 = {
							GameText.Get("DLG_AGECOMF_BTN_16UNDER")
							,GameText.Get("DLG_AGECOMF_BTN_16-19")
            				,GameText.Get("DLG_AGECOMF_BTN_20OVER")};
								
				m_dialog = Dialog.OpenAgeComform( text1, btnText1, true);
				m_Mode = 4000;
				ResetButton();
			}
			break;
		//< クォーツ購入描画
		case 2001:
			if( m_dialog.dmode == Dialog.Mode.Close )
			{
				Close(true);
			}
			break;
		//< スロット購入通信
	 	case 110:
			// Polls the coroutine's completion; on OK the success text is formatted with the
			// updated max_accessory.
			if( ComManager.IsEnd() == true ) 
			{
				switch( ComManager.GetReturnCode() )
				{
				case CommunicationRTD.PROC_CODE.OK:
					string text = string.Format( GameText.Get ("DLG_AC_SUCCESS"), ClientData.m_ComPlayerData.max_accessory);
					m_dialog = Dialog.Open1B_Direct( text, "BTN_OK", true );
					m_Mode = 1000;
					break;
				case CommunicationRTD.PROC_CODE.BUY_MAX_FRIEND_LIMIT:
					m_dialog = Dialog.Open1B( "DLG_AC_MAX", "BTN_OK", true );
					m_Mode = 1000;
					break;
				//< 念のためのエラー処理
				default:
					m_dialog = Dialog.Open1B( "DLG_ERR_OK_ONLY", "BTN_OK", true );
					m_Mode = 1000;
					break;
				}
			}
			break;
		//< スロット購入結果ダイアログ
		case 1000:
			// Any button backs out; step 2001 closes the menu after the dialog closes.
			if( m_dialog.button != DlgButton.None )
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 2001;
			}
			break;
		case 4000:
			// The button is read only once the close animation has stopped and the dialog is
			// Close. Both under-20 brackets ask for payment consent, 20 and over open the quartz
			// shop, and no button backs out.
			if ( !m_dialog.GetComponent<Animation>().isPlaying && m_dialog.dmode == Dialog.Mode.Close)
			{
				// 16歳未満
				if ( m_dialog.button == DlgButton.Button1 )
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
					m_dialog.UseWall = false;
					m_dialog = Dialog.Open2B( "DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
					m_Mode = 4001;
					ResetButton();
				}
				// 16歳以上19歳以下
				else if ( m_dialog.button == DlgButton.Button2 )
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
					m_dialog.UseWall = false;
					m_dialog = Dialog.Open2B( "DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
					m_Mode = 4001;
					ResetButton();
				}
				// 20歳以上
				else if ( m_dialog.button == DlgButton.Button3 )
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
					m_dialog = null;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
					m_Mode = 4005;
					ResetButton();
				}
				// 手前のダイアログに戻る
				else
				{
					if( MainMenu.Instance.m_BackQuest )
					{
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;		// クォーツ画面から戻った場合にクエスト選択の画面から戻るかどうか
					}
					MainMenu.Instance.MenuBack();
					m_Mode = 4005;
				}
			}
			else if( closeRequest == true )
			{
				m_dialog.Close();
				Close(true);
			}
			else if ( Input.GetKey(KeyCode.Escape) && Input.touchCount == 0 )
			{
				m_dialog.CloseRequest();
				m_Mode = 4010;
			}
			break;
		case 4001:
			if ( m_dialog.dmode == Dialog.Mode.Close )
			{
				// Ok opens the quartz shop; any other button backs out, restoring the quest-select
				// target if it was recorded.
				if ( m_dialog.button == DlgButton.Ok )
				{
					m_dialog = null;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
					m_Mode = 4005;
				}
				else
				{
					if( MainMenu.Instance.m_BackQuest )
					{
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;		// クォーツ画面から戻った場合にクエスト選択の画面から戻るかどうか
					}
					MainMenu.Instance.MenuBack();
					m_Mode = 4005;
				}
			}
			break;
		case 4005:
			// Idles until closeRequest, then closes the menu.
			if( closeRequest == true )
			{
				Close(true);
			}
			break;
		case 4010:
			if ( m_dialog.dmode == Dialog.Mode.Close )
			{
				// 手前のダイアログに戻る
				m_dialog = Dialog.Open1B("DLG_AC_NO_QUARTZ", "BTN_BUY", false);
				m_Mode = 2000;
			}
			break;
		}
	}
}
