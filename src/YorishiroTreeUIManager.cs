/*
 * Runs the tree scene's UI as a small state machine around one tracked dialog. Buttons and chibi
 * taps open a dialog and record its kind. Each frame, Update counts down the slide-in timer,
 * refreshes the labels once SceneIn has run, and polls that dialog. When a button has been
 * pressed, UpdateDialog clears the tracked state and branches on the recorded kind, either into a
 * follow-up dialog or into a scene request. A level-up has no dialog while it waits; its state
 * holds until the scene reports the level-up has ended.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Yorishiro tree scene's UI: the tree's level, exp, spirit count and fruit held; the buttons to
/// go back to the game, grow the tree and add a chibi lord; a chibi lord's status with its commands
/// (give an action, change its unit, dismiss it), each choice in a dialog; and the mask that blocks
/// input while the scene talks to the server. Requests go to SceneYorishiroTree's Request calls.
/// </summary>
public class YorishiroTreeUIManager : MonoBehaviour
{
	// UIが出てくる時間.
	private const float UI_IN_TIME = 0.5f;
	// 選択ダイアログの１ページの選択肢数 (次へがある時).
	private const int CHOICE_PAGE_NUM = 2;

	// 入力を止めるマスク.
	[SerializeField]
	private GameObject m_UIMask;
	// UI全体のパネル (出てくる時にフェードします).
	[SerializeField]
	private UIPanel m_UIPanel;
	// 樹のレベルと経験値.
	[SerializeField]
	private UILabel m_TreeLevelLabel;
	// チビ城主の数.
	[SerializeField]
	private UILabel m_SpiritsLabel;
	// 実の所持数.
	[SerializeField]
	private UILabel m_FruitLabel;
	// レベルアップボタンとチビ城主追加ボタン.
	[SerializeField]
	private GameObject m_LevelupButton;
	[SerializeField]
	private GameObject m_AddButton;

	// 開いているダイアログの種類.
	private enum eDialog
	{
		NONE,
		STATUS,				// チビ城主のステータス.
		SELECT_ACTION,		// 指示する行動の選択.
		SELECT_CONVERT,		// 転職先の選択.
		SELECT_ADD,			// 追加するユニットの選択.
		DEAD_CONFIRM,		// 解雇の確認.
		LEVELUP_CONFIRM,	// レベルアップの確認.
		LEVELUP_WAIT,		// レベルアップ通信待ち.
		MESSAGE,			// お知らせ.
	}

	private Dialog m_Dialog = null;
	private eDialog m_DialogType = eDialog.NONE;
	// ステータスを開いたチビ城主.
	private ulong m_TargetInstanceID = 0;
	// 選択肢 (ID と表示名) と、今のページの先頭.
	private List<uint> m_ChoiceIDs = new List<uint>();
	private List<string> m_ChoiceNames = new List<string>();
	private int m_PageTop = 0;
	// 今のページの選択肢の数と、次へがあるか.
	private int m_PageNum = 0;
	private bool m_IsNextPage = false;
	// レベルアップを頼んだ時のレベル.
	private ushort m_LevelBefore = 0;

	// マスク中か.
	private bool m_IsMask = false;
	// シーンに入ったか (通常処理が始まったか).
	private bool m_IsSceneIn = false;
	// UIが出てくる残り時間.
	private float m_InAnimTimer = 0.0f;

	// UIの操作中か (ダイアログ、UIの出現、マスク中、シーン開始前).
	public bool IsUIAction()
	{
		// Each touch handler returns early while this is true, so taps are ignored during the
		// mask, before SceneIn, while the slide-in runs, and while a dialog is open here or
		// anywhere else (Dialog.IsOpenDialog).
		return m_IsMask || !m_IsSceneIn || 0.0f < m_InAnimTimer || eDialog.NONE != m_DialogType || Dialog.IsOpenDialog();
	}

	// 入力を止めるマスクを切り替えます.
	public void SetUIMaskEnable(bool enable)
	{
		m_IsMask = enable;
		if (null != m_UIMask)
		{
			m_UIMask.SetActive(enable);
		}
	}

	// UIを出します.
	public void StartUIInAnimation()
	{
		// The busy window is ended by this timer, not by the tween, so input stays blocked for
		// UI_IN_TIME seconds even when no panel is set.
		m_InAnimTimer = UI_IN_TIME;
		if (null != m_UIPanel)
		{
			// Alpha is set to zero first so the fade always starts from invisible, whatever the
			// panel showed before.
			m_UIPanel.alpha = 0.0f;
			TweenAlpha.Begin(m_UIPanel.gameObject, UI_IN_TIME, 1.0f);
		}
		UpdateLabels();
	}

	// シーンの通常処理が始まりました.
	public void SceneIn()
	{
		m_IsSceneIn = true;
		UpdateLabels();
	}

	// 開いているダイアログを全て閉じます.
	public void RequestAllDialogClose()
	{
		if (null != m_Dialog)
		{
			m_Dialog.Close();
		}
		m_Dialog = null;
		m_DialogType = eDialog.NONE;
	}

	// RTD (メインメニュー) へ戻るボタン.
	public void OnTouch_UIButtonToRTD()
	{
		if (IsUIAction())
		{
			return;
		}
		SceneYorishiroTree scene = FindObjectOfType<SceneYorishiroTree>();
		if (null != scene)
		{
			scene.OnClick_ToMainMenu();
		}
	}

	// 樹のレベルアップボタン.
	public void OnTouch_UIButtonLevelup()
	{
		if (IsUIAction())
		{
			return;
		}
		PlayButtonSE();
		OpenDialog(eDialog.LEVELUP_CONFIRM, Dialog.Open2B("YT_DLG_LEVELUP_CONFIRM", "BTN_HAI", "BTN_IIE"));
	}

	// チビ城主追加ボタン.
	public void OnTouch_UIButtonAddChibishiro()
	{
		if (IsUIAction())
		{
			return;
		}
		PlayButtonSE();
		// Passing 0 excludes nothing extra, because SetUnitChoices already drops unit id 0, so
		// every collection unit is offered.
		SetUnitChoices(0);
		m_PageTop = 0;
		OpenChoice(eDialog.SELECT_ADD);
	}

	// チビ城主のステータスを開きます.
	public void OpenChibishiroStatus(ChibiAI chibi)
	{
		// Only a dialog tracked here blocks this; unlike the buttons, it does not consult
		// IsUIAction.
		if (null == chibi || eDialog.NONE != m_DialogType)
		{
			return;
		}
		MasterDataRTD.Spirits spirits = YorishiroTreeData.GetInstance().GetSpirits(chibi.GetChibiInstanceID());
		if (null == spirits)
		{
			return;
		}
		PlayButtonSE();
		m_TargetInstanceID = spirits.instance_id;

		string actionName = GameText.Get("YT_NO_ACTION");
		MasterDataRTD.SpiritsActionMaster action = ClientData.GetSpiritsActionMasterRecord(spirits.action_id);
		// An action id of 0 keeps the "no action" text even when the master has a record for it.
		if (0 != spirits.action_id && null != action)
		{
			actionName = action.name;
		}
		string message = string.Format(GameText.Get("YT_STATUS"), GetUnitName(spirits.unit_id), actionName, spirits.param);
		Dialog dialog = Dialog.Open(DlgType.Button4, message, null, null,
			GameText.Get("YT_BTN_COMMAND"), GameText.Get("YT_BTN_CONVERT"), GameText.Get("YT_BTN_DEAD"), GameText.Get("BTN_CLOSE"), true);
		OpenDialog(eDialog.STATUS, dialog);
	}

	void Update()
	{
		if (0.0f < m_InAnimTimer)
		{
			// The timer may go slightly negative; only its sign is read.
			m_InAnimTimer -= Time.deltaTime;
		}
		if (m_IsSceneIn)
		{
			UpdateLabels();
		}
		UpdateDialog();
	}

	// ダイアログの結果を処理します.
	private void UpdateDialog()
	{
		// No dialog exists in this state. The scene is polled until the level-up ends, and a
		// message opens only if the level rose above the one recorded when the request was made.
		if (eDialog.LEVELUP_WAIT == m_DialogType)
		{
			if (SceneYorishiroTree.IsLevelupEnd())
			{
				m_DialogType = eDialog.NONE;
				ushort level = YorishiroTreeData.GetInstance().m_TreeLevel;
				if (m_LevelBefore < level)
				{
					string message = string.Format(GameText.Get("YT_DLG_LEVELUP_END"), level);
					OpenDialog(eDialog.MESSAGE, Dialog.Open1B_Direct(message, "BTN_OK"));
				}
			}
			return;
		}
		if (ReferenceEquals(null, m_Dialog))
		{
			return;
		}
		// A dialog with no button pressed stays tracked. It is polled again each frame until it
		// compares equal to null or reaches Deactive, and only then is the state cleared without
		// acting.
		if (DlgButton.None == m_Dialog.button)
		{
			// ボタン無しで閉じられた (消された) ダイアログは、何もせずに終わります.
			if (null == m_Dialog || Dialog.Mode.Deactive == m_Dialog.dmode)
			{
				m_Dialog = null;
				m_DialogType = eDialog.NONE;
			}
			return;
		}

		// The kind is saved and the state cleared before the switch, so a branch that opens a new
		// dialog through OpenDialog or OpenChoice is not wiped afterwards.
		int index = GetButtonIndex(m_Dialog.button);
		eDialog type = m_DialogType;
		m_Dialog = null;
		m_DialogType = eDialog.NONE;

		switch (type)
		{
			case eDialog.STATUS:
				// Status buttons are 0 command, 1 change unit (the current unit is left out), 2
				// dismiss; 3 closes with no action.
				if (0 == index)
				{
					SetActionChoices();
					m_PageTop = 0;
					OpenChoice(eDialog.SELECT_ACTION);
				}
				else if (1 == index)
				{
					MasterDataRTD.Spirits spirits = YorishiroTreeData.GetInstance().GetSpirits(m_TargetInstanceID);
					SetUnitChoices(null == spirits ? 0u : spirits.unit_id);
					m_PageTop = 0;
					OpenChoice(eDialog.SELECT_CONVERT);
				}
				else if (2 == index)
				{
					OpenDialog(eDialog.DEAD_CONFIRM, Dialog.Open2B("YT_DLG_DEAD_CONFIRM", "BTN_HAI", "BTN_IIE"));
				}
				break;

			case eDialog.SELECT_ACTION:
			case eDialog.SELECT_CONVERT:
			case eDialog.SELECT_ADD:
				// The index is relative to the page. With m_PageTop 2, index 1 picks
				// m_ChoiceIDs[3]. Cancel falls past both branches and does nothing.
				if (index < m_PageNum)
				{
					uint id = m_ChoiceIDs[m_PageTop + index];
					if (eDialog.SELECT_ACTION == type)
					{
						SceneYorishiroTree.RequestChibishiroAction(m_TargetInstanceID, id);
					}
					else if (eDialog.SELECT_CONVERT == type)
					{
						SceneYorishiroTree.RequestConvertChibishiro(m_TargetInstanceID, id);
					}
					else
					{
						SceneYorishiroTree.RequestAddChibishiro(id);
					}
				}
				else if (m_IsNextPage && index == m_PageNum)
				{
					// The choice lists are kept, so the next page reads further into the same
					// lists.
					m_PageTop += m_PageNum;
					OpenChoice(type);
				}
				break;

			case eDialog.DEAD_CONFIRM:
				if (0 == index)
				{
					SceneYorishiroTree.RequestChibishiroDead(m_TargetInstanceID);
				}
				break;

			case eDialog.LEVELUP_CONFIRM:
				if (0 == index)
				{
					// The level is stored before the request so LEVELUP_WAIT can tell afterwards
					// whether it rose.
					m_LevelBefore = YorishiroTreeData.GetInstance().m_TreeLevel;
					SceneYorishiroTree.RequestLevelupTree();
					m_DialogType = eDialog.LEVELUP_WAIT;
				}
				break;
		}
	}

	// ダイアログを開いた状態にします.
	private void OpenDialog(eDialog type, Dialog dialog)
	{
		m_Dialog = dialog;
		m_DialogType = type;
	}

	// 選択肢のページを開きます: 選択肢、次へ (まだある時)、やめる の順のボタン.
	private void OpenChoice(eDialog type)
	{
		int rest = m_ChoiceIDs.Count - m_PageTop;
		// "Next" appears only when more than CHOICE_PAGE_NUM + 1 choices remain, because three
		// choices still fit beside cancel in four buttons. With 5 choices, page one has rest 5,
		// giving 2 choices, next and cancel; page two has rest 3, giving 3 choices and cancel. An
		// empty list gives cancel alone.
		m_IsNextPage = (CHOICE_PAGE_NUM + 1 < rest);
		m_PageNum = m_IsNextPage ? CHOICE_PAGE_NUM : rest;

		List<string> buttons = new List<string>();
		for (int i = 0; i < m_PageNum; i++)
		{
			buttons.Add(m_ChoiceNames[m_PageTop + i]);
		}
		if (m_IsNextPage)
		{
			buttons.Add(GameText.Get("YT_BTN_NEXT"));
		}
		buttons.Add(GameText.Get("BTN_CANCEL"));
		// Padding to four keeps buttons[0] through buttons[3] valid for the Open call below.
		while (buttons.Count < 4)
		{
			buttons.Add(null);
		}

		string messageKey = "YT_DLG_SELECT_ADD";
		if (eDialog.SELECT_ACTION == type)
		{
			messageKey = "YT_DLG_SELECT_ACTION";
		}
		else if (eDialog.SELECT_CONVERT == type)
		{
			messageKey = "YT_DLG_SELECT_CONVERT";
		}
		// This is the count of real buttons, used to pick the dialog size. In the empty-list case
		// it is 1, so a Button1 dialog holds only cancel.
		int buttonNum = m_PageNum + (m_IsNextPage ? 1 : 0) + 1;
		DlgType dlgType = DlgType.Button4;
		if (1 == buttonNum)
		{
			dlgType = DlgType.Button1;
		}
		else if (2 == buttonNum)
		{
			dlgType = DlgType.Button2;
		}
		else if (3 == buttonNum)
		{
			dlgType = DlgType.Button3;
		}
		Dialog dialog = Dialog.Open(dlgType, GameText.Get(messageKey), null, null, buttons[0], buttons[1], buttons[2], buttons[3], true);
		OpenDialog(type, dialog);
	}

	// 行動マスタから選択肢を作ります.
	private void SetActionChoices()
	{
		m_ChoiceIDs.Clear();
		m_ChoiceNames.Clear();
		MasterDataRTD.SpiritsActionMaster[] masters = ClientData.m_SpiritsActionMaster;
		if (null == masters)
		{
			return;
		}
		for (int i = 0; i < masters.Length; i++)
		{
			if (null != masters[i])
			{
				m_ChoiceIDs.Add(masters[i].action_id);
				m_ChoiceNames.Add(masters[i].name);
			}
		}
	}

	// 精霊になれるユニット (コレクションマスタ) から選択肢を作ります (except_unit_id は除きます).
	private void SetUnitChoices(uint except_unit_id)
	{
		m_ChoiceIDs.Clear();
		m_ChoiceNames.Clear();
		MasterDataRTD.SpiritsCollectionMaster[] masters = ClientData.m_SpiritsCollectionMaster;
		if (null == masters)
		{
			return;
		}
		for (int i = 0; i < masters.Length; i++)
		{
			// Unit id 0 is never offered, and except_unit_id removes the chibi's current unit from
			// the conversion list.
			if (null != masters[i] && 0 != masters[i].unit_id && except_unit_id != masters[i].unit_id)
			{
				m_ChoiceIDs.Add(masters[i].unit_id);
				m_ChoiceNames.Add(GetUnitName(masters[i].unit_id));
			}
		}
	}

	// ユニット名 (マスタに無ければ ID).
	private string GetUnitName(uint unit_id)
	{
		MasterDataRTD.UnitMaster master = ClientData.GetUnitMasterRecord2(unit_id);
		// A missing master or an empty name shows the numeric id instead.
		return (null == master || string.IsNullOrEmpty(master.name)) ? unit_id.ToString() : master.name;
	}

	// 押されたボタンの番号 (左から 0).
	private int GetButtonIndex(DlgButton button)
	{
		switch (button)
		{
			// Ok and Button1 both map to 0, and Cancel and Button2 both map to 1, so confirm
			// dialogs and numbered-button dialogs share the same index checks in UpdateDialog.
			case DlgButton.Ok:
			case DlgButton.Button1:
				return 0;
			case DlgButton.Cancel:
			case DlgButton.Button2:
				return 1;
			case DlgButton.Button3:
				return 2;
			case DlgButton.Button4:
				return 3;
		}
		return -1;
	}

	// 樹、チビ城主、実の表示を更新します.
	private void UpdateLabels()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		if (null != m_TreeLevelLabel)
		{
			uint next = data.GetNextLevelExp();
			// A next-level exp of 0 means no record exists for the next level, so the max text
			// replaces the number.
			string nextText = (0 == next) ? GameText.Get("YT_EXP_MAX") : next.ToString();
			m_TreeLevelLabel.text = string.Format(GameText.Get("YT_LABEL_LEVEL"), data.m_TreeLevel, data.m_TreeExp, nextText);
		}
		if (null != m_SpiritsLabel)
		{
			m_SpiritsLabel.text = string.Format(GameText.Get("YT_LABEL_SPIRITS"), data.m_Spirits.Count, data.GetSpiritsMax());
		}
		if (null != m_FruitLabel)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			MasterDataRTD.SpiritsNutsMaster[] masters = ClientData.m_SpiritsNutsMaster;
			for (int i = 0; null != masters && i < masters.Length; i++)
			{
				if (null == masters[i])
				{
					continue;
				}
				if (0 < sb.Length)
				{
					sb.Append('\n');
				}
				// The label gets one line per fruit master, separated by newlines and skipping
				// null records, each with the count SceneYorishiroTree.GetFruitNum returns.
				sb.Append(string.Format(GameText.Get("YT_LABEL_FRUIT"), masters[i].name, SceneYorishiroTree.GetFruitNum(masters[i].nuts_id)));
			}
			m_FruitLabel.text = sb.ToString();
		}
		if (null != m_LevelupButton)
		{
			// These buttons appear or disappear each frame with the data, since Update calls
			// UpdateLabels every frame once SceneIn has run.
			m_LevelupButton.SetActive(data.IsLevelupReady());
		}
		if (null != m_AddButton)
		{
			m_AddButton.SetActive(data.IsSpiritsAddable());
		}
	}

	// ボタンのSE.
	private void PlayButtonSE()
	{
		SoundManager soundManager = Singleton<SoundManager>.Instance;
		if (null != soundManager)
		{
			soundManager.PlaySE(SoundManager.SEID.SEIDButtonOK);
		}
	}
}
