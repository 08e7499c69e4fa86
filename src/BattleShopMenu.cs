/*
 * Runs a shop screen as a per-frame state machine in Update, keyed on m_Mode. It moves through an
 * age question, an optional consent dialog for minors, a device check, a product-list fetch, store
 * billing setup and the restoring of pending purchases, then shows the list and handles a
 * purchase. Most states share m_Dialog: they open a dialog when it is null and advance once its
 * dmode reaches Wait. Button presses arrive through PushButton and PushBackButton as flags that
 * only state 5700 reads. CreateMenu and ReloadMenu build rows from StoreManager.saleProductList,
 * and UpdatePurchaseFlag marks which rows the age-based price ceiling still allows. Reset tears
 * the rows and the dialog down before the object is deactivated.
 */
using System;
using System.Collections;

using UnityEngine;
using CommunicationRTD;

public class BattleShopMenu : MonoBehaviour
{
	/// <summary>
	/// Set by PushButton from the pressed object. State 5700 parses lastHitObjName as an integer to
	/// pick the product, and ResetButton clears all four fields.
	/// </summary>
	[HideInInspector]
	public string lastHitObjName;
	[HideInInspector]
	public string lastHitParentObjName;
	[HideInInspector]
	public GameObject lastHitGO;
	[HideInInspector]
	public GameObject lastHitParentGO;

	/// <summary>
	/// isClick is set by PushButton and isClickBack by PushBackButton. Only state 5700 acts on
	/// them, and state 5500 clears both before the list goes live.
	/// </summary>
	[HideInInspector]
	public bool isClick;
	[HideInInspector]
	public bool isClickBack;

	public GameObject menuTitle;
	
	/// <summary>
	/// Template row: it serves as the first row itself and is cloned for the rest, so Reset and
	/// ReloadMenu destroy only the clones.
	/// </summary>
	public Transform m_OriginalButton;
	/// <summary>
	/// One entry per shown product, in saleProductList order. Entry i matches product i and a
	/// button named i+1, zero-padded to three digits.
	/// </summary>
	public System.Collections.Generic.List<ShopQuartz.Quartz> m_List;
	public UIGrid m_Grid;	// Position is adjusted by grid.
	/// <summary>
	/// Seconds spent waiting in state 5450. Once this passes mc_TimeOutSpan (15) the machine goes
	/// to error state 9100.
	/// </summary>
	float m_PassedTime = 0f;
	readonly float mc_TimeOutSpan =	15f;
	
	
	/// <summary>
	/// Zero-based index into saleProductList of the product being bought. It is taken from the
	/// button name minus one, so "007" gives 6.
	/// </summary>
	[SerializeField] private int m_requestID =	0;							// Request ID.
	[SerializeField] private UIPanel m_MainPanel;							// Main panel.

	/// <summary>
	/// Current state for the switch in Update. Reset sets it to 0, and a value with no matching
	/// case does nothing.
	/// </summary>
	private int m_Mode;														// Mode.
	public Dialog m_Dialog;
	/// <summary>
	/// m_iOS_Seq drives the steps of state 5300. m_AndroidSeq chooses which StoreManager coroutine
	/// state 5400 starts and how state 5450 reads its outcome.
	/// </summary>
	private ShopQuartz.E_IOS_SEQ m_iOS_Seq;									// Inapp sequence for iOS.
	private ShopQuartz.E_IAB_SEQ m_AndroidSeq;								// Java sequence for Android.
	/// <summary>
	/// Static, so the age answer is shared by every instance, and Reset leaves it as it is.
	/// UpdatePurchaseFlag reads it to choose the price ceiling.
	/// </summary>
	private static ShopQuartz.E_BUYER_AGE m_BuyerAge;						// buyer's age.
	private int m_ReturnSequence =	0;										// return sequence.
	[SerializeField] private Renderer m_ScreenCurtain;						// screen curtain.
	[SerializeField] private UIScrollBar m_ScrollBar;						// ScrollBar.
	[SerializeField] private UIPanel m_ScrollPanel;							// ScrollPanel.
	[SerializeField] private UIDraggablePanel m_DraggableList;				// DraggabkePanel.
	/// <summary>
	/// When set, state 5500 calls ReloadMenu to refresh the existing rows instead of CreateMenu,
	/// and clears the flag.
	/// </summary>
	private bool mb_ReloadList = false;										// force reload shop list.

	/// <summary>
	/// Runs only when SystemUtility.is_iPhone5_Display is true. It raises this object and enlarges
	/// the list clip area, collider, scroll bar and curtain by fixed amounts, then refits the list.
	/// </summary>
	public void Start()
	{
		if( SystemUtility.is_iPhone5_Display() )
		{
			// ShopCamera offset.
			Vector3 cameraPos = base.gameObject.transform.localPosition;
			cameraPos.y	+= 26.099998f;
			base.gameObject.transform.localPosition = cameraPos;

			// Set scroll panel.
			if( m_DraggableList != null )
			{
				// NGUI clipRange holds the centre in x,y and the size in z,w. Moving y down by 88
				// and adding 114.1 to w grows the clipped region downward.
				Vector4 clipRange =	m_ScrollPanel.clipRange;

				clipRange.y -= 88.0f;
				clipRange.w	+= 114.1f;

				m_ScrollPanel.clipRange =	clipRange;

				// Lowering the collider centre by the same 26.099998 that the object was raised
				// offsets that move. The collider height is set to the new clip height so touches
				// cover the whole visible list.
				BoxCollider col = base.gameObject.GetComponent<BoxCollider>();
				Vector3 v = col.center;
				v.y -= 26.099998f;
				col.center = v;
				v = col.size;
				v.y = clipRange.w;
				col.size = v;

				// The list's parent is raised by 30.95, and the scroll bar below is lowered by the
				// same 30.95.
				cameraPos = m_DraggableList.transform.parent.localPosition;
				cameraPos.y += 30.95f;
				m_DraggableList.transform.parent.localPosition =	cameraPos;
			}

			// Set scroll bar.
			if( m_ScrollBar != null )
			{
				// Background and foreground both grow by the 114.1 added to the clip height, so
				// the bar spans the longer list.
				Vector3 upScale =	Vector3.zero;
				upScale =	m_ScrollBar.background.transform.localScale;
				upScale.y	+= 114.1f;
				m_ScrollBar.background.transform.localScale =	upScale;

				upScale =	m_ScrollBar.foreground.transform.localScale;
				upScale.y	+= 114.1f;
				m_ScrollBar.foreground.transform.localScale =	upScale;

				upScale =	m_ScrollBar.transform.localPosition;
				upScale.y	-= 30.95f;
				m_ScrollBar.transform.localPosition =	upScale;
			}

			// Set black curtain.
			if (m_ScreenCurtain != null)
			{
				Vector3 scale = m_ScreenCurtain.gameObject.transform.localScale;
				scale.y += 176f;
				m_ScreenCurtain.gameObject.transform.localScale = scale;
			}

			// Re-aligns the list contents to the changed clip area.
			m_DraggableList.ResetPosition();
		}
	}

	/// <summary>
	/// Returns the menu to state 0 and its hidden look. It destroys the cloned rows, empties
	/// m_List, closes any dialog, hides the curtain and scroll bar, and drops the reload flag. Each
	/// path in Update that deactivates the object calls this first, so the next activation starts
	/// again at the age question.
	/// </summary>
	public void Reset()
	{
		m_Mode = 0;
		isClick = false;
		isClickBack = false;
		menuTitle.SetActive(false);
		if(  m_List != null && m_List.Count > 0 )
		{
			for( int i=0; i<m_List.Count; ++i )
			{
				// The template row is a scene object that the next build reuses, so only clones
				// are destroyed.
				if( m_OriginalButton != m_List[i].m_Transform )
				{
					Destroy( m_List[i].m_Transform.gameObject );
				}
			}
			m_List.Clear();
		}

		// Nulling m_Dialog after closing it lets state 0 open a fresh age dialog on the next
		// activation.
		if( m_Dialog != null )
		{
			m_Dialog.Close();
			m_Dialog =	null;
		}

		// Before shop menu opened, 
		// Screen curtain is disable.
		m_ScreenCurtain.enabled =	false;
		m_ScrollBar.enabled =		false;
		m_ScrollBar.background.enabled =	false;
		m_ScrollBar.foreground.enabled =	false;
		
		mb_ReloadList =	false;
	}

	/// <summary>
	/// Advances the shop by at most one step per frame. A typical state opens a dialog when
	/// m_Dialog is null, waits until dmode is Wait, meaning the user answered, reads the button and
	/// changes m_Mode.
	/// </summary>
	private void Update()
	{
		switch( m_Mode )
		{
			case 0:
			{
				// State 0 asks for the buyer's age with three answer buttons. The chosen age later
				// sets the purchase ceiling in UpdatePurchaseFlag.
				if( m_Dialog == null )
				{
					menuTitle.SetActive(false);
					string[] strAge =	{ GameText.Get("DLG_AGECOMF_TITLE"), GameText.Get("DLG_AGECOMF_MESSAGE"),
											GameText.Get("DLG_AGECOMF_MES_16UNDER"),
											GameText.Get("DLG_AGECOMF_MES_16-19"),
											GameText.Get("DLG_AGECOMF_MES_20OVER") };
					string[] strAgeNum =	{ GameText.Get("DLG_AGECOMF_BTN_16UNDER"),
											GameText.Get("DLG_AGECOMF_BTN_16-19"),
											GameText.Get("DLG_AGECOMF_BTN_20OVER") };
					m_Dialog = Dialog.OpenAgeComform( strAge, strAgeNum, true );
				}
				else
				{
					if( m_Dialog.dmode == Dialog.Mode.Wait )
					{
						switch( m_Dialog.button )
						{
							case	DlgButton.Button1:		// under 16 years.
							{
								m_BuyerAge =	ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
							}
							break;
							
							case	DlgButton.Button2:		// from 16 during 19.
							{
								m_BuyerAge =	ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
							}
							break;
							
							case	DlgButton.Button3:		// 20 ages or over.
							{
								m_BuyerAge =	ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
							}
							break;
							
							// An unrecognised button counts as 20 or over, which means no price
							// ceiling.
							default:
							{
								Debug.LogWarning(">Push Undefined Button...");
								m_BuyerAge =   ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
							}
							break;
						}
						
						// OK for 20 ages or over.
						if( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE )
						{
							m_Dialog =	null;
							m_Mode +=	2;
						}
						else
						{
							// Minor age conform.
							m_Dialog.UseWall = false;
							m_Dialog =	Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
							++m_Mode;
						}
					
						// Clears any row press made while the dialog was up, so it is not acted on
						// later.
						ResetButton();
					}
					else if( m_Dialog.dmode == Dialog.Mode.Stay && Input.GetKey(KeyCode.Escape) && Input.touchCount == 0)
					{
						this.m_Dialog.CloseRequest();
						this.m_Mode = 4010;
					}
				}
			}
			break;

			// minor or not.
			case	1:
			{
				// State 1: an Ok answer to the consent dialog continues to the device check. Any
				// other answer resets the shop and returns to the previous game screen.
				if( m_Dialog.dmode == Dialog.Mode.Wait )
				{
					if( m_Dialog.button == DlgButton.Ok )		// OK
					{
						m_Dialog = null;
						++m_Mode;
					}
					else		// not.
					{
						Reset();
						GameStatus.Instance.ContinueBack();
						gameObject.SetActive(false);
					}
				}
			}
			break;

			// check parchase enable device.
			case	2:
			{
				// Sends the machine either to the product-list fetch (5200) or to the platform
				// error dialog (9000).
				if( IsParchaceEnableDevice() )
				{
					m_Mode =	5200;
				}
				else
				{
					m_Mode =	9000;
				}
			}
			break;
//--------------------------------------------------------------------
			// for Android.
			case	5200:
			{
				// Starts the product-list request. State 5201 polls ComManager.IsEnd for the
				// result.
				StartCoroutine( ComManager.Instance.GetProductList() );
				++m_Mode;
			}
			break;
			case 5201:
			{
				if (ComManager.IsEnd())
				{
					// On OK, billing setup starts at INIT through state 5400. PURCHASE_STOP goes
					// to 9300. Both return, ending this frame's Update at once. Any other error
					// falls through to a retry dialog, and acknowledging it loops back to 5200.
					switch (ComManager.m_LastError)
					{
						case CommunicationRTD.PROC_CODE.OK:
						{
							m_AndroidSeq = ShopQuartz.E_IAB_SEQ.INIT;
							this.m_Mode = 5400;
						}
						return;

						case CommunicationRTD.PROC_CODE.PURCHASE_STOP:
						{
							this.m_Mode = 9300;
						}
						return;
					}
					if (this.m_Dialog == null)
					{
						this.m_Dialog = Dialog.Open1B("ER_RETRY", "BTN_OK", true);
					}
					else if (this.m_Dialog.dmode == Dialog.Mode.Wait)
					{
						this.m_Dialog = null;
						this.m_Mode = 5200;
					}
				}
				break;
			}
//--------------------------------------------------------------------

//--------------------------------------------------------------------
			case	9000:
			{
				// State 9000: shows the platform error, and after it is acknowledged state 999
				// quits the shop.
				if( m_Dialog == null )
				{
					m_Dialog =			Dialog.Open1B("DLG_ERR_PLA", "BTN_OK", true);
				}
				else
				{
					if( m_Dialog.dmode == Dialog.Mode.Wait )
					{
						m_Dialog =		null;
						m_Mode =		999;
					}
				}
			}
			break;
//--------------------------------------------------------------------
			// for iOS.
			case	5300:
			{
				// In INIT, product data is requested only if it is not loaded yet, with
				// WaitProductList showing a connecting dialog meanwhile. GET_PRODUCT waits for the
				// load, then either offers a reconnect that goes back to INIT or moves on to state
				// 5500.
				switch( m_iOS_Seq )
				{
					case	ShopQuartz.E_IOS_SEQ.INIT:
					{
						if( !Singleton<StoreManager>.Instance.isProductLoadFinish )
						{
							Singleton<StoreManager>.Instance.GetProductData();
							StartCoroutine( WaitProductList() );
						}
						m_iOS_Seq =		ShopQuartz.E_IOS_SEQ.GET_PRODUCT;
					}
					break;
					
					case	ShopQuartz.E_IOS_SEQ.GET_PRODUCT:
					{
						if( !Singleton<StoreManager>.Instance.isProductLoadFinish )
						{
							break;
						}
	
						// Success Inapp nothing.
						if( !Singleton<StoreManager>.Instance.isRoadFinish() )
						{
							if( m_Dialog == null )
							{
								m_Dialog =	Dialog.Open1B("ER_RETRY", "BTN_RECON", true);
							}
							else
							{
								if( m_Dialog.dmode == Dialog.Mode.Wait )		// re connect.
								{
									m_Dialog =		null;
									m_iOS_Seq =		ShopQuartz.E_IOS_SEQ.INIT;
								}
							}
						}
						else
						{
							if( m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Wait )
							{
								m_Dialog =	null;
								m_Mode =	5500;
							}
						}
					}
					break;
				}
			}
			break;
//--------------------------------------------------------------------
			// for Android.
			case	5400:
			{
				// Starts the StoreManager coroutine for the current m_AndroidSeq and resets the
				// timeout. It moves to 5450 to wait, except where POINT_BILL or RESTORE_BILL find
				// no purchase and override m_Mode below.
				m_PassedTime =		0f;
				m_Mode =			5450;
				
				switch( m_AndroidSeq )
				{
					case	ShopQuartz.E_IAB_SEQ.INIT:
					{
						// Init IAB API server.
						StartCoroutine( StoreManager.Instance.Coroutin_Init() );
					}
					break;
					
					case	ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
					case	ShopQuartz.E_IAB_SEQ.POINT_CHECK:
					{
						StartCoroutine( StoreManager.Instance.Coroutine_GetProduct() );
					}
					break;
					
					case	ShopQuartz.E_IAB_SEQ.POINT_BILL:
					{
						// existence of bill check.
						Prime31.GooglePurchase buyData =		StoreManager.Instance.GetWaitPurchase(StoreManager.signature);
						
						if( buyData	!= null )		// There is specified data.
						{
							StartCoroutine( StoreManager.Instance.Coroutin_ConsumeProduct(buyData) );
						}
						else
						{
							m_Mode =				9100;		// dead lock.
						}
					}
					break;
					
					case	ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
					{
						// Consumes leftover purchases one at a time. When none remains, the list
						// is shown through state 5500.
						Prime31.GooglePurchase buyData =		StoreManager.Instance.GetWaitConsumeProduct();
						
						if( buyData	!= null )		// There is specified data.
						{
							StartCoroutine( StoreManager.Instance.Coroutin_ConsumeProduct(buyData) );
						}
						else
						{
							m_Mode =				5500;

							if( this.m_Dialog != null )
							{
								this.m_Dialog.Close();
							}
						}
					}
					break;
				}
			}
			break;
			
			// waiting for results..
			case	5450:
			{
				// When isConnecting_IAB drops, the default outcome is 9100 and each success
				// overrides it. The chains are INIT to GET_PRODUCT to RESTORE_BILL, repeated until
				// empty, then 5500; and after a purchase, POINT_CHECK to POINT_BILL to 5900.
				if( !Singleton<StoreManager>.Instance.isConnecting_IAB )
				{
					m_Mode =		9100;
						
					switch( m_AndroidSeq )
					{
						// Success init google play billing.
						case	ShopQuartz.E_IAB_SEQ.INIT:
						{
							if( StoreManager.Instance.isInitSuccess )
							{
								m_Mode =		5400;
								m_AndroidSeq =	ShopQuartz.E_IAB_SEQ.GET_PRODUCT;
							}
						}
						break;
						
						// Success get shop list.
						case	ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
						{
							if( StoreManager.Instance.isSkuCheckSuccess )
							{
								m_Mode =		5400;
								// restoring buy data.
								m_AndroidSeq =	ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
								if( this.m_Dialog != null )
								{
									this.m_Dialog.Close();
								}
							}
						}
						break;
						
						// Success quartz ID verification.
						case	ShopQuartz.E_IAB_SEQ.POINT_CHECK:
						{
							if( StoreManager.Instance.isSkuCheckSuccess )
							{
								m_Mode =		5400;
								m_AndroidSeq =	ShopQuartz.E_IAB_SEQ.POINT_BILL;
							}
						}
						break;
						
						// Success add quartz.
						case	ShopQuartz.E_IAB_SEQ.POINT_BILL:
						{
							if( StoreManager.Instance.isConsumeSuccess )
							{
								m_Mode =		5900;	// buy all finish (after verification)
							}
							else
							{
								m_AndroidSeq =		ShopQuartz.E_IAB_SEQ.POINT_BILL;	// retry.
								m_Mode =			9100;
							}
						}
						break;
						
						// Success restoring buy data.
						case	ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
						{
							// A successful restore goes back to 5400 to pick the next pending
							// purchase. A failure keeps RESTORE_BILL with m_Mode at 9100, so the
							// same step reruns after the error state.
							if( StoreManager.Instance.isConsumeSuccess )
							{
								m_Mode =			5400;	// restoring next buy data.
								m_AndroidSeq =		ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
							}
							else
							{
								// An error occur while purchase.
								m_AndroidSeq =		ShopQuartz.E_IAB_SEQ.RESTORE_BILL;	// retry.
							}
						}
						break;
					}
				}
				else
				{
					// Counts from the reset in 5400. For example, after 15 seconds of connecting,
					// state 9100 sends the machine back to 5400 to retry the same step.
					m_PassedTime +=	Time.deltaTime;
					if( m_PassedTime > mc_TimeOutSpan )
					{
						m_PassedTime =	0f;
						m_Mode =		9100;
					}
				}
			}
			break;
			
			
//--------------------------------------------------------------------
			// press return button while http request state.
			case	4010:
			{
				// State 4010 leaves the shop once the dialog closed by Escape reports Wait.
				if( m_Dialog.dmode == Dialog.Mode.Wait )
				{
					Reset();
					GameStatus.Instance.ContinueBack();
					gameObject.SetActive(false);
				}
			}
			break;
			
			// start up shop menu and enable touch of shop list.
			case	5500:
			{
				// Waits for isRoadFinish, then builds or reloads the rows, shows the UI, enables
				// touches and the scroll bar, clears pending presses and enters the main loop,
				// 5700.
				if( Singleton<StoreManager>.Instance.isRoadFinish() )
				{
					if( m_Dialog != null )
					{
						m_Dialog.Close();
						m_Dialog =	null;
					}
					
					// reload list.
					if( mb_ReloadList )
					{
						mb_ReloadList =	false;
						ReloadMenu();
					}
					else
					{
						CreateMenu();
					}
					SetShow( true );			// show shop's UI.
					menuTitle.SetActive(true);
					menuTitle.GetComponent<Animation>().Play();
					SetChildColliderEnable( true );
					isClick =	false;
					isClickBack =	false;
					m_ScreenCurtain.enabled =	true;
					m_ScrollBar.enabled =		true;
					m_ScrollBar.background.enabled =	true;
					m_ScrollBar.foreground.enabled =	true;
					m_Mode =	5700;
				}
			}
			break;
			
			// waiting of commands while main loop.
			case	5700:
			{
				// back PrevMenu..
				if( isClickBack )
				{
					SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					Reset();
					GameStatus.Instance.ContinueBack();
					gameObject.SetActive(false);
					return;
				}
				
				if( isClick )
				{
					// Buttons are named "001", "002" and so on, so subtracting one gives the
					// product index: "003" gives 2. The name must parse as an integer.
					m_requestID =			int.Parse( lastHitObjName ) -1;
					SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);	// select item SE.
					
					// check buy-able price.
					for( int i=0; i<this.m_List.Count; ++i )
					{
						if( lastHitObjName.Equals( m_List[i].m_Transform.name ) )
						{
							if( !m_List[i].m_Purchase )
							{
								SetChildColliderEnable( false );
								m_Dialog =		Dialog.Open1B("DLG_PURCHASE_CEILING_OVER", "BTN_TOP", true);
								ResetButton();
								m_Mode =		9500;
							}
							break;
						}
					}

					if( this.m_Mode == 9500 && this.m_Dialog != null ){ break; }

					// access start-up.
					if( !Singleton<StoreManager>.Instance.isConnecting )
					{
						// wait results and enabe wait gui.
						m_Dialog =			Dialog.OpenConnecting();

						// access begin.
						ProductData selectData =		Singleton<StoreManager>.Instance.saleProductList[m_requestID];
						// The server-side purchase start runs as a coroutine, and state 5750 waits
						// for its result.
						StartCoroutine( ComManager.Instance.GooglePlayBillBegin( selectData ) );
						m_Mode =			5750;
					}

					// nulllify wall action.
					SetChildColliderEnable( false );
				}
				else
				{
					// Reload buy-able limit enabled list.
					for( int i=0; i<m_List.Count; ++i )
					{
						if( m_List[i].m_BtnObj.requestReload )
						{
							Debug.LogWarning(">Reload ItemList...");
							mb_ReloadList =				true;
							m_Mode =					5200;
							break;
						}
					}
				}
			}
			break;
			
			// start up google payment.
			case	5750:
			{
				// On OK, the store payment dialog opens for m_requestID. On an error, four known
				// codes each get a message formatted with a fixed number, any other code gets a
				// generic dialog, and the state moves to 6200.
				if( ComManager.IsEnd() )
				{
					if( ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK )
					{
						Singleton<StoreManager>.Instance.OpenPaymentDialog( m_requestID , 1);
						m_Mode =		5800;
					}
					else
					{
						if( m_Dialog != null )
						{
							m_Dialog.Close();
							m_Dialog =		null;
						}
						
						string strAlert =			null;
						switch( ComManager.m_LastError )
						{
						    case CommunicationRTD.PROC_CODE.INVALID_PURCHASE:
						        strAlert = string.Format( GameText.Get( "DLG_ERR_CANCEL" ), 8976 );
								break;
						    case CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT:
						        strAlert = string.Format( GameText.Get( "DLG_ERR_CANCEL" ), 8977 );
								break;
						    case CommunicationRTD.PROC_CODE.PURCHASE_OUT_OF_PERIOD:
						        strAlert = string.Format( GameText.Get( "DLG_ERR_OUT_OF_PERIOD" ), 8978 );
								break;
						    case CommunicationRTD.PROC_CODE.PURCHASE_OVER_LIMIT:
						        strAlert = string.Format( GameText.Get( "DLG_ERR_OVER_LIMIT" ), 8979 );
								break;
							default:
								m_Dialog =	Dialog.Open1B("ER_NG_USER", "BTN_OK", true);
								break;
						}
						if( !string.IsNullOrEmpty( strAlert ) )
						{
							m_Dialog =		Dialog.Open1B_Direct( strAlert, "BTN_TOP", true );
						}
						// current item widget limit setting.
						// close dialog.
						m_Mode =	6200;
					}
				}
			}
			break;
			
			// After verification of receipt.
			case	5800:
			{
				// Purchase server access complete.
				if( !Singleton<StoreManager>.Instance.isConnecting )
				{
					// success purchase.
					if( Singleton<StoreManager>.Instance.paymentSuccess )
					{
						Singleton<StoreManager>.Instance.PaymentBeginEnd();
						m_Mode =				5400;
						m_AndroidSeq =			ShopQuartz.E_IAB_SEQ.POINT_CHECK;

					}
					else		// purchse fail.
					{
						StartCoroutine( ComManager.Instance.PurchaseCancel() );
						m_Mode =			6000;
					}
				}
				else
				{
					if( m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Wait )
					{
						m_Dialog =		Dialog.OpenConnecting();
					}
				}
			}
			break;
 
			// recieved add stones.
			case	5900:
			{
				// State 5900: once the request completes, the dialog shows paid plus free stones
				// for the product, then 6300 and 999 leave the shop.
				if( ComManager.IsEnd() )
				{
					if( m_Dialog != null )
					{
						m_Dialog.Close();
					}
					// If Buy_data delete at this time, 
					// app could be declared that it had already buy and stone can't add.
					StoreManager.ClearReceiptData();
					
					if( ComManager.m_LastError != CommunicationRTD.PROC_CODE.INVALID_PURCHASE )
					{
		 				string strAlert =		string.Format( GameText.Get("DLG_BOUGHT_STONE"), ClientData.GetQuartzNum( this.m_requestID ) + ClientData.GetFreeQuartzNum( this.m_requestID ) );
						m_Dialog =	Dialog.Open1B_Direct( strAlert, "BTN_OK", true);
					}
					else
					{
						m_Dialog =	Dialog.Open1B("ER_NG_USER", "BTN_OK", true);
					}
					m_Mode =	6300;
				}
			}
			break;
			
			// after stone add verification.
			case	6000:
			{
				// State 6000: after the cancel request finishes, the list becomes touchable again
				// and control returns to the main loop.
				if( ComManager.IsEnd() )
				{
					if( m_Dialog != null )
					{
						m_Dialog.Close();
						m_Dialog =	null;
					}
					SetChildColliderEnable( true );
					ResetButton();
					m_Mode =	5700;
				}
			}
			break;
			
			// after recieved cancel purchase.
			case	6200:
			{
				// After the error dialog is acknowledged, a product with always_buy of 0 triggers
				// a full refetch and reload. Otherwise only the ceiling flags are recomputed.
				if( m_Dialog.dmode == Dialog.Mode.Wait )
				{
					m_Dialog =	null;
					
					// limit over check.
					ProductData ProductData =	Singleton<StoreManager>.Instance.saleProductList[m_requestID];
					
					if( ProductData.always_buy == 0u )
					{
						mb_ReloadList =		true;
						m_Mode =			5200;
					}
					else
					{
						UpdatePurchaseFlag();							// update upper limmit purchase.
						SetChildColliderEnable( true );
						m_Mode =			5700;
					}
				}
			}
			break;
			
			// when stone added.
			case	6300:
			{
				if( m_Dialog.dmode == Dialog.Mode.Wait )
				{
					m_Mode =	999;
				}
			}
			break;
			
			// dead lock while inapp mode.
			case	9100:
			{
				// State 9100 shows a reconnect dialog for any non-OK error, with fixed numbers for
				// two codes. It then returns to 5400 to rerun the current m_AndroidSeq step. With
				// OK, no new dialog opens and the retry starts at once.
				if( m_Dialog !=	null )
				{
					m_Dialog.Close();
				}
				
				string strAlert =		null;
				switch( ComManager.m_LastError )
				{
				    case CommunicationRTD.PROC_CODE.INVALID_PURCHASE:
				        strAlert = string.Format( GameText.Get( "DLG_ERR_CANCEL" ), 2310 );
						break;
				    case CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT:
				        strAlert = string.Format( GameText.Get( "DLG_ERR_CANCEL" ), 2311 );
						break;
				}
				if( !string.IsNullOrEmpty( strAlert ) )
				{
					m_Dialog =		Dialog.Open1B_Direct( strAlert , "BTN_RECON", true);
				}
				else if( ComManager.m_LastError != CommunicationRTD.PROC_CODE.OK )
				{
					m_Dialog =		Dialog.Open1B("ER_NG_USER", "BTN_RECON", true);
				}
				
				m_Mode =	5400;
			}
			break;
			
			// Once the dialog is acknowledged, a connecting dialog replaces it and the billing
			// step reruns from 5400.
			case	9200:
			{
				if( m_Dialog.dmode == Dialog.Mode.Wait )
				{
					m_Dialog =		Dialog.OpenConnecting();
					m_Mode =		5400;
				}
			}
			break;
			
			// quit shop.
			case	999:
			{
				// State 999: unlike the back paths, which call ContinueBack, this exit opens the
				// continue dialog.
				Reset();
				this.gameObject.SetActive( false );
				GameStatus.Instance.OpenContinueDialog();
			}
			break;

			// product item limit over.
			case	9500:
			{
				// State 9500: after the over-limit dialog is acknowledged, presses are cleared and
				// the list is touchable again.
				if( m_Dialog.dmode == Dialog.Mode.Wait )
				{
					m_Dialog =	null;
					ResetButton();
					m_Mode =	5700;
					SetChildColliderEnable( true );
				}
			}
			break;
			
			case	9300:
			{
				// State 9300: a server-supplied m_ErrorMsg takes priority over the default stop
				// text. Acknowledging the dialog leaves the shop.
				if( m_Dialog ==	null )
				{
					string strAlert = GlobalDefines.PURCHASE_STOP;

					if( !string.IsNullOrEmpty( ComManager.m_ErrorMsg ) )
					{
						strAlert =		ComManager.m_ErrorMsg;
					}
					m_Dialog = Dialog.Open1B_Direct( strAlert, "BTN_TOP", true);
				}
				else
				{
					if( m_Dialog.dmode == Dialog.Mode.Wait )
					{
						m_Dialog =	null;
						Reset();
						GameStatus.Instance.ContinueBack();
						this.gameObject.SetActive( false );
					}
				}
			}
			break;
		}
	}

	// Create shop list.
	private void	CreateMenu()
	{
		// Clear list.
		if( m_List	== null )
		{
			m_List		=	new System.Collections.Generic.List<ShopQuartz.Quartz>(16);
		}

		if( Singleton<StoreManager>.Instance != null )
		{
			// get shop list.
			int Maxlist =		Singleton<StoreManager>.Instance.saleProductList.Count;
			
			// item button initialze
			BtnShopProduct spBtnProduct =			null;
			
			// item button object
			for( int i=0; i<Maxlist; ++i )
			{
				Transform spItemButton;
				
				// An empty list means this is the first row, so the template itself is used.
				if( m_List.Count ==	0 )
				{
					// Make original button - active.
					spItemButton =		m_OriginalButton;
				}
				else
				{
					// Make original button - inactive.
					spItemButton	=	Instantiate( m_OriginalButton, Vector3.zero,  Quaternion.identity) as Transform;
					spItemButton.parent	=	m_OriginalButton.parent;
					spItemButton.localPosition =	 Vector3.zero;
					spItemButton.localScale =	 Vector3.one;
				}

				// string index.
				UIButtonMessage spButtonMessage =	spItemButton.gameObject.GetComponentInChildren<UIButtonMessage>();
				// "{0:000}" pads to three digits: i = 0 gives "001" and i = 11 gives "012". State
				// 5700 relies on this to map names back to indices.
				spButtonMessage.name =	string.Format("{0:000}", i+1);
				spItemButton.name =		spButtonMessage.name;
				
				// Get productdata.
				ProductData spProductData =	Singleton<StoreManager>.Instance.saleProductList[i];
				
				spBtnProduct = spItemButton.GetComponent<BtnShopProduct>();
				spBtnProduct.Init( spProductData );

				// Make shop list.
				ShopQuartz.Quartz CreateQuartz =	new ShopQuartz.Quartz();
				CreateQuartz.m_Transform =	spItemButton;
				CreateQuartz.m_BtnObj =		spBtnProduct;
				CreateQuartz.m_Purchase =	true;

				// saving price data.
				CreateQuartz.m_PriceTemp =	int.Parse( spBtnProduct.strPrice );
				//-------------------

				m_List.Add( CreateQuartz );
			}
			
		}
		else		// for push mix space..
		{

			// Make dummie buttons
			for( int i=0; i<5; ++i )
			{
				Transform spItemButton;
				
				if( m_List.Count ==	0 )
				{
					// Make original button - active.
					spItemButton =		m_OriginalButton;
				}
				else
				{
					// Make original button - inactive.
					spItemButton	=	Instantiate( m_OriginalButton, Vector3.zero,  Quaternion.identity) as Transform;
					spItemButton.parent	=	m_OriginalButton.parent;
					spItemButton.localPosition =	 Vector3.zero;
					spItemButton.localScale =	 Vector3.one;
				}
				
				spItemButton.SendMessage("SetName",			"ITEM_"+(i+1));
				// Sample prices are 85, 170, 255, 340 and 425.
				int roundprice =	85 *(i+1);
				spItemButton.SendMessage("SetPrice",			roundprice.ToString());
				spItemButton.SendMessage("SetDescription",	"This is SampleItem.");
				
				// string index.
				UIButtonMessage spButtonMessage =	spItemButton.gameObject.GetComponentInChildren<UIButtonMessage>();
				spButtonMessage.name =	string.Format("{0:000}", i);
				spItemButton.name =		spButtonMessage.name;
				
				// Make shop list.
				ShopQuartz.Quartz CreateQuartz =	new ShopQuartz.Quartz();
				CreateQuartz.m_Transform =	spItemButton;
				
				m_List.Add( CreateQuartz );
			}
		}
		
		// Asks the UIGrid to lay the rows out again on its next update.
		m_Grid.repositionNow =		true;
		// Check price of quartz.
		UpdatePurchaseFlag();
	}
	
	// Check price of quartz.
	public void	UpdatePurchaseFlag()
	{
		// price Ceiling.
		int iPriceCeiling =				-1;
		if( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER )
		{
			iPriceCeiling =	GlobalDefines.PURCHASE_CEILING_UNDER16;
		}
		else if( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19 )
		{
			iPriceCeiling =	GlobalDefines.PURCHASE_CEILING_FROM_16_DURING_19;
		}
		
		// 1. check price Ceiling.
		// 2. buy ability check.
		if( m_List != null && m_List.Count >0 )
		{
			for( int i=0; i<m_List.Count; ++i )
			{
				// no Ceiling.
				if( iPriceCeiling ==	-1 || m_List[i].m_PriceTemp <0 )
				{
					m_List[i].SetPurchaseFlag( true );
					continue;
				}
				
				if( ( ClientData.m_ComPlayerData.payment_total + m_List[i].m_PriceTemp ) > iPriceCeiling )
				{
					m_List[i].SetPurchaseFlag( false );
				}
				else
				{
					m_List[i].SetPurchaseFlag( true );
				}
			}
		}
	}
	
	// add target of list button and send message.
	public void	PushButton( GameObject go )
	{
		// NGUI button message target: go is the pressed row button, whose name carries its index.
		isClick =	true;
		lastHitObjName =		go.name;
		lastHitParentObjName =	go.transform.parent.name;
		lastHitGO =				go;
		lastHitParentGO =		go.transform.parent.gameObject;
	}

	// Call method from Button BackButton on NGUI.
	public void	PushBackButton()
	{
		isClickBack =	true;
	}

	/// <summary>
	/// Toggles every BoxCollider under this object, its own included, to block or allow list
	/// touches while dialogs are up.
	/// </summary>
	public void SetChildColliderEnable(bool sw)
	{
		BoxCollider[] list = GetComponentsInChildren<BoxCollider>();

		if (list != null && list.Length > 0)
		{
			for (int i = 0; i < list.Length; i++)
			{
				list[i].enabled = sw;
			}
		}
	}

	/// <summary>
	/// Clears the row press only; isClickBack is left as it is.
	/// </summary>
	public void ResetButton()
	{
		lastHitObjName = null;
		lastHitParentObjName = null;
		lastHitGO = null;
		lastHitParentGO = null;
		isClick = false;
	}

	public void SetShow(bool isShow)
	{
		if( m_MainPanel != null ){
			m_MainPanel.enabled = isShow;
		}
	}

	/// <summary>
	/// Shows a connecting dialog until mb_GetProductData is set, checking every 0.016 s. It then
	/// closes the dialog and waits until it reports Wait.
	/// </summary>
	private IEnumerator WaitProductList()
	{
		// product data list building.
		// wait for gui display.
		Dialog spDialog =		null;
		while( !Singleton<StoreManager>.Instance.mb_GetProductData )
		{
			if( spDialog ==	null ){ spDialog =	Dialog.OpenConnecting(); }
			yield return new WaitForSeconds(0.016f);
		}
		// close.
		if( spDialog != null ){ spDialog.Close(); }
		while( spDialog != null && spDialog.dmode != Dialog.Mode.Wait ){ yield return new WaitForSeconds(0.016f); }
		spDialog =	null;
	}

	public static bool IsParchaceEnableDevice()
	{
		return DeviceUtil.CanPurchaseDevice();
	}

	/// <summary>
	/// Resizes m_List to the product count, padding it with nulls or destroying surplus clones (the
	/// template is kept). It then clones rows for the null slots and reinitialises every row from
	/// the new product data, reusing existing rows instead of rebuilding them.
	/// </summary>
	private void	ReloadMenu()
	{
		// Clear list.
		if( m_List	== null )
		{
			m_List		=	new System.Collections.Generic.List<ShopQuartz.Quartz>(16);
		}

		if( Singleton<StoreManager>.Instance != null )
		{
			// get shop list.
			int Maxlist =		Singleton<StoreManager>.Instance.saleProductList.Count;
			
			// initialize list.
			if( Maxlist >		m_List.Count )
			{
				// init extend elements at empty.
				for( int i=m_List.Count; i<Maxlist; ++i ){ m_List.Add(null); }
			}
			else
			{
				// Surplus entries are collected first and removed afterwards, so the loop above
				// indexes a list whose length stays fixed.
				System.Collections.Generic.List<ShopQuartz.Quartz> del =	new System.Collections.Generic.List<ShopQuartz.Quartz>();
				// destruct extend elements.
				for( int i=Maxlist; i<m_List.Count; ++i )
				{
					if( m_OriginalButton != m_List[i].m_Transform )
					{
						Destroy( m_List[i].m_Transform.gameObject );
					}
					del.Add( m_List[i] );
				}
				
				// remove all removing list.
				for( int i=0; i<del.Count; ++i )
				{
					m_List.Remove( del[i] );
				}
				del.Clear();
			}
			
			// item button object.
			for( int i=0; i<m_List.Count; ++i )
			{
				// m_List.Count now equals the product count, so index i is valid for both lists.
				ProductData iproduct =	Singleton<StoreManager>.Instance.saleProductList[i];

				// A null slot is a product beyond the old row count. It gets a fresh clone, named
				// i+1 as in CreateMenu.
				if( m_List[i] == null )
				{
					// initialize list.
					
					// Make original button - inactive.
					Transform spItemButton =	Instantiate( m_OriginalButton, Vector3.zero,  Quaternion.identity) as Transform;
					spItemButton.parent =		m_OriginalButton.parent;
					spItemButton.localPosition =	 Vector3.zero;
					spItemButton.localScale =	 Vector3.one;

					// string index.
					UIButtonMessage spButtonMessage =	spItemButton.gameObject.GetComponentInChildren<UIButtonMessage>();
					spButtonMessage.name =	string.Format("{0:000}", i+1);
					spItemButton.name =		spButtonMessage.name;
	
					// Make shop list.
					m_List[i] =	new ShopQuartz.Quartz();
					m_List[i].m_Transform =	spItemButton;
					m_List[i].m_BtnObj =	spItemButton.GetComponent<BtnShopProduct>();
					m_List[i].m_Purchase =	true;
				}
				m_List[i].m_BtnObj.Init( iproduct );

				// saving price data.
				m_List[i].m_PriceTemp =	int.Parse( m_List[i].m_BtnObj.strPrice );
				//-------------------
				
			}
			
			m_Grid.repositionNow =			true;
			// Check price of quartz.
			UpdatePurchaseFlag();
		}
	}
}
