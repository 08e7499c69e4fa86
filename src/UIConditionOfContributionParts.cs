/*
 * Fills one condition row from a master record: the condition text, the first point coin sprites
 * enabled and laid out 36 units apart in x, and a clear mark set from the achievement check on the
 * record's id.
 */
using UnityEngine;

public class UIConditionOfContributionParts : MonoBehaviour {

	[SerializeField]
	private UILabel m_Condition;
	[SerializeField]
	private UISprite[] m_Coins;
	[SerializeField]
	private UISprite m_ClearMark;

	// 初期化
	public void Setup( MasterDataRTD.MultiContributionMaster master ) 
	{
		// 貢献度クエスト内容
		m_Condition.text = master.text;
		// 報酬
		int point = master.point;
		for( int i = 0, iLength = ( null == m_Coins ? 0 : m_Coins.Length ); i < iLength; ++i ) {
			m_Coins[i].enabled = ( i < point );	// メダルの個数
			// 座標変更
			Vector3 pos = m_Coins[i].gameObject.transform.localPosition;
			pos.x = ( i * 36f );
			m_Coins[i].gameObject.transform.localPosition = pos;
		}
		// 達成状況
		m_ClearMark.enabled = MultiContributionManager.CheckAchievement( master.id );
	}
}
