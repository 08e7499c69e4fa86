/*
 * Shows a dialog with a unit's icon and a message naming the unit, choosing between two texts. It
 * adds an open flag to the base open and close animations so callers can poll whether opening or
 * closing has finished.
 */
using UnityEngine;

public class DialogAwakePointMax : UniqueDialog
{
	private const int LIST_CAPACITY = 30;

	private const string SETTING_DATA_PATH = "/Editor/LocalizeTextures.txt";

	private const string MESSAGE_LABEL = "DLG_AWAKE_MAX_MESSAGE";

	private const string MESSAGE_LABEL2 = "DLG_AWAKE_MAX_MESSAGE2";

	/// <summary>
	/// Only the three-argument Open sets this to true, while Start and Close set it to false. The
	/// parameterless Open leaves it unchanged.
	/// </summary>
	private bool m_IsOpen;

	[SerializeField]
	private UISprite m_IconSprite;

	[SerializeField]
	private UILabel m_MessageLabel;

	public DialogAwakePointMax()
	{
	}

	private void Start()
	{
		this.m_IsOpen = false;
	}

	private void Update()
	{
	}

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
		this.m_IsOpen = false;
		// The icon is emptied on close and set again by the next three-argument Open.
		if (null != this.m_IconSprite)
		{
			this.m_IconSprite.atlas = null;
			this.m_IconSprite.spriteName = string.Empty;
		}
	}

	public void Open(string unitName, string spriteName, bool isLevelMax)
	{
		base.Open();
		this.m_IsOpen = true;
		if (null != Singleton<UnitIconManager>.Instance)
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_IconSprite, spriteName, PlayerUnitData.UnitAttribute.FIRE, false, null);
		}
		// When isLevelMax is true, the text comes from DLG_AWAKE_MAX_MESSAGE, otherwise from
		// DLG_AWAKE_MAX_MESSAGE2, and unitName fills placeholder {0}.
		string text = GameText.Get((!isLevelMax) ? "DLG_AWAKE_MAX_MESSAGE2" : "DLG_AWAKE_MAX_MESSAGE");
		this.m_MessageLabel.text = string.Format(text, unitName);
	}

	public bool IsOpened()
	{
		// Returns true only once the dialog is flagged open and the "dialog_open" animation has
		// stopped.
		return this.m_IsOpen && !base.GetComponent<Animation>().IsPlaying("dialog_open");
	}

	public bool IsClosed()
	{
		// Returns true only once the flag is cleared and the "dialog_close" animation has stopped.
		return !this.m_IsOpen && !base.GetComponent<Animation>().IsPlaying("dialog_close");
	}

	public void ClickOK()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		this.Close();
	}
}
