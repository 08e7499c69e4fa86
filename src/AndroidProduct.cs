/*
 * Holds one Android store item as an ID, title, integer price and description. It is filled from
 * separate values, from a ProductData record or from a Google Play SKU, and read through read-only
 * properties.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using CommunicationRTD;

/// <summary>
/// Android商品情報を保持するクラス。
/// </summary>
[System.Serializable]
public class AndroidProduct
{
	[SerializeField]
	private string m_ID;
	[SerializeField]
	private string m_Title;
	[SerializeField]
	private int m_Price;
	[SerializeField]
	private string m_Description;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public AndroidProduct( string id, string name, int price, int num, string desc )
	{
		this.m_ID = id;
		this.m_Title = name;
		this.m_Price = price;
		this.m_Description = desc;
	}

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public AndroidProduct(ProductData data)
	{
		this.m_ID = data.product_id;
		this.m_Title = data.name;
		this.m_Price = (int)data.price;
		// ProductData supplies no description, so descr returns null for products built this way.
		this.m_Description = null;
	}

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public AndroidProduct(GoogleSkuInfo data)
	{
		this.m_ID = data.productId;
		this.m_Title = data.title;
		string str = data.price;
		// The first character is dropped as a currency symbol and the thousands separators are
		// removed, so "$1,200" becomes "1200" and parses to 1200.
		str = str.Remove(0,1);
		str = str.Replace(",",string.Empty);
		// Anything left that is not a plain integer, such as a decimal part, makes int.Parse
		// throw.
		this.m_Price = int.Parse(str);
		this.m_Description = data.description;
	}

	#region プロパティ
	public string id
	{
		get{ return m_ID; }
	}
	public string name
	{
		get{ return m_Title; }
	}
	public int price
	{
		get{ return m_Price; }
	}
	public string descr
	{
		get{ return m_Description; }
	}
	#endregion
}
