/*
 * Drives one product row in the shop, filling the labels it inherits from OriginalButton. Init
 * reads the title and price from StoreManager and sets the button text to the remaining buy count
 * or the buy label. It then selects the sale or normal SettingUI from always_buy, which sets the
 * background sprite, the star and the spark effects. For sale items with an end date, Init enables
 * the component so Update refreshes the remaining-time label every frame. When that time runs out,
 * UpdateRestTime raises requestReload and disables itself for callers to notice. SetPurchaseFlag
 * recolours the row using the style Init chose, so it must follow Init.
 */
using UnityEngine;
using CommunicationRTD;

public class BtnShopProduct : OriginalButton
{
	[SerializeField] private SettingUI m_Normal_UI = null;
	[SerializeField] private SettingUI m_Sale_UI = null;
	/// <summary>
	/// Null until Init selects m_Normal_UI or m_Sale_UI; always_buy values other than 0 or 1 leave
	/// it unchanged.
	/// </summary>
	private SettingUI m_CurSetting = null;

	[SerializeField] private UISlicedSprite m_SpriteBaseBG = null;
	[SerializeField] private UISlicedSprite m_SpriteBtnBG = null;
	[SerializeField] private UISprite[]		m_SparkEffect = null;

	private string m_Price = null;
	private ProductData m_ProductData = null;
	/// <summary>
	/// Raised by UpdateRestTime once the sale end has passed and cleared again by Init.
	/// </summary>
	private bool mb_RequestReload = false;

	/// <summary>価格.</summary>
	public string strPrice { get { return m_Price; } }

	/// <summary>購入状態リロード要求.</summary>
	public bool requestReload { get { return mb_RequestReload; } }

	protected override void Awake()
	{
		base.Awake();
		m_StrButton.gameObject.name = "Label"; //セール以下でラベルを探している為、名前を戻す
	}

	//***************************************************************
	// 毎フレームの処理
	//***************************************************************
	void Update()
	{
		// 残り時間
		UpdateRestTime();
	}

	/// <summary>初期化.</summary>
	public void Init( ProductData product )
	{
		m_ProductData = product;

		m_StrName.text = Singleton<StoreManager>.Instance.GetProductTitle( product.product_id );

		m_Price = Singleton<StoreManager>.Instance.GetProductPrice( product.product_id );
		// m_Price keeps the raw store string, while the label gets the currency prefix added by
		// SetPrice.
		SetPrice( m_Price );

		// For example, a count of 3 is formatted into REST_BUY_COUNT; zero or less shows the plain
		// buy label.
		if( m_ProductData.rest_buy_count > 0 )
			m_StrButton.text = string.Format( GameText.Get("REST_BUY_COUNT"),m_ProductData.rest_buy_count );
		else
			m_StrButton.text = GameText.Get("BTN_BUY");

		switch( product.always_buy )
		{
		case 0: // 通常商品
			m_CurSetting = m_Sale_UI;
			m_SpriteBaseBG.atlas = m_Sale_UI.m_Atlas;
			m_SpriteBaseBG.spriteName = "zabuton_sale";
			m_Normal_UI.m_SpriteStar.enabled = false;
			m_Sale_UI.m_SpriteStar.enabled   = true;

			// An end date equal to UNIX_EPOCH means the sale has no deadline, so there is no
			// countdown.
			if( product.end_date != GlobalDefines.UNIX_EPOCH )
			{
				// 残り時間の更新
				UpdateRestTime();
				// Turns Update back on after OriginalButton.Awake disabled it.
				this.enabled = true; //更新有効
			}
			else
			{
				m_StrDesc.enabled = false; //残り時間表示は消しておく
				this.enabled = false; //更新無効
			}
			break;

		case 1: // 常時販売
			m_CurSetting = m_Normal_UI;
			m_SpriteBaseBG.atlas = m_Normal_UI.m_Atlas;
			m_SpriteBaseBG.spriteName = "comB_zabuton_for_battle";
			m_Normal_UI.m_SpriteStar.enabled = true;
			m_Sale_UI.m_SpriteStar.enabled   = false;
			m_StrDesc.enabled = false; //残り時間表示は消しておく
			this.enabled = false; //更新無効
			break;
		}

		// エフェクトをセール中であれば表示にして、そうでなければ非表示にする
		bool isError_Sale = m_Sale_UI.m_SpriteStar.enabled;
		// The sparks follow the sale star, so they stay on only for always_buy 0.
		for( int i = 0; i< m_SparkEffect.Length; ++ i )
		{
			m_SparkEffect[i].gameObject.SetActive( isError_Sale );
		}

		mb_RequestReload = false;
	}

	/// <summary>購入したかどうか表示をかえる.</summary>
	public void SetPurchaseFlag( bool purchase )
	{
		if( purchase == true )
		{
			m_SpriteBaseBG.color 		= GlobalDefines.PurchaseSuccessColor;
			// A purchased row shows its name in the style's own colour, not the success colour.
			m_StrName.color 			= m_CurSetting.m_NameColor;
			m_StrDesc.color 			= GlobalDefines.PurchaseSuccessColor;
			m_StrPrice.color 			= GlobalDefines.PurchaseSuccessPriceColor;
			m_SpriteBtnBG.color 		= GlobalDefines.PurchaseSuccessColor;
			m_StrButton.color 			= GlobalDefines.PurchaseSuccessColor;
			m_CurSetting.m_SpriteStar.color 	= GlobalDefines.PurchaseSuccessColor;
		}
		else
		{
			m_SpriteBaseBG.color 		= GlobalDefines.PurchaseFailedColor;
			m_StrName.color 			= GlobalDefines.PurchaseFailedColor;
			m_StrDesc.color 			= GlobalDefines.PurchaseFailedColor;
			m_StrPrice.color 			= GlobalDefines.PurchaseFailedPriceColor;
			m_SpriteBtnBG.color 		= GlobalDefines.PurchaseFailedColor;
			m_StrButton.color 			= GlobalDefines.PurchaseFailedColor;
			m_CurSetting.m_SpriteStar.color 	= GlobalDefines.PurchaseFailedColor;
		}
	}

	/// <summary>残り時間を更新する.</summary>
	private void UpdateRestTime()
	{
		// Measured against StoreManager's product clock rather than the device time.
		System.TimeSpan span = m_ProductData.end_date - Singleton<StoreManager>.Instance.NowProductTime();
		string msg = string.Empty;

		// Shows the largest nonzero unit: 1 day 5 h shows days, 3 h 20 min shows hours. TimeSpan
		// truncates toward zero, so -0.5 s still shows 0 seconds, while -1.2 s has Seconds -1 and
		// falls through to the reload branch.
		if( span.Days > 0 )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_D"),span.Days );
		}
		else if( span.Hours > 0 )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_H"),span.Hours );
		}
		else if( span.Minutes > 0 )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_M"),span.Minutes );
		}
		else if( span.Seconds >= 0 )
		{
			msg = string.Format( GameText.Get("REST_BUY_TIME_S"),span.Seconds );
		}
		else
		{
			mb_RequestReload = true; 	//期間が過ぎたので、購入状態を再読み込み
			this.enabled = false; //更新を無効化
		}

		// Enabled even in the expired case, where msg stays empty and the label shows blank.
		m_StrDesc.enabled = true;
		m_StrDesc.text = msg;
	}

	//=======================================================================
	// 設定
	//=======================================================================
	[System.Serializable] //インスペクタで見れるように
	private class SettingUI
	{
		public UIAtlas 		m_Atlas = null; //アトラス
		public UISprite 	m_SpriteStar = null; //星のエフェクト
		/// <summary>
		/// Used only for the name of a purchased row.
		/// </summary>
		public Color 		m_NameColor = Color.white;
	}
}
