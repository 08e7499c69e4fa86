using UnityEngine;

/// <summary>
/// Marks where the battle's damage numbers and hit effects appear: the position of the EffectPos
/// that woke last (the origin while there is none).
/// </summary>
public class EffectPos : MonoBehaviour
{
	private static EffectPos s_Current = null;

	public static Vector3 position
	{
		get { return ( s_Current != null ) ? s_Current.transform.position : Vector3.zero; }
	}

	void Awake()
	{
		s_Current = this;
	}

	void OnDestroy()
	{
		if( s_Current == this ) {
			s_Current = null;
		}
	}
}
