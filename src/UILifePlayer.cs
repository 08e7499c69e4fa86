using UnityEngine;

/// <summary>The party's life: a bar and "life/max" digits, refreshed by UpdateLife.</summary>
public class UILifePlayer : MonoBehaviour
{
	public static UILifePlayer Instance { get; private set; }

	/// <summary>The life bar.</summary>
	public UISlider LifeBer;
	[SerializeField]
	private UILabel m_LifeLabel = null;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		UpdateLife();
	}

	void OnDestroy()
	{
		if( Instance == this )
		{
			Instance = null;
		}
		LifeBer = null;
		m_LifeLabel = null;
	}

	/// <summary>Shows the party's current life against its maximum.</summary>
	public void UpdateLife()
	{
		int life = Party.Life;
		int maxLife = Party.GetMaxLife();
		if( LifeBer != null )
		{
			LifeBer.sliderValue = ( maxLife > 0 ) ? Mathf.Clamp01( (float)life / maxLife ) : 0.0f;
		}
		if( m_LifeLabel != null )
		{
			m_LifeLabel.text = life + "/" + maxLife;
		}
	}
}
