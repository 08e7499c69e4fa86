using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's message strip: skill names and skill results ("attack up", "soul get"...) are
/// queued and shown one after another, each for DISPLAY_TIME seconds.
/// </summary>
public class SkillPanel : MonoBehaviour
{
	/// <summary>
	/// Kinds of message; each reads its text from GameText under "SKILLPANEL_" and its name, where
	/// {0} stands for the skill name passed with it.
	/// </summary>
	public enum UI_TEXT
	{
		SKILL_NAME_S,					// アクティブスキル発動
		SKILL_NAME_E,					// アクティブスキル終了
		SKILL_ZERO,						// 魂消費なしでスキル発動
		ATTRIBUTE_CHANGE_S,				// 属性変化開始
		ATTRIBUTE_CHANGE_E,				// 属性変化終了
		SERIAL_KILLER_UI,				// 連続討伐
		SERIAL_LIFE,					// 連続討伐でライフアップ
		SERIAL_HEAL_UI,					// 連続討伐で回復アップ
		PS_EXEC,						// パーティスキル発動
		SP_EXEC,						// パネルスキル発動
		SP_LIFE_RECOVER,
		SP_SOUL_GET,
		SP_DEFENCE_DOWN,
		SP_DEFENCE_UP,
		SP_DAMAGE,
		SP_ATTACK_UP,
		SP_GRAVITY,
		SP_SHUFFLE,
		SP_ATTRIBUTE_UP,
		SP_CURSE,
		SP_ARCANE,
		SP_LIFE_UP,
		SP_PANEL_CHANGE,
		SP_ANAPHYLAXIS_STOCK,
		SP_LIMIT_ENHANCE_S,
		SP_LIMIT_ENHANCE_E,
		SP_LIMIT_SUPERATTACK_S,
		SP_LIMIT_SUPERATTACK_E,
		SP_LIMIT_LIFERECOVER_FIX_S,
		SP_LIMIT_LIFERECOVER_FIX_E,
		SP_LIMIT_ATK_UP_COLOR_S,
		SP_LIMIT_ATK_UP_COLOR_E,
		SP_SKILLNAME_S,
		SP_SKILLNAME_E,
		SP_SKILLNAME_EXEC,
		SP_SKILLNAME_EXEC_E,
	}

	private const string TEXT_KEY_PREFIX = "SKILLPANEL_";
	private const float DISPLAY_TIME = 1.0f;		// 1メッセージの表示時間
	private const int QUEUE_MAX = 16;				// 溜められるメッセージ数

	[SerializeField]
	private UILabel m_Label;

	private Queue<string> m_Messages = new Queue<string>(QUEUE_MAX);
	private float m_DisplayTime = 0.0f;
	private bool m_Displaying = false;

	/// <summary>
	/// Queues a message of a kind. With allowSame false a message equal to one already waiting is
	/// dropped, so a skill round that reports the same result several times shows it once.
	/// </summary>
	public void Open(UI_TEXT type, string skillName = "", bool allowSame = false)
	{
		string text = GameText.Get(TEXT_KEY_PREFIX + type.ToString());
		if (text.Contains("{0}"))
		{
			text = string.Format(text, (skillName == null) ? string.Empty : skillName);
		}
		Push(text, allowSame);
	}

	/// <summary>
	/// Queues a ready-made message (a multiplay member's notice, a field description).
	/// </summary>
	public void Open(string message)
	{
		Push(message, true);
	}

	/// <summary>
	/// Drops every waiting message and hides the strip.
	/// </summary>
	public void Close()
	{
		m_Messages.Clear();
		m_Displaying = false;
		m_DisplayTime = 0.0f;
		if (m_Label != null)
		{
			m_Label.text = string.Empty;
			m_Label.enabled = false;
		}
	}

	private void Push(string message, bool allowSame)
	{
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		if (!allowSame && m_Messages.Contains(message))
		{
			return;
		}
		// The oldest waiting message gives way when the queue is full.
		if (m_Messages.Count >= QUEUE_MAX)
		{
			m_Messages.Dequeue();
		}
		m_Messages.Enqueue(message);
		if (!m_Displaying)
		{
			ShowNext();
		}
	}

	private void ShowNext()
	{
		if (m_Messages.Count <= 0)
		{
			Close();
			return;
		}
		string message = m_Messages.Dequeue();
		m_Displaying = true;
		m_DisplayTime = DISPLAY_TIME;
		if (m_Label != null)
		{
			m_Label.enabled = true;
			m_Label.text = message;
		}
	}

	private void Update()
	{
		if (!m_Displaying)
		{
			return;
		}
		m_DisplayTime -= Time.deltaTime;
		if (m_DisplayTime <= 0.0f)
		{
			ShowNext();
		}
	}
}
