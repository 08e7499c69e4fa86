using UnityEngine;

/// <summary>
/// The target enemy's life bar. Hits shown during an attack move the bar down at once
/// (StartAnimation, kept as temporary damage) before the enemy's life is settled; UpdateLifeBar
/// brings it to the enemy's life and ClearTemporaryDamage drops the hits not yet settled. A second
/// bar shows the damage the chain being linked is predicted to do. The bar slides to its value and
/// can shake.
/// </summary>
public class UILifeEnemy : MonoBehaviour
{
	private const float BAR_SPEED = 2.0f;			// 1秒あたりに動くゲージ量(最大値に対する割合)
	private const float VIBRATE_TIME = 0.3f;
	private const float VIBRATE_POWER = 2.0f;

	[SerializeField]
	private UISlider m_LifeBar = null;
	/// <summary>The bar left after the predicted damage.</summary>
	[SerializeField]
	private UISlider m_PreDamageBar = null;
	[SerializeField]
	private UILabel m_LifeLabel = null;

	private Enemy m_Enemy = null;
	private float m_DispLife = 0.0f;
	private float m_TargetLife = 0.0f;
	private int m_PredictionDamage = 0;
	private float m_VibrateTimer = 0.0f;
	private Vector3 m_BasePosition = Vector3.zero;

	void Awake()
	{
		m_BasePosition = transform.localPosition;
	}

	void OnDestroy()
	{
		m_Enemy = null;
		m_LifeBar = null;
		m_PreDamageBar = null;
		m_LifeLabel = null;
	}

	/// <summary>Shows an enemy's life, full bar at its current value.</summary>
	public void Init( Enemy enemy )
	{
		m_Enemy = enemy;
		m_PredictionDamage = 0;
		m_TargetLife = ( enemy != null ) ? enemy.Life : 0;
		m_DispLife = m_TargetLife;
		UpdateBars();
	}

	/// <summary>Moves the bar to the enemy's life; the hits shown so far count as settled.</summary>
	public void UpdateLifeBar()
	{
		m_TargetLife = ( m_Enemy != null ) ? m_Enemy.Life : 0;
	}

	/// <summary>Drops the hits shown but not settled; the bar goes back to the enemy's life.</summary>
	public void ClearTemporaryDamage()
	{
		UpdateLifeBar();
	}

	/// <summary>Sets the damage the chain being linked is predicted to do.</summary>
	public void SetPredictionEnemyDamage( int damage )
	{
		m_PredictionDamage = Mathf.Max( 0, damage );
		UpdateBars();
	}

	/// <summary>Shows or hides the predicted damage bar.</summary>
	public void SetActivePreDamage( bool active )
	{
		if( m_PreDamageBar != null )
		{
			m_PreDamageBar.gameObject.SetActive( active );
		}
	}

	/// <summary>Shows a hit: the bar moves down by the damage; a hit of a combo also shakes it.</summary>
	public void StartAnimation( int damage, bool isCombo )
	{
		m_TargetLife = Mathf.Max( 0.0f, m_TargetLife - damage );
		if( isCombo )
		{
			VibrateBar();
		}
	}

	/// <summary>Shakes the bar a moment.</summary>
	public void VibrateBar()
	{
		if( m_VibrateTimer <= 0.0f )
		{
			m_BasePosition = transform.localPosition;
		}
		m_VibrateTimer = VIBRATE_TIME;
	}

	void Update()
	{
		float maxLife = GetMaxLife();
		if( m_DispLife != m_TargetLife )
		{
			m_DispLife = Mathf.MoveTowards( m_DispLife, m_TargetLife, maxLife * BAR_SPEED * Time.deltaTime );
			UpdateBars();
		}

		if( m_VibrateTimer > 0.0f )
		{
			m_VibrateTimer -= Time.deltaTime;
			Vector3 pos = m_BasePosition;
			if( m_VibrateTimer > 0.0f )
			{
				pos.x += Random.Range( -VIBRATE_POWER, VIBRATE_POWER );
				pos.y += Random.Range( -VIBRATE_POWER, VIBRATE_POWER );
			}
			transform.localPosition = pos;
		}
	}

	private float GetMaxLife()
	{
		return ( m_Enemy != null && m_Enemy.MaxLife > 0 ) ? m_Enemy.MaxLife : 1.0f;
	}

	private void UpdateBars()
	{
		float maxLife = GetMaxLife();
		if( m_LifeBar != null )
		{
			m_LifeBar.sliderValue = Mathf.Clamp01( m_DispLife / maxLife );
		}
		if( m_PreDamageBar != null )
		{
			m_PreDamageBar.sliderValue = Mathf.Clamp01( ( m_TargetLife - m_PredictionDamage ) / maxLife );
		}
		if( m_LifeLabel != null )
		{
			m_LifeLabel.text = Mathf.CeilToInt( m_DispLife ).ToString();
		}
	}
}
