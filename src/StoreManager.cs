using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using CommunicationRTD;

/// <summary>
/// The game's purchase flow over Google Play billing (Prime31 GoogleIAB), as the quartz shops run
/// it step by step: Coroutin_Init sets billing up, Coroutine_GetProduct reads the store's products
/// and the purchases it still holds, OpenPaymentDialog starts a payment the server has already
/// allowed (ComManager.GooglePlayBillBegin), and Coroutin_ConsumeProduct consumes a paid purchase
/// and sends its receipt to the server, which grants the quartz. saleProductList is the server's
/// product list (filled by ComManager.GetProductList); a product the store does not list keeps the
/// server's name and price. A paid purchase's receipt and signature are kept (also across runs)
/// until ClearReceiptData, once the server has answered for it. The shops poll the is* flags.
/// </summary>
public class StoreManager : Singleton<StoreManager>
{
	private const string PREFS_RECEIPT		= "STORE_RECEIPT_DATA";
	private const string PREFS_SIGNATURE	= "STORE_RECEIPT_SIGNATURE";

	/// <summary>The signature of the last paid purchase, kept until the server has granted it.</summary>
	public static string signature = string.Empty;
	/// <summary>The original JSON of that purchase, sent to the server with its signature.</summary>
	public static string receiptData = string.Empty;

	/// <summary>The key billing checks purchases with (the app's licence key).</summary>
	public string m_PublicKey = string.Empty;

	/// <summary>The products on sale, in the order the server lists them.</summary>
	public List<ProductData> saleProductList = new List<ProductData>();

	/// <summary>True once the product data has been read (from the store or the server's list).</summary>
	public bool mb_GetProductData = false;

	private List<AndroidProduct> m_Products = new List<AndroidProduct>();
	private List<GooglePurchase> m_WaitPurchases = new List<GooglePurchase>();

	private bool m_ProductLoadFinish = false;
	private bool m_ProductLoadSuccess = false;
	private bool m_IsConnecting = false;
	private bool m_IsConnecting_IAB = false;
	private bool m_InitSuccess = false;
	private bool m_SkuCheckSuccess = false;
	private bool m_ConsumeSuccess = false;
	private bool m_PaymentSuccess = false;
	/// <summary>True from OpenPaymentDialog (the server allowed the payment) until PaymentBeginEnd.</summary>
	private bool m_PaymentBegin = false;
	/// <summary>The purchase being consumed, answered by the consume events.</summary>
	private GooglePurchase m_ConsumePurchase = null;
	private bool m_ConsumeAnswered = false;

	// The product list's server time last seen, and the moment it was first seen.
	private DateTime m_ProductListTime = DateTime.MinValue;
	private float m_ProductListTimeAt = 0f;

	#region Flags

	/// <summary>True once a product load has finished, whether it found products or not.</summary>
	public bool isProductLoadFinish
	{
		get { return m_ProductLoadFinish; }
	}

	/// <summary>True while a payment is waiting for the store's answer.</summary>
	public bool isConnecting
	{
		get { return m_IsConnecting; }
	}

	/// <summary>True while a billing step (set-up, product check, consume) is waiting for its answer.</summary>
	public bool isConnecting_IAB
	{
		get { return m_IsConnecting_IAB; }
	}

	public bool isInitSuccess
	{
		get { return m_InitSuccess; }
	}

	public bool isSkuCheckSuccess
	{
		get { return m_SkuCheckSuccess; }
	}

	/// <summary>True when the last consume succeeded and its receipt went to the server.</summary>
	public bool isConsumeSuccess
	{
		get { return m_ConsumeSuccess; }
	}

	public bool paymentSuccess
	{
		get { return m_PaymentSuccess; }
	}

	/// <summary>True when the last product load gave products to show.</summary>
	public bool isRoadFinish()
	{
		return m_ProductLoadFinish && m_ProductLoadSuccess;
	}

	#endregion

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
		signature = PlayerPrefs.GetString( PREFS_SIGNATURE, string.Empty );
		receiptData = PlayerPrefs.GetString( PREFS_RECEIPT, string.Empty );

		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;
	}

	protected override void OnDestroy()
	{
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailed;
		base.OnDestroy();
	}

	/// <summary>Forgets the kept receipt, once the server has answered for it.</summary>
	public static void ClearReceiptData()
	{
		signature = string.Empty;
		receiptData = string.Empty;
		PlayerPrefs.DeleteKey( PREFS_SIGNATURE );
		PlayerPrefs.DeleteKey( PREFS_RECEIPT );
		PlayerPrefs.Save();
	}

	#region Products

	/// <summary>
	/// Now on the product list's clock (UTC), for the sales' remaining time: the server's time when
	/// the list came (ComManager.m_ProductListTime) plus the time since; the device's before any list.
	/// </summary>
	public DateTime NowProductTime()
	{
		if( ComManager.m_ProductListTime == DateTime.MinValue )
		{
			return ClientData.GetNowTimeUTC();
		}
		if( ComManager.m_ProductListTime != m_ProductListTime )
		{
			m_ProductListTime = ComManager.m_ProductListTime;
			m_ProductListTimeAt = Time.realtimeSinceStartup;
		}
		return m_ProductListTime.AddSeconds( Time.realtimeSinceStartup - m_ProductListTimeAt );
	}

	/// <summary>Reads the products from the server's list without the store (the iOS path).</summary>
	public void GetProductData()
	{
		BuildProducts( null );
		m_ProductLoadSuccess = ( m_Products.Count > 0 );
		m_ProductLoadFinish = true;
		mb_GetProductData = true;
	}

	public int GetProductCount()
	{
		return m_Products.Count;
	}

	/// <summary>The product's name, or null when it is not among the loaded products.</summary>
	public string GetProductTitle( string productId )
	{
		AndroidProduct product = FindProduct( productId );
		return ( null != product ) ? product.name : null;
	}

	/// <summary>The product's price as a plain number ("1200"), or null when it is not loaded.</summary>
	public string GetProductPrice( string productId )
	{
		AndroidProduct product = FindProduct( productId );
		return ( null != product ) ? product.price.ToString() : null;
	}

	private AndroidProduct FindProduct( string productId )
	{
		for( int i = 0; i < m_Products.Count; i++ )
		{
			if( m_Products[i].id == productId )
			{
				return m_Products[i];
			}
		}
		return null;
	}

	/// <summary>One product per sale-list entry: the store's details when it lists it, else the server's.</summary>
	private void BuildProducts( List<GoogleSkuInfo> skus )
	{
		m_Products.Clear();
		for( int i = 0; i < saleProductList.Count; i++ )
		{
			ProductData data = saleProductList[i];
			if( null == data )
			{
				continue;
			}
			GoogleSkuInfo sku = null;
			if( null != skus )
			{
				for( int j = 0; j < skus.Count; j++ )
				{
					if( null != skus[j] && skus[j].productId == data.product_id )
					{
						sku = skus[j];
						break;
					}
				}
			}
			m_Products.Add( ( null != sku ) ? new AndroidProduct( sku ) : new AndroidProduct( data ) );
		}
	}

	#endregion

	#region Billing steps

	/// <summary>Sets billing up; ends with isInitSuccess.</summary>
	public IEnumerator Coroutin_Init()
	{
		m_InitSuccess = false;
		m_IsConnecting_IAB = true;
		GoogleIAB.init( m_PublicKey );
		while( m_IsConnecting_IAB )
		{
			yield return null;
		}
	}

	/// <summary>Reads the store's details of the sale list and the purchases it holds; ends with isSkuCheckSuccess.</summary>
	public IEnumerator Coroutine_GetProduct()
	{
		m_SkuCheckSuccess = false;
		// A consume result belongs to the step before this check; the next consume sets it anew.
		m_ConsumeSuccess = false;
		m_IsConnecting_IAB = true;
		string[] skus = new string[ saleProductList.Count ];
		for( int i = 0; i < saleProductList.Count; i++ )
		{
			skus[i] = ( null != saleProductList[i] ) ? saleProductList[i].product_id : string.Empty;
		}
		GoogleIAB.queryInventory( skus );
		while( m_IsConnecting_IAB )
		{
			yield return null;
		}
	}

	/// <summary>The held purchase with this signature (the one just paid for), or null.</summary>
	public GooglePurchase GetWaitPurchase( string purchaseSignature )
	{
		if( string.IsNullOrEmpty( purchaseSignature ) )
		{
			return null;
		}
		for( int i = 0; i < m_WaitPurchases.Count; i++ )
		{
			if( m_WaitPurchases[i].signature == purchaseSignature )
			{
				return m_WaitPurchases[i];
			}
		}
		return null;
	}

	/// <summary>A held purchase of one of the products on sale left unconsumed (an earlier run's), or null.</summary>
	public GooglePurchase GetWaitConsumeProduct()
	{
		for( int i = 0; i < m_WaitPurchases.Count; i++ )
		{
			for( int j = 0; j < saleProductList.Count; j++ )
			{
				if( null != saleProductList[j] && saleProductList[j].product_id == m_WaitPurchases[i].productId )
				{
					return m_WaitPurchases[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Consumes a paid purchase and sends its receipt to the server for the quartz; ends with
	/// isConsumeSuccess, the server's answer still coming (ComManager.IsEnd).
	/// </summary>
	public IEnumerator Coroutin_ConsumeProduct( GooglePurchase purchase )
	{
		m_ConsumeSuccess = false;
		m_IsConnecting_IAB = true;
		if( null == purchase )
		{
			m_IsConnecting_IAB = false;
			yield break;
		}

		m_ConsumePurchase = purchase;
		m_ConsumeAnswered = false;
		GoogleIAB.consumeProduct( purchase.productId );
		while( !m_ConsumeAnswered )
		{
			yield return null;
		}

		if( m_ConsumeSuccess )
		{
			m_WaitPurchases.Remove( purchase );
			KeepReceipt( purchase.originalJson, purchase.signature );
			// The server checks the receipt and grants the quartz; the shops wait for it.
			StartCoroutine( Singleton<ComManager>.Instance.GooglePlayBillPoint( receiptData, signature ) );
		}
		m_ConsumePurchase = null;
		m_IsConnecting_IAB = false;
	}

	/// <summary>
	/// Opens the store's payment for the product at index of the sale list (quantity is always 1 on
	/// Google Play). isConnecting stays true until the store answers; paymentSuccess then tells.
	/// </summary>
	public void OpenPaymentDialog( int index, int quantity )
	{
		m_PaymentSuccess = false;
		if( index < 0 || index >= saleProductList.Count || null == saleProductList[index] )
		{
			m_IsConnecting = false;
			return;
		}
		m_PaymentBegin = true;
		m_IsConnecting = true;
		string payload = ( null != ClientData.m_ComPlayerData ) ? ClientData.m_ComPlayerData.user_id.ToString() : string.Empty;
		GoogleIAB.purchaseProduct( saleProductList[index].product_id, payload );
	}

	/// <summary>Ends the payment the server allowed; a purchase reported after this does not count.</summary>
	public void PaymentBeginEnd()
	{
		m_PaymentBegin = false;
		m_IsConnecting = false;
	}

	private void KeepReceipt( string json, string sign )
	{
		receiptData = ( null != json ) ? json : string.Empty;
		signature = ( null != sign ) ? sign : string.Empty;
		PlayerPrefs.SetString( PREFS_RECEIPT, receiptData );
		PlayerPrefs.SetString( PREFS_SIGNATURE, signature );
		PlayerPrefs.Save();
	}

	#endregion

	#region Billing events

	private void OnBillingSupported()
	{
		m_InitSuccess = true;
		m_IsConnecting_IAB = false;
	}

	private void OnBillingNotSupported( string error )
	{
		Debug.LogWarning( "StoreManager: billing not supported: " + error );
		m_InitSuccess = false;
		m_IsConnecting_IAB = false;
	}

	private void OnQueryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		m_WaitPurchases.Clear();
		if( null != purchases )
		{
			for( int i = 0; i < purchases.Count; i++ )
			{
				if( null != purchases[i] )
				{
					m_WaitPurchases.Add( purchases[i] );
				}
			}
		}
		BuildProducts( skus );
		m_ProductLoadSuccess = ( m_Products.Count > 0 );
		m_ProductLoadFinish = true;
		mb_GetProductData = true;
		m_SkuCheckSuccess = true;
		m_IsConnecting_IAB = false;
	}

	private void OnQueryInventoryFailed( string error )
	{
		Debug.LogWarning( "StoreManager: product check failed: " + error );
		m_SkuCheckSuccess = false;
		m_IsConnecting_IAB = false;
	}

	private void OnPurchaseAwaitingVerification( string json, string sign )
	{
		if( m_PaymentBegin )
		{
			KeepReceipt( json, sign );
		}
	}

	private void OnPurchaseSucceeded( GooglePurchase purchase )
	{
		// Only a payment the server allowed through OpenPaymentDialog counts.
		if( !m_PaymentBegin || null == purchase )
		{
			return;
		}
		KeepReceipt( purchase.originalJson, purchase.signature );
		if( !m_WaitPurchases.Contains( purchase ) )
		{
			m_WaitPurchases.Add( purchase );
		}
		m_PaymentSuccess = true;
		m_IsConnecting = false;
	}

	private void OnPurchaseFailed( string error, int response )
	{
		Debug.LogWarning( "StoreManager: purchase failed (" + response + "): " + error );
		m_PaymentSuccess = false;
		m_IsConnecting = false;
	}

	private void OnConsumeSucceeded( GooglePurchase purchase )
	{
		if( null == m_ConsumePurchase )
		{
			return;
		}
		m_ConsumeSuccess = true;
		m_ConsumeAnswered = true;
	}

	private void OnConsumeFailed( string error )
	{
		if( null == m_ConsumePurchase )
		{
			return;
		}
		Debug.LogWarning( "StoreManager: consume failed: " + error );
		m_ConsumeSuccess = false;
		m_ConsumeAnswered = true;
	}

	#endregion
}
