using UnityEngine;

public class WayModel : MonoBehaviour
{
	/// <summary>
	/// マス目Ｘ位置
	/// </summary>
	[HideInInspector]
	public int		CellIndexX;
	/// <summary>
	/// マス目Ｙ位置
	/// </summary>
	[HideInInspector]
	public int		CellIndexY;
	/// <summary>
	/// 移動タイプ
	/// </summary>
	[HideInInspector]
	public PanelWay.WayType WayType;

	/// <summary>
	/// 参照回数
	/// </summary>
	[HideInInspector]
	public int		RefCount;

	/// <summary>
	/// Starts the reference count at one for the caller that placed the marker; the boss flag is
	/// not stored.
	/// </summary>
	public void Init( PanelWay.WayType wayType, int cellx, int celly, bool boss )
	{
		WayType = wayType;
		CellIndexX = cellx;
		CellIndexY = celly;
		RefCount = 1;
		
	}

}
