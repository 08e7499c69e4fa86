/*
 * Holds inspector-assigned references to six objects marking the bottom and top left, center and
 * right screen positions; no behavior.
 */
using UnityEngine;

public class ScreenMarker : MonoBehaviour
{
	// BottomLeft
	public GameObject					m_ScreenBottomLeft;
	// BottomCenter
	public GameObject					m_ScreenBottomCenter;
	// BottomRight
	public GameObject					m_ScreenBottomRight;
	// TopLeft
	public GameObject					m_ScreenTopLeft;
	// TopCenter
	public GameObject					m_ScreenTopCenter;
	// TopRight
	public GameObject					m_ScreenTopRight;
}
