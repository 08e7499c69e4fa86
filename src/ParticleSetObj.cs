using UnityEngine;

/// <summary>
/// A set of particle systems played as one effect in three parts: an entry, a loop that follows
/// it and an exit (used for the smoke over a player fighting in multiplay). Without parts set,
/// every particle system under it is the loop.
/// </summary>
public class ParticleSetObj : MonoBehaviour
{
	private enum State { Stop, In, Loop, Out }

	[SerializeField]
	private ParticleSystem[]	m_InParticles	= null;
	[SerializeField]
	private ParticleSystem[]	m_LoopParticles	= null;
	[SerializeField]
	private ParticleSystem[]	m_OutParticles	= null;

	private State				m_State			= State.Stop;

	void Awake()
	{
		if( IsEmpty( m_InParticles ) && IsEmpty( m_LoopParticles ) && IsEmpty( m_OutParticles ) ) {
			m_LoopParticles = GetComponentsInChildren<ParticleSystem>( true );
		}
	}

	void Update()
	{
		// The loop starts once the entry has finished; the set stops once the exit has.
		if( m_State == State.In && !IsPlaying( m_InParticles ) ) {
			Play( m_LoopParticles );
			m_State = State.Loop;
		} else if( m_State == State.Out && !IsPlaying( m_OutParticles ) ) {
			m_State = State.Stop;
		}
	}

	public void SetActive( bool active )
	{
		gameObject.SetActive( active );
	}

	public void PlayInAndLoop()
	{
		Stop( m_OutParticles, true );
		if( IsEmpty( m_InParticles ) ) {
			Play( m_LoopParticles );
			m_State = State.Loop;
		} else {
			Play( m_InParticles );
			m_State = State.In;
		}
	}

	public void PlayOut()
	{
		Stop( m_InParticles, false );
		Stop( m_LoopParticles, false );
		Play( m_OutParticles );
		m_State = IsEmpty( m_OutParticles ) ? State.Stop : State.Out;
	}

	/// <summary>
	/// Stops emitting everywhere; the particles out die away by themselves.
	/// </summary>
	public void FadeOut()
	{
		Stop( m_InParticles, false );
		Stop( m_LoopParticles, false );
		Stop( m_OutParticles, false );
		m_State = State.Stop;
	}

	public void StopImmidiatelyAll()
	{
		Stop( m_InParticles, true );
		Stop( m_LoopParticles, true );
		Stop( m_OutParticles, true );
		m_State = State.Stop;
	}

	private static bool IsEmpty( ParticleSystem[] particles )
	{
		return particles == null || particles.Length == 0;
	}

	private static void Play( ParticleSystem[] particles )
	{
		if( particles == null ) {
			return;
		}
		for( int i = 0; i < particles.Length; i++ ) {
			if( particles[i] != null ) {
				particles[i].Play();
			}
		}
	}

	private static void Stop( ParticleSystem[] particles, bool clear )
	{
		if( particles == null ) {
			return;
		}
		for( int i = 0; i < particles.Length; i++ ) {
			if( particles[i] == null ) {
				continue;
			}
			particles[i].Stop();
			if( clear ) {
				particles[i].Clear();
			}
		}
	}

	private static bool IsPlaying( ParticleSystem[] particles )
	{
		if( particles == null ) {
			return false;
		}
		for( int i = 0; i < particles.Length; i++ ) {
			if( particles[i] != null && particles[i].isPlaying ) {
				return true;
			}
		}
		return false;
	}
}
