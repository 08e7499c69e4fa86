using UnityEngine;

/// <summary>
/// The soul change shown beside the party's soul total: "-N" when soul is spent (a negative amount
/// is a gain, "+N"). It can flash a damage effect, then fades out and removes itself.
/// </summary>
public class UISoulSubCounter : UICounterBasic
{
	[SerializeField]
	private ParticleSystem m_DamageEffect = null;

	protected override void OnDestroy()
	{
		m_DamageEffect = null;
		base.OnDestroy();
	}

	public void Init( int soulSub )
	{
		Init();
		if( UISoul.Instance != null )
		{
			transform.position = UISoul.Instance.transform.position;
		}
		SetCount( -soulSub );
	}

	/// <summary>Flashes the damage effect over the counter.</summary>
	public void PlayDamageEffect()
	{
		if( m_DamageEffect != null )
		{
			m_DamageEffect.gameObject.SetActive( true );
			m_DamageEffect.Play();
		}
	}

	protected override void Update()
	{
		base.Update();
		if( m_Color_Cur.a <= 0.0f )
		{
			Destroy( gameObject );
		}
	}
}
