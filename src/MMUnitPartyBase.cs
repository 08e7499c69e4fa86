using UnityEngine;

/// <summary>
/// Base of the party screens: the party panel of the scene, whose touches are turned off while the
/// menu frame handles a press (back) and on again by the screen. Instance is the scene's one.
/// </summary>
public class MMUnitPartyBase : Singleton<MMUnitPartyBase>
{
	private bool m_TouchActive = true;

	/// <summary>Lets the party panel's buttons be pressed or not.</summary>
	public void SetTouchActivity( bool active )
	{
		m_TouchActive = active;
		Collider[] colliders = GetComponentsInChildren<Collider>( true );
		for( int i = 0; i < colliders.Length; i++ )
		{
			colliders[i].enabled = active;
		}
	}
}
