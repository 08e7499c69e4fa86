/*
 * A singleton for the non-battle UI that holds the UI camera and fade control and parents objects
 * under the UI root. It also gives read-only access to inspector-tuned positions and counter
 * widgets. Position presets come in Normal and LastBattle pairs; LastBattle fields without an
 * initializer stay zero unless set in the Inspector. WorldToUIWorld maps a point seen by the main
 * camera onto the UI camera's plane.
 */
using UnityEngine;

/**
 * UI管理クラス.
 * バトル以外のUIを扱う.
 */
public class UIManager : Singleton<UIManager> {

	public UIFadeInOut FadeInOut;
	
	// UIカメラ
	public Camera UICamera;

	// ダメージカウンターの親トランスフォーム
	[SerializeField] private Transform	m_UICounterRoot = null;
	
	/// <summary>
	/// The class only stores these placements and exposes them through the properties below.
	/// </summary>
	[SerializeField] private Vector3 m_Pos_UnitDmg_Normal     = new Vector3(-0.5f, 0.6f, 0f);
	[SerializeField] private Vector3 m_Pos_UnitDmg_LastBattle;
	
	[SerializeField] private Vector3 m_Pos_PanelHeal_Normal     = new Vector3(-0.3f, 0.6f, 0f);
	[SerializeField] private Vector3 m_Pos_PanelHeal_LastBattle;

	[SerializeField] private Vector3 m_Pos_SkillHeal_Normal     = new Vector3( 0.3f,   1.8f, 1);
	[SerializeField] private Vector3 m_Pos_SkillHeal_LastBattle;

	[SerializeField] private Vector3 m_Pos_Curse_Normal     = new Vector3(-0.3f,  1f, -0.2f);
	[SerializeField] private Vector3 m_Pos_Curse_LastBattle = new Vector3( 0.7f,  1f, -0.3f);

	[SerializeField] private Vector3 m_OffsetEnemyTotalDamage = new Vector3( 0.2f, -0.03f, 0.5f);

	// パーティ攻撃力合計のUI
	[SerializeField] private UICounterBasic m_PartyAtkTotal;
	// パーティ攻撃力補正値のUI
	[SerializeField] private UICounterBasic m_PartyAtkModifi;
	
	[SerializeField] private UICounterBasic m_LifeModifi;
	
	public Vector3 pos_UnitDmg_Normal     { get { return m_Pos_UnitDmg_Normal; } }
	public Vector3 pos_UnitDmg_LastBattle { get { return m_Pos_UnitDmg_LastBattle; } }

	public Vector3 pos_PanelHeal_Normal     { get { return m_Pos_PanelHeal_Normal; } }
	public Vector3 pos_PanelHeal_LastBattle { get { return m_Pos_PanelHeal_LastBattle; } }

	public Vector3 pos_SkillHeal_Normal     { get { return m_Pos_SkillHeal_Normal; } }
	public Vector3 pos_SkillHeal_LastBattle { get { return m_Pos_SkillHeal_LastBattle; } }

	public Vector3 pos_Curse_Normal     { get { return m_Pos_Curse_Normal; } }
	public Vector3 pos_Curse_LastBattle { get { return m_Pos_Curse_LastBattle; } }

	public Vector3 offsetEnemyTotalDamage { get { return m_OffsetEnemyTotalDamage; } }

	/**
	 * フェードイン開始
	 * 指定秒数でフェードインする
	 */
	public void FadeIn(float time) {
		FadeInOut.FadeIn(time);
	}
	
	/**
	 * フェードアウト開始
	 * 指定秒数でフェードアウトする
	 */
	public void FadeOut(float time) {
		FadeInOut.FadeOut(time);
	}

	/**
	 * オブジェクト追加
	 */
	public void AddObject(GameObject obj) {
		obj.transform.parent = this.gameObject.transform;
	}
	/**
	 * ダメージ表記オブジェクト追加
	 */
	public void AddDamageCounter(GameObject obj) {
		// Damage counters go under m_UICounterRoot when it is set, otherwise under this object
		// like AddObject.
		if (m_UICounterRoot != null) {
			obj.transform.parent = m_UICounterRoot;
		} else {
			obj.transform.parent = this.gameObject.transform;
		}
	}
	
	public Vector3 WorldToUIWorld(Vector3 wpos)
	{
		// Viewport coordinates run from 0 to 1, so subtracting 0.5 centres them: the middle of the
		// main camera's view gives (0, 0) and its right edge gives x = 0.5.
		Vector3 viewpos = Camera.main.WorldToViewportPoint(wpos) + new Vector3(-0.5f, -0.5f, 0);
		// Depth is dropped so only the UI camera's own z remains after the addition below.
		viewpos.z = 0;
		// For a point in the middle of the main view, the result is exactly the UI camera's
		// position.
		return viewpos + this.UICamera.transform.position;
	}

	public UICounterBasic counterPartyAtkTotal { get { return m_PartyAtkTotal; } }
	public UICounterBasic counterPartyAtkModifi { get { return m_PartyAtkModifi; } }
	public UICounterBasic counterLifeModifi { get { return m_LifeModifi; } }
}
