/*
 * Holds a fixed 640×960 reference size; Start recomputes the width-to-height ratio.
 */
using UnityEngine;

public class ScreenInfo : MonoBehaviour
{
	public static float	Width = 640f;
	public static float	Height = 960f;
	public static float	WidthRatio = 0.6666667f;

	void Start ()
	{
		WidthRatio = Width / Height;
	}
}
