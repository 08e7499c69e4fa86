/*
 * Draws a single digit as one quad textured with the sprite's full atlas rectangle, with all four
 * corners in the widget colour.
 */
using UnityEngine;

/// <summary>
/// ナンバーユニット用スプライト。1つの数字の表示に特化
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/NumberUnitSprite")]
public class UINumberUnitSprite : UISprite
{
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		//uvの左上，右下を取り出して普通に計算
		Vector2 uvBase = new Vector2 (mOuterUV.xMin, mOuterUV.yMin); 
		// No tiling or offset is applied. The UVs run exactly from the region's minimum corner to
		// its maximum.
		Vector2 uvEnd = new Vector2 (mOuterUV.xMax, mOuterUV.yMax);

		verts.Expand(4);	//NGUIにとって既に大きさが確定しているのでExpandで要素分スペースを確保だけ
		uvs.Expand(4);
		cols.Expand(4);

		//ここからMeshに貼る
		verts.Add (new Vector3 (1f,0f,0f));
		verts.Add (new Vector3 (1f,-1f,0f));
		verts.Add (new Vector3 (0f,-1f,0f));
		verts.Add (new Vector3 (0f,0f,0f));
		// Each UV lines up by index with the vertex added above it, top-right first. The two lists
		// must keep the same order.
		uvs.Add (uvEnd);
		uvs.Add (new Vector2 (uvEnd.x ,uvBase.y));
		uvs.Add (uvBase);
		uvs.Add (new Vector2 (uvBase.x,uvEnd.y));

		Color32 color32 = color;

		cols.Add (color32);
		cols.Add (color32);
		cols.Add (color32);
		cols.Add (color32);
	}
}
