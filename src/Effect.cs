using UnityEngine;

/// <summary>
/// A particle effect made by ParticleManager. One set up with Init starts after its delay (with its
/// sound), counts as alive for EffectData and destroys itself when its particles have stopped; one
/// without Init is played and stopped by its owner.
/// </summary>
public class Effect : MonoBehaviour
{
	private EffectData.EffectID	m_ID			= EffectData.EffectID.MAX;
	private bool				m_Counted		= false;
	private bool				m_AutoDestroy	= false;
	private bool				m_Started		= false;
	private float				m_Delay			= 0.0f;
	private Transform			m_Follow		= null;
	private SoundManager.SEID	m_PlaySE		= SoundManager.SEID.SEIDMax;
	private ParticleSystem[]	m_Particles		= null;

	void Awake()
	{
		CollectParticles();
	}

	void OnDestroy()
	{
		if( m_Counted ) {
			EffectData.RemoveEffectCount( m_ID );
			m_Counted = false;
		}
	}

	void Update()
	{
		if( m_Follow != null ) {
			transform.position = m_Follow.position;
		}
		if( !m_AutoDestroy ) {
			return;
		}
		if( !m_Started ) {
			m_Delay -= Time.deltaTime;
			if( m_Delay <= 0.0f ) {
				Play();
			}
		} else if( !IsParticlePlaying() ) {
			GameObject.Destroy( gameObject );
		}
	}

	/// <summary>
	/// Makes this a self-destroying effect of an id, following a transform when one is given.
	/// It starts on the next frame, or after SetStartDelay's delay.
	/// </summary>
	public void Init( Transform follow, EffectData.EffectID id )
	{
		m_Follow		= follow;
		m_ID			= id;
		m_AutoDestroy	= true;
		m_Started		= false;
		m_Delay			= 0.0f;
		if( !m_Counted ) {
			EffectData.AddEffectCount( id );
			m_Counted = true;
		}
		CollectParticles();
		for( int i = 0; i < m_Particles.Length; i++ ) {
			m_Particles[i].Stop();
		}
	}

	public void SetStartDelay( float delay )
	{
		m_Delay = delay;
	}

	/// <summary>
	/// The sound played when the effect starts; SEIDMax plays none.
	/// </summary>
	public void SetSeOnPlay( SoundManager.SEID se )
	{
		m_PlaySE = se;
	}

	public void SetStartColor( Color color )
	{
		ChangeStartColor( color );
	}

	public void ChangeStartColor( Color color )
	{
		CollectParticles();
		for( int i = 0; i < m_Particles.Length; i++ ) {
			m_Particles[i].startColor = color;
		}
	}

	public void SetActive( bool active )
	{
		gameObject.SetActive( active );
	}

	public void Play()
	{
		m_Started = true;
		CollectParticles();
		for( int i = 0; i < m_Particles.Length; i++ ) {
			m_Particles[i].Play();
		}
		if( m_PlaySE != SoundManager.SEID.SEIDMax ) {
			Singleton<SoundManager>.Instance.PlaySE( m_PlaySE );
		}
	}

	/// <summary>
	/// True while it waits for its delay or any of its particles plays.
	/// </summary>
	public bool IsPlaying()
	{
		if( m_AutoDestroy && !m_Started ) {
			return true;
		}
		return IsParticlePlaying();
	}

	/// <summary>
	/// Stops emitting; particles already out live on.
	/// </summary>
	public void StopEmit()
	{
		CollectParticles();
		for( int i = 0; i < m_Particles.Length; i++ ) {
			m_Particles[i].Stop();
		}
	}

	/// <summary>
	/// Stops and removes every particle at once.
	/// </summary>
	public void StopImmidiately()
	{
		CollectParticles();
		for( int i = 0; i < m_Particles.Length; i++ ) {
			m_Particles[i].Stop();
			m_Particles[i].Clear();
		}
	}

	private bool IsParticlePlaying()
	{
		if( m_Particles == null ) {
			return false;
		}
		for( int i = 0; i < m_Particles.Length; i++ ) {
			if( m_Particles[i] != null && m_Particles[i].isPlaying ) {
				return true;
			}
		}
		return false;
	}

	private void CollectParticles()
	{
		if( m_Particles == null ) {
			m_Particles = GetComponentsInChildren<ParticleSystem>( true );
		}
	}
}
