using UnityEngine;

/// <summary>
/// The continue screen of a quest whose party has fallen: a dialog offering to continue, to buy
/// quartz in the battle shop or to give up. The shop, when left, comes back here with ContinueBack
/// (nothing bought) or OpenContinueDialog (after a purchase). The answer is kept in continueResult
/// for the quest flow to act on. A continue costs quartz (CONTINUE_QUARTZ): the server spends it
/// (ComManager.ContinueQuest, whose answer is the player's status) and the continue is counted
/// (PlayerData.ContinueCount, the quest's challenge data); with too little the player is told and
/// the notice's Buy opens the shop.
/// </summary>
public class GameStatus : Singleton<GameStatus>
{
	public enum ContinueResult
	{
		None,		// 未回答
		Continue,	// コンティニューする
		GiveUp,		// あきらめる
	}

	/// <summary>The quartz a continue costs: one, as the menu's shops take any quartz as enough for theirs.</summary>
	public const int CONTINUE_QUARTZ = 1;

	/// <summary>The battle shop's object, kept inactive until the shop is chosen.</summary>
	[SerializeField]
	private GameObject m_ShopObject = null;

	private Dialog m_ContinueDialog = null;
	private bool mb_ShopOpen = false;
	private ContinueResult m_ContinueResult = ContinueResult.None;
	// The dialog open is the notice of too little quartz, whose one button leads to the shop.
	private bool m_NoQuartz = false;
	// The continue's quartz is being spent on the server.
	private bool m_Spending = false;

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
		return mb_ShopOpen || m_ContinueDialog != null || m_Spending;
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

	/// <summary>Has the server spend the continue's quartz; false when there is too little.</summary>
	private bool Continue()
	{
		CommunicationRTD.ComPlayerData player = ClientData.m_ComPlayerData;
		if( player == null || player.total_paid_point < CONTINUE_QUARTZ )
		{
			return false;
		}
		m_Spending = true;
		StartCoroutine( Singleton<ComManager>.Instance.ContinueQuest() );
		return true;
	}

	void Update()
	{
		// Spent, the continue is counted; a refused request is the communication's own error.
		if( m_Spending && ComManager.IsEnd() )
		{
			m_Spending = false;
			if( ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK )
			{
				PlayerData.ContinueCount++;
				Singleton<BattleManager>.Instance.m_BattleChallengeData.m_Data.Continue = true;
				m_ContinueResult = ContinueResult.Continue;
			}
		}
		if( m_ContinueDialog == null || m_ContinueDialog.dmode != Dialog.Mode.Wait )
		{
			return;
		}

		// The notice of too little quartz has one button, Buy: the shop.
		DlgButton button = m_NoQuartz ? DlgButton.Button3 : m_ContinueDialog.button;
		m_ContinueDialog = null;
		m_NoQuartz = false;
		switch( button )
		{
		case DlgButton.Button1:
			if( !Continue() )
			{
				m_NoQuartz = true;
				m_ContinueDialog = Dialog.Open1B( "DLG_CONTINUE_NO_QUARTZ", "BTN_BUY", true );
			}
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
