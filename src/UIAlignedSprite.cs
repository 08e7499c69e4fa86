/*
 * Draws a sprite as one quad whose texture coordinates can repeat and shift across the atlas
 * region. Tiling scales the UV span, and Offset moves its start in units of that scaled span.
 * Changing Offset marks the widget changed so the quad is rebuilt.
 */
using UnityEngine;
/// <summary>
/// Displays a rectangle using its currently assigned atlas and sprite.
/// </summary>
/// Offset を追加
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Sprite (Aligned)")]
public class UIAlignedSprite : UISprite
{
	private Vector2 offset = new Vector2(0, 0);//アトラスからのオフセット

	public Vector2 Tiling = new Vector2(1, 1);//タイリング数

	/// <summary>
	/// The changed flag is set only on a real change, so assigning the same value does not force a
	/// rebuild.
	/// </summary>
	public Vector2  Offset {
		set {
			if (offset  != value) {
				offset = value;
				mChanged = true;
			}
		}
		get {
			return offset ;
		}
	}


	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Rect outer = mOuterUV; 
		float width = (outer.xMax - outer.xMin ) * Tiling.x;
		float height = (outer.yMax - outer.yMin) * Tiling.y;
		// For example, an atlas region spanning x 0.25 to 0.5 with Tiling.x 2 gives a width of
		// 0.5. An Offset.x of 0.5 then moves the start to 0.5 and the end to 1.0.
		Vector2 uvBaseOffset = new Vector2 (outer.xMin + width * Offset.x ,outer.yMin + height * Offset.y );
		Vector2 uvEnd = new Vector2 (uvBaseOffset.x + width, uvBaseOffset.y + height);


		// A unit quad from (0,0) to (1,-1). The vertices and the UVs below are paired by index, so
		// their order must stay the same.
		verts.Add (new Vector3 (1f,0f,0f));
		verts.Add (new Vector3 (1f,-1f,0f));
		verts.Add (new Vector3 (0f,-1f,0f));
		verts.Add (new Vector3 (0f,0f,0f));
		uvs.Add (uvEnd);
		uvs.Add (new Vector2 (uvEnd.x ,uvBaseOffset.y));
		uvs.Add (uvBaseOffset);
		uvs.Add (new Vector2 (uvBaseOffset.x,uvEnd.y));

        // All four corners get the widget colour, so there is no gradient.
        Color32 color32 = color;
		cols.Add (color32);
		cols.Add (color32);
		cols.Add (color32);
		cols.Add (color32);
	}
}
