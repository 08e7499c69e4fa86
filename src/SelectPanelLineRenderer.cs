using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line drawn through the battle panels of a chain: point i is set with SetPosition and the
/// number of points in use with SetVertexCount. Each segment between two points in use is a
/// stretched sprite (made from SegmentObject as needed) in the colour of its starting point.
/// </summary>
public class SelectPanelLineRenderer : MonoBehaviour
{
	/// <summary>The segment template: a UISprite one unit long along x.</summary>
	public GameObject SegmentObject;
	/// <summary>Thickness of a segment.</summary>
	public float LineWidth = 0.02f;

	private List<Vector3> m_Positions = new List<Vector3>( 8 );
	private List<Color> m_Colors = new List<Color>( 8 );
	private List<UISprite> m_Segments = new List<UISprite>( 8 );
	private int m_VertexCount = 0;

	void OnDestroy()
	{
		m_Segments.Clear();
		SegmentObject = null;
	}

	/// <summary>Sets a point of the line (world position) and the colour of the segment it starts.</summary>
	public void SetPosition( int index, Vector3 position, Color color )
	{
		while( m_Positions.Count <= index )
		{
			m_Positions.Add( Vector3.zero );
			m_Colors.Add( Color.white );
		}
		m_Positions[index] = position;
		m_Colors[index] = color;
	}

	/// <summary>Sets how many points are drawn; the segments join them in order.</summary>
	public void SetVertexCount( int count )
	{
		m_VertexCount = Mathf.Clamp( count, 0, m_Positions.Count );
		UpdateSegments();
	}

	private void UpdateSegments()
	{
		int segmentNum = Mathf.Max( 0, m_VertexCount - 1 );
		while( m_Segments.Count < segmentNum && SegmentObject != null )
		{
			GameObject obj = Instantiate( SegmentObject ) as GameObject;
			obj.transform.parent = transform;
			UISprite sprite = obj.GetComponent<UISprite>();
			if( sprite == null )
			{
				sprite = obj.AddComponent<UISprite>();
			}
			m_Segments.Add( sprite );
		}

		for( int i = 0; i < m_Segments.Count; ++i )
		{
			UISprite sprite = m_Segments[i];
			if( i >= segmentNum )
			{
				sprite.enabled = false;
				continue;
			}
			Vector3 from = m_Positions[i];
			Vector3 to = m_Positions[i + 1];
			Vector3 diff = to - from;
			Transform trans = sprite.transform;
			trans.position = ( from + to ) * 0.5f;
			trans.rotation = Quaternion.AngleAxis( Mathf.Atan2( diff.y, diff.x ) * Mathf.Rad2Deg, Vector3.forward );
			trans.localScale = new Vector3( diff.magnitude, LineWidth, 1.0f );
			sprite.color = m_Colors[i];
			sprite.enabled = true;
		}
	}
}
