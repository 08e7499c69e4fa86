/*
 * Runs a state machine, one step per frame in m_Mode, that opens this menu and then offers an
 * action-point refill through dialogs held in m_dialog. Step 2 chooses a branch from ClientData
 * player data: a full-AP notice (1000), a buy prompt (2000) when total_paid_point is 0, or a
 * refill confirmation (100). On confirm, AP is checked again, ComManager.BuyActionPoint starts as
 * a coroutine, and step 110 polls until it ends. The buy branch asks for an age bracket
 * (4000/4001), stores MMShopQuartz.m_BuyerAge and switches to SHOP_QUARTZ. Steps 2001, 3000 and
 * 4005 close the menu.
 */
using UnityEngine;

public class MMShopAP : UIMenuCtrl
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

		m_MyMode		= UIMainMenu.MENU_MODE.SHOP_AP;
		m_BackMode		= UIMainMenu.MENU_MODE.BACK;

		m_TitleKey			= "MT_SHOP_AP";
		m_UnderMessageKey	= "MS_SHOP_AP";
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
			// Open is called only once m_CloseMenuCount is 0; until then the state stays at 1 and
			// is retried on the next frame.
			if( m_CloseMenuCount == 0 )
			{
				Open();
				m_Mode++;
			}
			break;
		//< メニュー開くまでちょっち待機
		case 2:
			// openRequest stays true while the menu is opening, so the state holds at 2 until it
			// clears.
			if( openRequest == true )
				break;
			menuActive	= true;
			m_Mode++;

			//< APが満タンの場合はテキストを変える
			if( ClientData.m_ComPlayerData.action_point == ClientData.m_ComPlayerData.max_action_point )
			{
				// The full-AP check comes before the paid-point check, so a player with full AP
				// and no paid points sees the full notice, not the buy prompt.
				m_dialog = Dialog.Open1B( "DLG_AP_AP_FULL", "BTN_OK", true );
				m_Mode = 1000;
			}
			else
			{
				//< 有償ポイントが0の時は購入へ
				if( ClientData.m_ComPlayerData.total_paid_point == 0 )
				{
					m_dialog = Dialog.Open1B( "DLG_AP_NO_QUARTZ", "BTN_BUY", false );
					m_Mode = 2000;
				}
				else
				{
					//メッセージ開く
					m_dialog = Dialog.Open2B( "DLG_AP_RECOVER", "BTN_OK", "BTN_CANCEL", true );
					m_Mode = 100;
				}
			}
			break;
		//< APを回復するかどうか確認
		case 100:
			// The button is read only once the dialog has reached Close or Close_Wait.
			if( m_dialog.dmode != Dialog.Mode.Close &&
				m_dialog.dmode != Dialog.Mode.Close_Wait )
				break;
			if( m_dialog.button == DlgButton.Ok )
			{
				// Ok does not refill at once; step 101 waits for the dialog to finish closing and
				// checks AP again before sending the request.
				m_Mode = 101;
			}
			else if( m_dialog.button == DlgButton.Cancel )
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 3000;
			}
			else if( closeRequest == true )
			{
				// A menu close request with no button pressed closes the dialog and the menu
				// without refilling.
				m_dialog.Close();
				m_Mode = 3000;
			}
			break;
		//< APを回復するタイミングでチェックが必要
		case 101:
	        if( m_dialog.dmode == Dialog.Mode.Close )
			{
				//< APが満タンの場合はテキストを変える
				if( ClientData.m_ComPlayerData.action_point == ClientData.m_ComPlayerData.max_action_point )
				{
					m_dialog = Dialog.Open1B( "DLG_AP_AP_FULL", "BTN_OK", true );
					m_Mode = 1000;
					ResidentManager.SetDialogCollider( true );
				}
				else
				{
					//< 通信してAPを回復する
					StartCoroutine( Singleton<ComManager>.Instance.BuyActionPoint() );
					// Step 110 polls ComManager.IsEnd each frame and then branches on
					// GetReturnCode.
					m_Mode = 110;
				}
			}
			break;
		//< APが満タンだった場合のメッセージダイアログ
		case 1000:
	        // Any button moves to 1001, which waits for the dialog to finish closing before going
	        // back.
	        if( m_dialog.button != DlgButton.None )
			{
				m_Mode++;
			}
			else if( closeRequest == true )
			{
				Close(true);
			}
			break;
		//< メニューを閉じて戻る
		case 1001:
	        if( m_dialog.dmode == Dialog.Mode.Close )
			{
				// m_BackQuest is set in step 2000 when the previous back target was SELECT_QUEST;
				// that target is restored here before MenuBack.
				if( MainMenu.Instance.m_BackQuest )
				{
					MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
				}
				
				MainMenu.Instance.MenuBack();
				m_Mode = 3000;
			}
			break;
		//< クォーツ購入描画
		case 2000:
			if( closeRequest == true )
			{
				m_dialog.Close();
				m_Mode++;
			}
			else if( m_dialog.dmode == Dialog.Mode.Close )
			{
				//< 年齢選択へ進む、戻り先をセットする
				if( MainMenu.m_BackMode == UIMainMenu.MENU_MODE.SELECT_QUEST )
				{
					MainMenu.Instance.m_BackQuest = true;		
				}
				
				// Five texts (title, message and one per age bracket) and three button labels; in
				// step 4000, Button1, Button2 and Button3 map to these brackets in order.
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
			// Reached after closeRequest closed the dialog in step 2000; the menu closes once the
			// dialog is fully closed.
			if( m_dialog.dmode == Dialog.Mode.Close )
			{
				Close( true );
			}
			break;
		//< AP購入通信
		case 110:
			if( ComManager.IsEnd() == true ) 
			{
				switch( ComManager.GetReturnCode() )
				{
				case CommunicationRTD.PROC_CODE.OK:
					//< AP回復しましたダイアログ
					m_dialog = Dialog.Open1B( "DLG_AP_RECOVERD", "BTN_OK", true );
					m_Mode = 1000;
					break;
				//< 念のためのエラー処理
				case CommunicationRTD.PROC_CODE.ACTION_POINT_FULL:
					m_dialog = Dialog.Open1B( "DLG_AP_AP_FULL", "BTN_OK", true );
					m_Mode = 1000;
					break;
				// Any other return code shows the generic error dialog.
				default:
					m_dialog = Dialog.Open1B( "DLG_ERR_OK_ONLY", "BTN_OK", true );
					m_Mode = 1000;
					break;
				}
			}
			break;
		case 3000:
			if( closeRequest == true )
			{
				Close(true);
			}
			break;
		case 4000:
			// The button is read only after the close animation has stopped. Both under-20
			// brackets store the age and ask for payment consent; 20 and over go straight to the
			// quartz shop.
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
				// Ok opens the quartz shop with the stored age; any other button backs out.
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
			if( closeRequest == true )
			{
				Close(true);
			}
			break;
		case 4010:
			if ( m_dialog.dmode == Dialog.Mode.Close )
			{
				// 手前のダイアログに戻る
				m_dialog = Dialog.Open1B("DLG_AP_NO_QUARTZ", "BTN_BUY", false);
				m_Mode = 2000;
			}
			break;
		}
	}
}
