using UnityEngine;

/// <summary>
/// The continue screen of a quest whose party has fallen: a dialog offering to continue, to buy
/// quartz in the battle shop or to give up. The shop, when left, comes back here with ContinueBack
/// (nothing bought) or OpenContinueDialog (after a purchase). The answer is kept in continueResult
/// for the quest flow to act on.
/// </summary>
public class GameStatus : Singleton<GameStatus>
{
	public enum ContinueResult
	{
		None,		// 未回答
		Continue,	// コンティニューする
		GiveUp,		// あきらめる
	}

	/// <summary>The battle shop's object, kept inactive until the shop is chosen.</summary>
	[SerializeField]
	private GameObject m_ShopObject = null;

	private Dialog m_ContinueDialog = null;
	private bool mb_ShopOpen = false;
	private ContinueResult m_ContinueResult = ContinueResult.None;

	public ContinueResult continueResult
	{
		get { return m_ContinueResult; }
	}

	protected override void OnDestroy()
	{
		m_ContinueDialog = null;
		m_ShopObject = null;
		base.OnDestroy();
	}

	/// <summary>Opens the continue dialog afresh; any earlier answer is forgotten.</summary>
	public void OpenContinueDialog()
	{
		m_ContinueResult = ContinueResult.None;
		mb_ShopOpen = false;
		OpenDialog();
	}

	/// <summary>Back from the shop without buying: the continue dialog shows again.</summary>
	public void ContinueBack()
	{
		mb_ShopOpen = false;
		OpenDialog();
	}

	/// <summary>True from opening until an answer is given, including while the shop is open.</summary>
	public bool IsOpenContinueDialog()
	{
		return mb_ShopOpen || m_ContinueDialog != null;
	}

	private void OpenDialog()
	{
		if( m_ContinueDialog != null )
		{
			return;
		}
		m_ContinueDialog = Dialog.Open( DlgType.Button3, GameText.Get( "DLG_CONTINUE" ), null, null,
			GameText.Get( "BTN_CONTINUE" ), GameText.Get( "BTN_GIVEUP" ), GameText.Get( "BTN_BUY" ), null, true );
	}

	void Update()
	{
		if( m_ContinueDialog == null || m_ContinueDialog.dmode != Dialog.Mode.Wait )
		{
			return;
		}

		DlgButton button = m_ContinueDialog.button;
		m_ContinueDialog = null;
		switch( button )
		{
		case DlgButton.Button1:
			m_ContinueResult = ContinueResult.Continue;
			break;
		case DlgButton.Button3:
			// The shop runs on its own and calls back when it is left.
			if( m_ShopObject != null )
			{
				mb_ShopOpen = true;
				m_ShopObject.SetActive( true );
			}
			else
			{
				OpenDialog();
			}
			break;
		default:
			m_ContinueResult = ContinueResult.GiveUp;
			break;
		}
	}
}
