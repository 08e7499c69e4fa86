/*
 * Holds only public references to the result screen's battle labels, unit experience panels and
 * next-step UI, for the Inspector or other code to fill; it has no logic.
 */
using UnityEngine;

// リザルト画面のキャラクター経験値パネル
[System.Serializable]
public class ResultUnitExpPanel : MonoBehaviour
{
	public UILabel m_KillEnemyCountLabel = null;	// バトル討伐数
	public UILabel m_GetUnitExpLabel = null;	// バトル獲得経験値
	public UnitExpGrowPanel[ ] m_UnitExpGrowPanels = null;	// ユニット経験値パネル
	public UILabel	m_RestUnitExpLabel;	// 次一レベルアップまで
	public GameObject	m_GoNextUI = null;
	public Animation	m_GoNextAnime = null;
	public UILabel		m_MultiBattleCountLabel;
}
