using UnityEngine;

/// <summary>
/// The tutorial's pointing arrow in the main menu. SetUp shows it on a target: at the offset kept
/// for that kind of target in the target's space, at scale 1, and plays its own animation (the bob)
/// when it has one. SetActive shows or hides it.
/// </summary>
public class TutoArrowMenu : MonoBehaviour
{
	public enum E_TYPE
	{
		TUTO_MAP_WORLD,			// a field icon on the world map
		TUTO_MAP_FIELD,			// an area icon on the field map
		TUTO_EVO_BTN_TAB,		// the unit tab of the tab bar
		TUTO_GACHA_BTN_TAB,		// the gacha tab of the tab bar
	}

	/// <summary>Offsets from the target, in the order of E_TYPE; the tab ones are from the tab bar's centre.</summary>
	public Vector3[] m_Offsets = new Vector3[]
	{
		new Vector3( 0f, 60f, 0f ),
		new Vector3( 0f, 60f, 0f ),
		new Vector3( -160f, 80f, 0f ),
		new Vector3( 53f, 80f, 0f ),
	};

	private E_TYPE m_Type = E_TYPE.TUTO_MAP_WORLD;

	public E_TYPE type
	{
		get { return m_Type; }
	}

	public void SetUp( E_TYPE arrowType, Transform target )
	{
		m_Type = arrowType;
		int index = (int)arrowType;
		Vector3 offset = ( null != m_Offsets && index < m_Offsets.Length ) ? m_Offsets[ index ] : Vector3.zero;
		transform.localScale = Vector3.one;
		transform.position = ( null != target ) ? target.TransformPoint( offset ) : offset;
		SetActive( true );

		Animation anim = GetComponent<Animation>();
		if( null != anim )
		{
			anim.Play();
		}
	}

	public void SetActive( bool active )
	{
		gameObject.SetActive( active );
	}
}
