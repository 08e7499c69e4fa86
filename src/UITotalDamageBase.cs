using UnityEngine;

/// <summary>
/// The running total of the damage a chain does to the enemy. Each hit adds to it and replays the
/// digit animation (AddDamageAndStartAnimation); it stays while hits keep coming and fades out
/// TimeToLive seconds after the last one, then removes itself.
/// </summary>
public class UITotalDamageBase : UIDamageCounterBase
{
	/// <summary>Seconds shown after the last hit when the prefab sets no TimeToLive.</summary>
	private const float DEFAULT_TIME_TO_LIVE = 2.0f;

	/// <summary>Starts the total at zero, hidden until the first hit.</summary>
	public virtual void Init()
	{
		LoadNumberPrefab();

		m_Type = CounterType.Normal;
		m_IsEnemyDamage = true;
		if( TimeToLive <= 0.0f )
		{
			TimeToLive = DEFAULT_TIME_TO_LIVE;
		}
		Counter = 0;
		lastCounter = -1;
		m_timer = TimeToLive;

		CalculationFigure();
		UpdateSprite();
		Hide();
	}

	/// <summary>Adds to the total.</summary>
	public virtual void AddCounter( int count )
	{
		Counter += count;
	}

	/// <summary>Adds a hit, redraws the total and replays its digit animation.</summary>
	public void AddDamageAndStartAnimation( int damage )
	{
		AddCounter( damage );
		CalculationFigure();
		SetDirty();
		UpdateSprite();
		ResetLifeTime( TimeToLive );
		SetAlphaToAllSprites( 1.0f );
		// Before the start delay has run out the total stays hidden; StartCounter shows it.
		if( Delay < 0.0f )
		{
			Show();
			StartNumberAnimation();
		}
	}

	protected override void StartCounter()
	{
		if( Counter != 0 )
		{
			Show();
			StartNumberAnimation();
		}
	}

	protected override void CheckEndCounter()
	{
		if( Delay < 0.0f && m_timer <= 0.0f )
		{
			Hide();
			if( m_AutoDestroy )
			{
				DestroySelf();
			}
		}
	}

	/// <summary>Removes the counter; the factory forgets it if it is the current total.</summary>
	public void DestroySelf()
	{
		if( UICounterFactory.Total == this )
		{
			UICounterFactory.Total = null;
		}
		Destroy( gameObject );
	}
}
