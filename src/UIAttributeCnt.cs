using UnityEngine;

/// <summary>
/// The attribute count on a party member's icon: how many attribute steps the member has gathered,
/// hidden while it is zero. ResetCountUI clears it back to zero.
/// </summary>
public class UIAttributeCnt : MonoBehaviour
{
	[SerializeField]
	private UILabel m_CountLabel = null;

	private int m_PartyNumber = 0;
	private int m_Count = 0;

	void OnDestroy()
	{
		m_CountLabel = null;
	}

	public void Init( int partyNumber, int attributeCnt )
	{
		m_PartyNumber = partyNumber;
		m_Count = attributeCnt;
		gameObject.SetActive( true );
		UpdateCount();
	}

	public void ResetCountUI()
	{
		m_Count = 0;
		UpdateCount();
	}

	private void UpdateCount()
	{
		if( m_CountLabel != null )
		{
			m_CountLabel.text = m_Count.ToString();
			m_CountLabel.enabled = m_Count > 0;
		}
	}
}
