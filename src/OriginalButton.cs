/*
 * Base for product buttons, holding name, price, description and button labels with a setter for
 * each. Awake disables the component, so Update runs only when a subclass enables it.
 */
using UnityEngine;

/** Button表示用の外枠 */
public class OriginalButton : MonoBehaviour
{
	public UILabel m_StrName;
	public UILabel m_StrPrice;
	public UILabel m_StrDesc;
	public UILabel m_StrButton;

	//***************************************************************
	// 初期化
	//***************************************************************
	protected virtual void	Awake()
	{
		this.enabled = false; //更新を止める
	}

	public void SetName( string msg ){ m_StrName.text = msg; }
	/// <summary>
	/// For example, msg "120" becomes the localized CURRENCY text followed by "120".
	/// </summary>
	public void SetPrice( string msg ){ m_StrPrice.text =  GameText.Get("CURRENCY") + msg; }
	/// <summary>
	/// Also hides the label, so callers must enable it to show the text.
	/// </summary>
	public void SetDescription( string msg ){ m_StrDesc.text = msg; m_StrDesc.enabled =false; }
	public void SetButton( string msg ){ m_StrButton.text = msg; }
};
