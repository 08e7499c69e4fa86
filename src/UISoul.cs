/*
 * Puts the party's soul total into a label on Start and on each UpdateSoul call; the static
 * Instance holds the last woken copy, for callers such as UIStatusManager.
 */
using UnityEngine;

/// <summary>The party's soul total, refreshed by UpdateSoul.</summary>
public class UISoul : MonoBehaviour
{
	public static UISoul Instance { get; private set; }

	[SerializeField]
	private UILabel m_SoulLabel = null;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		UpdateSoul();
	}

	void OnDestroy()
	{
		// Only the copy that Instance points at clears it, so destroying an older copy leaves a
		// newer one reachable.
		if( Instance == this )
		{
			Instance = null;
		}
		m_SoulLabel = null;
	}

	public void UpdateSoul()
	{
		if( m_SoulLabel != null )
		{
			m_SoulLabel.text = Party.Soul.ToString();
		}
	}
}
