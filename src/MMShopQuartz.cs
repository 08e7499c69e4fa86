/*
 * Runs a quartz shop screen as a per-frame state machine: Update switches on the integer m_Mode,
 * which starts at 0, checks whether the device may buy, fetches the product list from the server,
 * runs the Android billing steps through StoreManager, and then builds the button list and handles
 * clicks. A purchase moves from the server begin call (5750) to the payment dialog (5800), then
 * through the point check and consume steps (5400/5450), and ends in the result dialogs (5900,
 * 6200, 6300). After that, the list is either fetched again or its purchase flags are refreshed.
 * Failures go through retry dialogs (9100, 9200), which resume at the mode stored in m_ReturnSeq.
 * Many modes share the single m_Dialog slot and wait on its state before moving on, while
 * CreateMenu, ReloadMenu and UpdatePurchaseFlag keep m_List in step with StoreManager's
 * saleProductList.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using CommunicationRTD;

using Prime31;


/// <summary>
/// Menu open and close flow, the click state (isClick, lastHitObjName, closeRequest) and BaseUpdate
/// are used below but not declared here; they come through UIMenuCtrl.
/// </summary>
public class MMShopQuartz : UIMenuCtrl {

	/* メニュー関連 */
	// データリスト.
	public UIDraggablePanel		m_DragPanel;		// スクロールメニュー.
	/// <summary>
	/// repositionNow is set after every list rebuild so the grid lays out newly cloned rows that
	/// were placed at a fixed position.
	/// </summary>
	public UIGrid				m_Grid;				// スクロールメニューのGrid.
	/// <summary>
	/// Template row: CreateMenu uses it as the first entry instead of cloning it, which is why
	/// DeleteShopMenu and ReloadMenu never destroy it.
	/// </summary>
	public Transform			m_OriginalButton;	// コピー元ボタン.

	/// <summary>
	/// One entry per shown product; each row's button child is named with the product index plus
	/// one, two digits, which is how a click is mapped back to saleProductList.
	/// </summary>
	public List<ShopQuartz.Quartz>	m_List;				// Quartzsリスト.
	/// <summary>
	/// Single dialog slot shared by the modes; most modes open a new dialog only when this is null
	/// or Deactive, and several wait for Deactive before changing mode.
	/// </summary>
	public Dialog				m_Dialog = null;
	public Dialog				m_RetryDialog = null;
	// ID.
	[SerializeField]
	private int m_requestID;
	// シーケンス.
	private ShopQuartz.E_IOS_SEQ	m_iOSSeq;
	/// <summary>
	/// Chooses which StoreManager coroutine mode 5400 starts and which success flag mode 5450
	/// checks afterwards.
	/// </summary>
	private ShopQuartz.E_IAB_SEQ	m_AndroidSeq;
	private ShopQuartz.E_SEQ_PURCHASE	m_Sequence;
	/// <summary>
	/// Mode 9200 casts this to int and assigns it to m_Mode, so the enum member's numeric value is
	/// the mode it resumes at.
	/// </summary>
	private ShopQuartz.E_SEQ_PURCHASE	m_ReturnSeq;
	// タイマー.
	private float m_PassedTime;
	/// <summary>
	/// Seconds that mode 5450 waits for a billing step; at about 60 frames per second that is
	/// roughly 900 frames before it falls to mode 9100.
	/// </summary>
	private readonly float mc_TimeOutSpan = 15.0f;



	// Noah.危ない報酬付与ダイアログ.
	public bool m_NoahRewardDialog = false;

	// 課金制限用の年齢.
	public static ShopQuartz.E_BUYER_AGE	m_BuyerAge;		// 購入者の年齢.


	// 一覧を再取得する.
	private bool	mb_ReloadList = false;


    /// <summary>
    /// 初期化.
    /// </summary>
    // Use this for initialization
    protected override void Start ()
    {
	// The static m_BuyerAge is set to the under-16 bracket on every Start, so UpdatePurchaseFlag
	// applies PURCHASE_CEILING_UNDER16 unless it is changed later; m_requestID of -1 means no
	// product is selected.
	base.Start();

        // 購入リクエスト初期化.
        m_requestID = -1;

		// 購入者の年齢を設定する.
		m_BuyerAge	= ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;


	}


    /// <summary>
    /// リセット.
    /// </summary>
	public override void Reset()
	{
	    base.Reset();

	    m_MyMode = UIMainMenu.MENU_MODE.SHOP_QUARTZ;
	    m_BackMode = UIMainMenu.MENU_MODE.SHOP_MENU;
	    m_TitleKey = "MT_SHOP_QUARTZ";
	    m_UnderMessageKey = "MS_SHOP_QUARTZ";
	    m_HelpKey = "MH_SHOP_QUARTZ";

	    // The old rows are destroyed here, and m_Mode 0 below makes the next Update start again
	    // from the device check.
	    DeleteShopMenu();
	    m_DragPanel.ResetMomentum();

	    // 危ない報酬付与ダイアログ.
	    m_NoahRewardDialog = false;

	    // モード変更.
		m_Mode = 0;
		// With the list just emptied, mode 5500 must take the CreateMenu path rather than
		// ReloadMenu.
		mb_ReloadList	= false;
	}


    /// <summary>
    /// メニュー削除.
    /// </summary>
	private void DeleteShopMenu()
	{
	    // Destroys every row's GameObject except the template, then empties the list so CreateMenu
	    // can start again from the template as row one.
	    if (m_List != null && m_List.Count > 0) {
			for(int i=0; i<m_List.Count; i++){
				if (m_OriginalButton != m_List[i].m_Transform) {
					GameObject.Destroy(m_List[i].m_Transform.gameObject);
				}
			}
			m_List.Clear ();
			Util.GcCollect();
	    }

	}


    /// <summary>
    /// 更新.
    /// </summary>
	protected void Update ()
	{
	    // 共通処理.
	    if (BaseUpdate() == false) {
			// When the shared base update reports false, no mode runs this frame.
			return;
	    }


	    // モード分け.
		switch (m_Mode) {
		// Devices that may buy go on to the product list fetch at 5200; others show an error and
		// go back to the shop menu.
		case 0:		// 初期化.
			{
				// 購入できるデバイスかどうか.
				if( IsParchaceEnableDevice() == true ){

					m_Mode = 5200;

				} else {
					// 購入がブロックされているデバイス.
					m_Mode = 9000;
				}
			}
			break;

		case 9000:	// 購入がブロックされているデバイス.
			{
			    // The error dialog is not opened while any menu is still closing.
			    if(UIMenuCtrl.m_CloseMenuCount > 0){
			    	break;
			    }

			    if ( m_Dialog == null ) {

			    	// The template row is hidden so only the dialog shows on an otherwise empty
			    	// screen.
			    	m_OriginalButton.gameObject.SetActive(false);

			    	m_Dialog = Dialog.Open1B( "DLG_ERR_PLA", "BTN_OK", true );

			    	Open ();

			    } else if ( m_Dialog.dmode == Dialog.Mode.Deactive ) {

			    	// 一つ前のメニューへ戻る.
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SHOP_MENU, true );

					// ダイアログを空にしておく(重要).
					m_Dialog = null;
			    	WaitClose();
			    }
			}
			break;

		case 5200:		// 商品一覧取得.
			{
				// Starts the server request; m_Mode++ moves to 5201, which polls ComManager.IsEnd
				// for the result.
				StartCoroutine( Singleton<ComManager>.Instance.GetProductList() );
				m_Mode++;
			}
			break;

		case 5201:		// 商品一覧取得待ち.
			{
				if ( ComManager.IsEnd() == true ) {
					// OK starts the Android billing chain at INIT; PURCHASE_STOP shows the stop
					// message in 9300; any other code shows a retry dialog.
					switch ( ComManager.m_LastError ) {
						case CommunicationRTD.PROC_CODE.OK:
							// 課金初期化へ.
							m_AndroidSeq = ShopQuartz.E_IAB_SEQ.INIT;
							m_Mode = 5400;
							break;

						case CommunicationRTD.PROC_CODE.PURCHASE_STOP:
							// 購入が許可されていない.
							m_Mode = 9300;
							break;

						default:
							m_Dialog = Dialog.Open1B( "ER_RETRY", "BTN_OK", true );
							m_ReturnSeq = ShopQuartz.E_SEQ_PURCHASE.GET_PRODUCT;
							// Mode 9200 waits for this one retry dialog to close, then fetches
							// the product list again from GET_PRODUCT.
							m_Mode = 9200;
							break;
					}
				}
			}
			break;

		case 5300:		// [iOS] 初期化.
			{
				// INIT asks StoreManager for product data only if not yet loaded and lets
				// WaitProductList show and clear the connecting dialog. GET_PRODUCT then either
				// loops back to INIT through a reconnect dialog when isRoadFinish is false, or
				// moves to 5500 once no dialog is showing.
				switch ( m_iOSSeq ) {
				    case ShopQuartz.E_IOS_SEQ.INIT:
						// 購入商品取得.
						{
							// 商品取得していなかったら.
							if( Singleton<StoreManager>.Instance.isProductLoadFinish == false ){
								// StroeManagerで商品取得する.
								Singleton<StoreManager>.Instance.GetProductData();
								StartCoroutine( WaitProductList() );
							}
						}

						// 次のシーケンス.
						m_iOSSeq = ShopQuartz.E_IOS_SEQ.GET_PRODUCT;
						break;

		    		case ShopQuartz.E_IOS_SEQ.GET_PRODUCT:
					    if(Singleton<StoreManager>.Instance.isProductLoadFinish == true){
						    if (Singleton<StoreManager>.Instance.isRoadFinish() == false) {
							    if (m_Dialog == null) {
							        m_Dialog = Dialog.Open1B( "ER_RETRY", "BTN_RECON", true );
							    } else if (m_Dialog.dmode == Dialog.Mode.Deactive) {
							        m_Dialog = null;
								m_iOSSeq = ShopQuartz.E_IOS_SEQ.INIT;
							    }	
							} else if (m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive) {
							    // 画面を構成する.
							    m_Dialog = null;
							    m_Mode       = 5500;
							    // ヘッダー情報更新.
							    MainMenu.Instance.m_PanelHeader.SendMessage("UpdateSoulStone");
							}
						}
						break;
				}
			}
			break;

		case 5400:		// [Android] 初期化.
			{
				// The timer is reset each time a step starts, so the 15-second limit in 5450
				// applies to each step separately.
				m_PassedTime = 0f;
				m_Mode = 5450;

				// Each sequence value starts at most one StoreManager coroutine; 5450 then waits
				// for isConnecting_IAB to clear and checks that step's result flag.
				switch ( m_AndroidSeq ) {
					case ShopQuartz.E_IAB_SEQ.INIT:
						// 初期化.
						StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_Init() );
						break;

					case ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
					case ShopQuartz.E_IAB_SEQ.POINT_CHECK:
						// 商品情報取得.
						StartCoroutine( Singleton<StoreManager>.Instance.Coroutine_GetProduct() );
						break;

					case ShopQuartz.E_IAB_SEQ.POINT_BILL:
						{
							// 未消費データを取得.
							var purchase = Singleton<StoreManager>.Instance.GetWaitPurchase(StoreManager.signature);

							if( purchase != null ){
				
								// 復元.
								StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_ConsumeProduct(purchase) );
							}
						}
						break;

					// Consumes one pending purchase per pass. On success, 5450 sends the sequence
					// back here, so it repeats until GetWaitConsumeProduct returns null and the
					// menu is built at 5500.
					case ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
						{
							// 未消費データを取得.
							var purchase = Singleton<StoreManager>.Instance.GetWaitConsumeProduct();

							if( purchase != null ){
				
								// 復元.
								StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_ConsumeProduct(purchase) );

							} else {

								m_Mode	= 5500;
								if (m_Dialog != null) {
									m_Dialog.Close ();
								}
								// ヘッダー情報更新.
								MainMenu.Instance.m_PanelHeader.SendMessage("UpdateSoulStone");
							}
						}
						break;
				}
			}
			break;
		// Mode 9100 with return PURCHASE_AND_BEG is set first as the failure route; a step whose
		// success flag is true overwrites it. Normal chain: INIT, GET_PRODUCT, RESTORE_BILL until
		// empty, menu; after a payment: POINT_CHECK, POINT_BILL, then 5900.
		case 5450:		// [Android] 次のシーケンスを待つ.
			{
				// 通信状態確認.
				if (Singleton<StoreManager>.Instance.isConnecting_IAB == false) {
					// 失敗ダイアログ.
					m_Mode   = 9100;
					m_ReturnSeq = ShopQuartz.E_SEQ_PURCHASE.PURCHASE_AND_BEG;

					// 失敗判定.
					switch ( m_AndroidSeq ) {
						case ShopQuartz.E_IAB_SEQ.INIT:		// [Android] 初期化.
							if (Singleton<StoreManager>.Instance.isInitSuccess == true) {
								// 次の工程へ.
								m_Mode = 5400;
								m_AndroidSeq = ShopQuartz.E_IAB_SEQ.GET_PRODUCT;
							}
							break;

						case ShopQuartz.E_IAB_SEQ.GET_PRODUCT:	// [Android] BILLアイテム一覧取得.
							if (Singleton<StoreManager>.Instance.isSkuCheckSuccess == true) {
								// 次の工程へ.
								m_Mode = 5400;
								m_AndroidSeq = ShopQuartz.E_IAB_SEQ.RESTORE_BILL;

								// ダイアログを消す.
								{
									if ( m_Dialog != null ){
										m_Dialog.Close ();
									}
								}
							}
							break;

						case ShopQuartz.E_IAB_SEQ.POINT_CHECK:	// [Android] サイトアイテム一覧取得.
							if (Singleton<StoreManager>.Instance.isSkuCheckSuccess == true) {
								// 次の工程へ.
								m_Mode = 5400;
								m_AndroidSeq = ShopQuartz.E_IAB_SEQ.POINT_BILL;
							}
							break;

						case ShopQuartz.E_IAB_SEQ.POINT_BILL:	// [Android] サイトID取得.
							if (Singleton<StoreManager>.Instance.isConsumeSuccess == true) {
								m_Mode = 5900;
							} else {
								// リトライ.
								m_AndroidSeq = ShopQuartz.E_IAB_SEQ.POINT_BILL;
							}
							break;

						case ShopQuartz.E_IAB_SEQ.RESTORE_BILL:	// [Android] 消費処理.
							if (Singleton<StoreManager>.Instance.isConsumeSuccess == true) {
								// 次の工程へ進む.
								m_Mode = 5400;
								m_AndroidSeq = ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
							} else {
								// リトライ.
								m_AndroidSeq = ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
							}
							break;
					}
				}
				else{
					// The step is still connecting, so time accumulates; a timeout goes to 9100
					// without setting m_ReturnSeq, so 9200 resumes at whatever value it last held.
					m_PassedTime += Time.deltaTime;
					if( m_PassedTime > mc_TimeOutSpan ){
						m_PassedTime = 0.0f;

						m_Mode = 9100;
					}
				}
			}
			break;

		// メニュー生成.
		case 5500:
			{
				// The reload path keeps existing rows and re-initialises them; otherwise the rows
				// are built from the template and the menu opens, and 5600 waits for the open to
				// finish.
				if ( m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive ) {

					// 購入一覧再取得.
					if( mb_ReloadList == true )
					{
						mb_ReloadList	= false;
						ReloadMenu();
					} else {
					    CreateMenu();
					    Open ();
					}

				    m_Mode = 5600;
				}
			}
			break;
	    case 5600:
			{
			    // 開く処理中はクリック処理をしない.
			    if(openRequest == true ){
				break;
			    }

			    // メニュー操作可能.
			    menuActive = true;

			    // 開き終わる.
			    m_Mode = 5700;
			}
		break;
	    case 5700:
		{
	            // 危ない通知受け取ってたらチェック
	            CheckNoahReword();

		    // クリックした.
		    if(isClick == true){
				// Button children are named "01", "02" and so on, so "03" gives index 2 into
				// saleProductList; a name giving a negative index only resets the buttons.
				m_requestID = int.Parse(lastHitObjName) - 1;

				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

				if (m_requestID < 0) {
					// ボタン表示をもとに戻す.
					ResetButton();

					break;
				}
				//購入上限商品は購入できない
				for( int i = 0; i < m_List.Count; i++ )
				{
					// The clicked row is found by its parent name; m_Purchase is false when
					// UpdatePurchaseFlag found the price would pass the age ceiling, which leads
					// to mode 9500.
					string itemName = "ShopItem_" + lastHitObjName;
					if( itemName.Equals(m_List[i].m_Transform.name) )
					{
						if( m_List[i].m_Purchase == false )
						{
							m_Dialog = Dialog.Open1B( "DLG_PURCHASE_CEILING_OVER", "BTN_TOP", true );
							
							// ボタン表示をもとに戻す.
							ResetButton();

							// クリック処理をさせない.
							m_Mode = 9500;
						}

						break;
					}
				}

				// Stops here only on the ceiling path, so the collider disable below is skipped
				// and 9500 can return straight to 5700.
				if( m_Mode == 9500 && m_Dialog != null  )
				{
					break;
				}


				// 通信待機中で無い.
				if (Singleton<StoreManager>.Instance.isConnecting == false) {
					// Adds the product's quartz count to the player's paid total. With a total of
					// 900, a product of 100 and a limit of 999, 1000 exceeds the limit, so the
					// limit dialog opens and mode 6200 waits for it.
					int paidPoint = ClientData.m_ComPlayerData.total_paid_point +  ClientData.GetQuartzNum(m_requestID);
					if( paidPoint > GlobalDefines.PaidPointLimit )
					{
						m_Dialog = Dialog.Open1B( "DLG_LIMIT_STONE", "BTN_TOP", true );
						// ボタン表示をもとに戻す.
						ResetButton();

						m_Mode = 6200;
					}
					else
					{
						// 通信ダイアログ表示.
						m_Dialog = Dialog.OpenConnecting ();

						// 購入処理開始.
						ProductData product = Singleton<StoreManager>.Instance.saleProductList[m_requestID];
						// m_requestID indexes saleProductList directly, relying on row names
						// carrying the product index.
						StartCoroutine( Singleton<ComManager>.Instance.GooglePlayBillBegin(product) );

						// 次のシーケンスへ.
						m_Mode = 5750;
					}
				}

				// 全ボタンのクリックを無効にする.
				SetChildColliderEnable(false);
	    	}
		    // 閉じる.
		    else if(closeRequest == true){
			// 共通動作なのでフラグ消すのを頼んでおく.
			MainMenu.Instance.m_BackQuest = false;

		    	// m_BackQuest is cleared first so that closing here does not route back to the
		    	// previous quest screen.
		    	Close( true );
		    }
		    else{
			// ボタンがリクエストを送っていたら一覧をリロードして最新の商品購入数を反映
			for(int i=0; i<m_List.Count; ++i)
			{
				// Any row asking for a reload sends the menu back to the fetch at 5200 with
				// mb_ReloadList set, so 5500 reuses the existing rows through ReloadMenu.
				if(m_List[i].m_BtnObj.requestReload == true)
				{
					Debug.LogWarning(">Reload ItemList...");
					mb_ReloadList	= true;
					m_Mode	= 5200;
					break;
				}
			}
		     }
		}
		break;
		// The server must approve the purchase before the store payment dialog opens for
		// m_requestID.
		case 5750:		// 購入開始.
			{
				// 購入結果が来ているかどうか.
				if ( ComManager.IsEnd() == true ) {

					// 購入認証完了判定.
					if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK ) {

						// ダイアログ開く.
						Singleton<StoreManager>.Instance.OpenPaymentDialog( m_requestID, 1 );

						// 次のシーケンスへ.
						m_Mode = 5800;
					}
					// 失敗.
					else {

						// 通信ダイアログは消しておく.
						if ( m_Dialog != null ) {
							m_Dialog.Close ();
						}

						// 詳細内容を使って、エラー表示を出す。
						string messageDetail = null;
						// The four listed codes get a formatted message that includes the code
						// number; any other code opens a generic dialog here and leaves
						// messageDetail null, so only one dialog opens.
						switch( ComManager.m_LastError ) {

							case CommunicationRTD.PROC_CODE.INVALID_PURCHASE:		// 利用できない購入。
								messageDetail = string.Format( GameText.Get("DLG_ERR_CANCEL"), (int)CommunicationRTD.PROC_CODE.INVALID_PURCHASE );
								break;

							case CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT:		// 異なる商品での購入。
								messageDetail = string.Format( GameText.Get("DLG_ERR_CANCEL"), (int)CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT );
								break;

							case CommunicationRTD.PROC_CODE.PURCHASE_OUT_OF_PERIOD:	// 購入可能期間外。
								messageDetail = string.Format( GameText.Get("DLG_ERR_OUT_OF_PERIOD"), (int)CommunicationRTD.PROC_CODE.PURCHASE_OUT_OF_PERIOD );
								break;

							case CommunicationRTD.PROC_CODE.PURCHASE_OVER_LIMIT:		// 購入上限。
								messageDetail = string.Format( GameText.Get("DLG_ERR_OVER_LIMIT"), (int)CommunicationRTD.PROC_CODE.PURCHASE_OVER_LIMIT );
								break;
							default:
								m_Dialog = Dialog.Open1B( "ER_NG_USER", "BTN_OK", true );
								break;
						}

						// ダイアログ(詳細なエラー)。
						if ( string.IsNullOrEmpty(messageDetail) == false ) {
							m_Dialog = Dialog.Open1B_Direct( messageDetail, "BTN_TOP", true );
						}

						// シーケンスを次に。
						m_Mode = 6200;
					}
				}
			}
			break;
		// While StoreManager is connecting, a connecting dialog is kept open. On success the flow
		// goes to the Android POINT_CHECK step; otherwise the purchase is cancelled on the server
		// and 6000 waits for that to finish.
		case 5800:		// ポイント消費のGoogle課金処理.
			{
				// 通信中かどうか.
				if (Singleton<StoreManager>.Instance.isConnecting == false) {

					// 支払い成功.
					if( Singleton<StoreManager>.Instance.paymentSuccess == true ){
						// 支払い認証終了処理を行い、支払い認証可能フラグをおろす.
						Singleton<StoreManager>.Instance.PaymentBeginEnd();

						// GooglePlayBillに処理を移行する.
						{
							// モード変更.
							m_Mode	= 5400;

							// 次のシーケンスへ.
							m_AndroidSeq = ShopQuartz.E_IAB_SEQ.POINT_CHECK;
						}
					} else {

						// 二重決済となったので、決済をキャンセルする処理を行う.
						StartCoroutine (Singleton<ComManager>.Instance.PurchaseCancel ());

						// 次の工程.
						m_Mode = 6000;
					}
				} else {

					// ダイアログが無ければ接続中ダイアログを開く.
					if( m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive ){
						m_Dialog = Dialog.OpenConnecting();
					}
				}
			}
			break;

		// Reached from 5450 once the POINT_BILL consume succeeds; the message shows paid plus free
		// quartz for the product, and the receipt data is cleared after the server call ends.
		case 5900:		// ポイント消費のGoogle課金の結果確認.
			{
				// 通信完了待機.
				if( ComManager.IsEnd() == true ){

					// 全体の処理待機ダイアログを消しておく.
					if( m_Dialog != null ){
						m_Dialog.Close ();
					}

					// ヘッダー情報更新.
					MainMenu.Instance.m_PanelHeader.SendMessage("UpdateSoulStone");

					// 領収書の情報を消去.
					StoreManager.ClearReceiptData();

					// ダイアログ.
					string str = string.Format( GameText.Get("DLG_BOUGHT_STONE"), ClientData.GetQuartzNum(m_requestID)+ClientData.GetFreeQuartzNum(m_requestID));
					m_Dialog = Dialog.Open1B_Direct( str, "BTN_OK", true );

					// 次へ.
					m_Mode   = 6200;
				}
			}
			break;
		// After a cancelled payment, the menu returns to 5700 with buttons re-enabled and no
		// message dialog.
		case 6000:		// メニューへ戻る.
			{
				// 通信完了待機.
				if( ComManager.IsEnd() == true ){

					// 全体の処理待機ダイアログを消しておく.
					if( m_Dialog != null ){
						m_Dialog.Close ();
					}

					// 作り変えた画面を構成するモードに変える.
					m_Mode   = 5700;

					// 全ボタンのクリックを有効にする.
					SetChildColliderEnable(true);

					// ボタン表示をもとに戻す.
					ResetButton();
				}
			}
			break;

		// Every path into 6200 opens m_Dialog first (limit dialog, purchase error, or purchase
		// result); both Ok and Cancel are handled the same way.
		case 6200:		// ダイアログ待機.
			{
				// ダイアログリザルト確認.
				if(m_Dialog.button == DlgButton.Ok
				|| m_Dialog.button == DlgButton.Cancel ){

					// 全ボタンのクリックを有効にする.
					SetChildColliderEnable(true);

					// ボタン表示をもとに戻す.
					ResetButton();

					// 次へ.
					m_Mode = 6300;
				}
			}
			break;
		case 6300:		// ダイアログ確認.
			{
				// Once the dialog is gone, either the flow returns to the SHOP_AP menu, or it uses
				// the product's always_buy value: 0 fetches the list again, and any other value
				// only refreshes the purchase flags and returns to 5700.
				if( m_Dialog.dmode == Dialog.Mode.Deactive ){

					// ダイアログ空っぽ.
					m_Dialog = null;

					// 魔法陣フラグが建っていたら.
					if( MainMenu.Instance.m_BackQuest == true ){

						// 魔法陣に戻る.
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SHOP_AP;
						MainMenu.Instance.MenuBack();

						// 次へ.
						m_Mode = 6400;
					}
					// 魔法陣フラグ建ってなければ通常処理.
					else {


						ProductData product = Singleton<StoreManager>.Instance.saleProductList[m_requestID];

						// 毎回購入できる商品であれば、商品一覧を再度取得する
						if( product.always_buy == 0 )
						{
							// 購入一覧再取得.
							mb_ReloadList	= true;
							m_Mode	= 5200;					
						}
						else	// 時限消耗品ならばそのまま続行
						{
							// 上限に違反している商品の購入は制限する
							UpdatePurchaseFlag();

						    // 全ボタンのクリックを有効にする.
						    SetChildColliderEnable(true);

							m_Mode	= 5700;

						}
					}
				}
			}
			break;

		case 6400:		// ダイアログ待機.
			{
				// Once the menu has been sent back, this mode only waits for a close request.
				if ( closeRequest ) {
					Close( true );
				}
			}
			break;
		// Any dialog still open, usually the connecting one, is closed before the retry dialog
		// opens.
		case 9100:		// 通信失敗ダイアログ確認.
			{
				// 通信ダイアログが出ていたら消す.
				if (m_Dialog != null) {
					m_Dialog.Close ();
				}

				// 失敗ダイアログ.
				m_Dialog = Dialog.Open1B( "ER_RETRY", "BTN_OK", true );

				// 次へ.
				m_Mode = 9200;
			}
			break;

		// After the retry dialog closes, a connecting dialog opens and the state machine jumps to
		// the mode stored in m_ReturnSeq.
		case 9200:		// ダイアログ確認.
			{
				// ダイアログ押された.
				if( m_Dialog.dmode == Dialog.Mode.Deactive ){

					// ダイアログ再起動.
					m_Dialog = Dialog.OpenConnecting();

					// 別シーケンスへ.
					m_Mode = (int)m_ReturnSeq;
				}
			}
			break;
		case 9300:								// 購入が許可されていない
			{
				// A server error message takes priority over the default PURCHASE_STOP text; after
				// the dialog closes, the menu goes back to the shop menu.
				if( m_Dialog == null )
				{
					// 通信エラーが返ってきていれば、そちらの文言を優先させて表示する
					string str = GlobalDefines.PURCHASE_STOP;
					if( !String.IsNullOrEmpty( ComManager.m_ErrorMsg ) ) str = ComManager.m_ErrorMsg;

					// ダイアログ.
					m_Dialog = Dialog.Open1B_Direct( str, "BTN_TOP", true );
				}
				else if( m_Dialog.dmode == Dialog.Mode.Deactive )
				{
					m_Dialog = null;
					
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SHOP_MENU, true );
					Close( false );
				}
				
			}
			break;
		case 9500:		// 購入上限チェックで引っかかった場合
			{
				// Buttons were not disabled on the ceiling path, so only the button display is
				// reset before accepting clicks again.
				if( m_Dialog.dmode == Dialog.Mode.Deactive ){

					// ダイアログ空っぽ.
					m_Dialog = null;

					// ボタン表示をもとに戻す.
					ResetButton();

					m_Mode = 5700;
				}
			}
			break;
		}
	}

	// ----------------------------------------
	// メニュー再生成.
	// ----------------------------------------
	private void ReloadMenu()
	{
		// Resizes m_List to match saleProductList: missing slots are padded with null and then
		// filled by cloning, and extra rows are destroyed (the template excepted). For example, 5
		// rows and 3 products destroy rows 3 and 4.
		if ( m_List == null ) {
			m_List = new List<ShopQuartz.Quartz>( 16 );
		}
		// 商品データがある場合、商品の数を取得する.
		if ( Singleton<StoreManager>.Instance != null ) { // Debug
				
		int count = Singleton<StoreManager>.Instance.saleProductList.Count;

		// 数が足りない.
		if( count > m_List.Count )
		{
		    for( int i = m_List.Count; i < count; i++)
		    	m_List.Add( null );
		}
		// 数が多い.
		else if( count < m_List.Count )
		{
		    // Rows are collected first and removed afterwards, because removing from m_List inside
		    // the index loop would shift the entries being walked.
		    List<ShopQuartz.Quartz> t_GarbageList = new List<ShopQuartz.Quartz>();
		    for( int i = count; i < m_List.Count; i++ )
		    {
				if ( m_OriginalButton != m_List[i].m_Transform ) {
					GameObject.Destroy(m_List[i].m_Transform.gameObject);
				}

		    	t_GarbageList.Add(m_List[i]);
		    }
	    
		    for( int i = 0; i < t_GarbageList.Count; i++ )
		    {
			m_List.Remove( t_GarbageList[i] );
		    }
		    t_GarbageList.Clear();
		}

		// それぞれ初期化する.
		// 現状、Reshapedに対応できてないから敢えてFullでReload
		for( int i = 0; i < m_List.Count; i++ )
		{
			ProductData	product	= Singleton<StoreManager>.Instance.saleProductList[i];

			// 新規生成.
			if ( m_List[i] == null ) {
				// New clones start at the panel origin; the grid reposition requested below places
				// them.
				Transform trans = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				trans.parent = m_DragPanel.transform;
				trans.localPosition = Vector3.zero;
				trans.localScale = Vector3.one;
				// By this point the template's "Button" child has been renamed "01", so clones of
				// it are searched for "01"; row index 4 becomes "05" and "ShopItem_05".
				Transform childTrans = trans.FindChild ( i==0 ? "Button" :"01" ) as Transform;
				if ( childTrans != null ) {
					childTrans.name = string.Format("{0:00}",(i+1));
					trans.name = "ShopItem_" + childTrans.name;
				} else {
					Debug.LogWarning(">Button is nothing.");
				}
				
				{
					m_List[i]= new ShopQuartz.Quartz();
					m_List[i].m_Transform = trans;
					m_List[i].m_BtnObj = trans.GetComponent<BtnShopProduct>();
					m_List[i].m_Purchase = true;
				}
			}
			// 再設定.
			m_List[i].m_BtnObj.Init( product );
			// The price text is parsed as an int and kept for the ceiling comparison in
			// UpdatePurchaseFlag.
			m_List[i].m_PriceTemp = int.Parse( m_List[i].m_BtnObj.strPrice );	// Debug.
		    }

		    // リポジショニング要求のフラグを立てる.
		    m_Grid.repositionNow = true;

			// Flags are refreshed only after every row has its new price.
			UpdatePurchaseFlag();

		}
	}


	/**
	 * メニュー生成.
	 */
	private void CreateMenu()
	{
	    if ( m_List == null ) {
			m_List = new List<ShopQuartz.Quartz>( 16 );
	    }

	    // 商品データがある場合、商品の数を取得する.
	    if ( Singleton<StoreManager>.Instance != null ) { // Debug
			// Products past saleProductList or without a store title get no row; names still use
			// the product index i, so a click on "04" maps to product 3 even if an earlier product
			// was skipped.
			int t_num = Singleton<StoreManager>.Instance.GetProductCount();

			for( int i = 0; i < t_num; i++ )
			{
				if( i >= Singleton<StoreManager>.Instance.saleProductList.Count ) continue;

				 ProductData product = Singleton<StoreManager>.Instance.saleProductList[i];

				string title = Singleton<StoreManager>.Instance.GetProductTitle( product.product_id );
				if ( title == null ) {
					continue;
				}

				// ボタン複製.
				Transform trans;
				// The first row created uses the template itself; later rows are clones placed at
				// the template's position.
				if ( m_List.Count == 0 ) {		// 自身.
					trans = m_OriginalButton;
				} else {			// 複製.
					trans = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
					trans.parent = m_DragPanel.transform;
					trans.localPosition = m_OriginalButton.transform.localPosition;
					trans.localScale = Vector3.one;
				}

				// オブジェクト名変更.
				Transform childTrans = trans.FindChild ( i==0 ? "Button" :"01" );
				if ( childTrans != null ) {
					childTrans.name = string.Format( "{0:00}",(i+1) );
					trans.name = "ShopItem_" + childTrans.name;
				}

				// データ設定.
				{
					BtnShopProduct shopProduct = trans.GetComponent<BtnShopProduct>();
					shopProduct.Init( product );

					ShopQuartz.Quartz listItem = new ShopQuartz.Quartz();
					listItem.m_Transform = trans;
					listItem.m_BtnObj = shopProduct;
					listItem.m_Purchase = true;
					listItem.m_PriceTemp = int.Parse( shopProduct.strPrice );

					m_List.Add( listItem );
				}
			}
		} else {
			// 仮メニュー生成.
		    for(int i=0; i< 5; ++i)
		    {
				Transform trans;
				if(m_List.Count == 0){
					trans = m_OriginalButton;
				}
				else{

					trans = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
					// Sample clones are parented to the template's parent rather than to the drag
					// panel.
					trans.parent = m_OriginalButton.parent;
					trans.localPosition = Vector3.zero;
					trans.localScale = Vector3.one;
				}

				// item01という名称にして本来は識別できてるが紛らわしいので.
				trans.SendMessage("SetName","ITEM_"+(i+1));
				int workPrice = 85 * ( i + 1 );
				trans.SendMessage("SetPrice",workPrice.ToString());
				trans.SendMessage("SetDescription","This is SampleItem.");

				Transform child = trans.FindChild ( i==0 ? "Button" :"01" ) as Transform;
				if ( child != null ) {
					child.name = string.Format("{0:00}",(i+1));
					trans.name = "ShopItem_" + child.name;
				}

				ShopQuartz.Quartz listItem = new ShopQuartz.Quartz();
				listItem.m_Transform	= trans;
				m_List.Add(listItem);
		    }
	}

	// リポジショニング要求のフラグを立てる.
	m_Grid.repositionNow = true;

	    UpdatePurchaseFlag();
    }


    //------------------------------------------------------------
    /**
     * @brief	購入可能フラグの更新をする
     */
    //------------------------------------------------------------
    public void UpdatePurchaseFlag()
    {
	// 年齢から定められた支払い上限.
	// 支払い上限にギリギリで開くと、フォーカス飛ばして上限を上回って支払いが発生してしまう。
	// それを対策して、ちょっと下げてあるので注意。
	int limit = -1;
	// Only the two age brackets set a ceiling; any other bracket leaves -1, which lets every row
	// be bought.
	if ( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER ) {
	    limit = GlobalDefines.PURCHASE_CEILING_UNDER16;
	} else if ( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19 ) {
	    limit = GlobalDefines.PURCHASE_CEILING_FROM_16_DURING_19;
	}

    	// プレイヤーの仮想通貨支払いが上限を超えるか調べる
				if( m_List != null )
				{
					if(m_List.Count > 0)
					{
						for(int i=0; i<m_List.Count; ++i)
						{
							if( m_List[i] != null )
							{
								// 制限上限が定められていない場合、または金額が負の場合、購入可能
								if ( limit == -1 || m_List[i].m_PriceTemp < 0 )
								{
									m_List[i].SetPurchaseFlag(true);
								}
								// プレイヤー課金総額に対し、対象製品の課金額を加味し、それが上限を超えるようだったら
								else if ( ClientData.m_ComPlayerData.payment_total + m_List[i].m_PriceTemp > limit )
								{
					    			m_List[i].SetPurchaseFlag(false);
					    		} else {
									m_List[i].SetPurchaseFlag(true);
								}
							}
						}
					}
				}
			}

	// 商品情報を取得するために待つだけ.
	private IEnumerator WaitProductList() {
		// 通信ダイアログ表示.
		if( m_Dialog == null ){
			// Polls every 0.016 seconds until StoreManager reports the data has arrived, then
			// closes the dialog and waits for it to deactivate before clearing the slot that mode
			// 5300 checks.
			m_Dialog = Dialog.OpenConnecting ();
		}

		// 商品一覧の取得終了.
		while ( Singleton<StoreManager>.Instance.mb_GetProductData == false ) {
			yield return new WaitForSeconds(0.016f);
		}

		m_Dialog.Close ();

		// 完了待ち.
		while (m_Dialog.dmode != Dialog.Mode.Deactive) {
			yield return new WaitForSeconds(0.016f);
		}
		
		// ダイアログ空っぽ.
		m_Dialog = null;
	}

    //----------------------------------------------------------
    /**
     * @brief	Noahオファーウォールへの誘導ボタンが押された
     */
    //----------------------------------------------------------
    void OnClickNoahOffer()
    {
    }

    //--------------------------------------------------------------
    /**
     * @brief	Noahからのアイテム取得判定を受け取っていればそれを消費
     */
    //--------------------------------------------------------------
    void CheckNoahReword()
    {
        // NOAHに関しては危ない処理になるので停止
        return;
    }


    void OnApplicationPause( bool flag )
    {
	if( flag == false )
	{
	}
    }

    /// <summary>
    /// 購入が可能なデバイスかどうか
    /// </summary>
    public static bool IsParchaceEnableDevice()
    {
	// Mode 0 calls this to choose between the product fetch and the blocked-device dialog.
	return DeviceUtil.CanPurchaseDevice();
    }
}
