/*
 * Keeps route marker models per grid cell, instantiated from WayObjects by route type and shared
 * through a reference count. AddWay reuses a live marker of the same type on the cell by raising
 * its count and moving it. Otherwise it lowers the old marker's count and spawns a new one.
 * RemoveWay only lowers counts. LateUpdate destroys markers whose count is zero or below, and on
 * STORM maps hides the renderers of the rest. GetWay skips markers at zero, so a dead marker can
 * share a cell with its replacement until LateUpdate clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WayModelManager : Singleton<WayModelManager>
{
	// 移動タイプごとのモデルの配列
	public		GameObject[]			WayObjects;
	/// <summary>
	/// Initial capacity of 32 entries; the list grows as needed.
	/// </summary>
	private		List<WayModel>			wayList = new List<WayModel>(32);
	// モデルの高さ調整用オフセット
	private		Vector3					modelOffset = new Vector3(0f,0.01f,0f);

	void LateUpdate ()
	{
		for( int i=0;i<wayList.Count;i++ )
		{
			if( wayList[i].RefCount <= 0 )
			{
				Destroy( wayList[i].gameObject );
				wayList.RemoveAt(i);
			}
			else
			{
				// Hiding repeats every frame for each live marker; nothing here re-enables the
				// renderers.
				if ( LevelResources.GetMapType() == LevelResources.MapTable.E_MAP_TYPE.STORM ) {
					wayList[i].GetComponent<Renderer>().enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// 移動経路一覧に追加(参照回数処理有り)
	/// </summary>
	public WayModel AddWay(PanelWay.WayType wayType,int cellx , int celly , Vector3 pos )
	{
		WayModel Model = GetWay(cellx,celly);
		if( Model )
		{
			// すでに経路登録されているモデルの種類が違う場合は、現状の経路に置くモデルを削除して登録し直し
			// 種類が一緒の場合は、参照回数を増やして終了
			if( Model.WayType == wayType )
			{
				// Same type on the cell: one more reference, and the marker moves to the new
				// position.
				Model.RefCount++;
				GameObject obj = Model.gameObject;
				obj.transform.position = pos + modelOffset;
			}
			else
			{
				// Different type: the old marker's count drops by one and a new marker is created
				// either way.
				RemoveWay(Model);
				Model = null;
			}
		}

		if( !Model )
		{
			// wayType indexes WayObjects; a null prefab creates nothing and AddWay returns null.
			if( WayObjects[(int)wayType] != null )
			{
				// Placed 0.01 above pos and turned 180 degrees about Y.
				GameObject obj = Instantiate(WayObjects[(int)wayType], pos+modelOffset, Quaternion.Euler(0f,180f,0f))as GameObject;
				obj.transform.parent = this.transform;
				Model = obj.GetComponent<WayModel>();
				// Init sets RefCount to 1.
				Model.Init(wayType,cellx,celly,false);
				wayList.Add(Model);
			}
		}

		return Model;
	}

	/// <summary>
	/// 経路内にモデルが含まれているか調べる
	/// </summary>
	bool ExistsWay(WayModel way)
	{
		return wayList.Contains(way);
	}

	/// <summary>
	/// 経路内にモデルが含まれているか調べる
	/// </summary>
	bool ExistsWay(int cellx, int celly)
	{
		for (int i=0; i<wayList.Count; i++)
		{
			WayModel Model = wayList[i];
			if( Model.CellIndexX == cellx && Model.CellIndexY == celly )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// モデルの参照数を減らす
	/// </summary>
	public void RemoveWay(WayModel way)
	{
		// No lower bound; LateUpdate destroys the marker once the count is 0 or below.
		way.RefCount--;
	}
	
	/// <summary>
	/// 経路からモデルを抜いて破棄する
	/// </summary>
	bool ReleaseWay(WayModel way)
	{
		// Destroys at once, unlike RemoveWay, which waits for LateUpdate.
		if (wayList.Remove(way))
		{
			Destroy(way.gameObject);
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// インデックスから経路のモデルを取得
	/// </summary>
	public WayModel GetWay(int cellx, int celly) 
	{
		// Linear search; returns the first marker on the cell whose count is above zero.
		for (int i=0; i<wayList.Count; i++)
		{
			WayModel Model = wayList[i];
			// Markers with a count of 0 or below are treated as absent.
			if( Model.CellIndexX == cellx && Model.CellIndexY == celly && Model.RefCount > 0 )
			{
				return Model;
			}
		}
		
		return null;
	}

	/// <summary>
	/// 経路からモデルを抜いて破棄する
	/// </summary>
	bool ReleaseWay(int cellx , int celly )
	{
		WayModel Model = GetWay(cellx,celly);
		if( Model != null )
		{
			return ReleaseWay(Model);
		}
		
		return false;
	}

	/// <summary>
	/// 経路のモデルの参照数を減らす
	/// </summary>
	public void RemoveWay(int cellx, int celly)
	{
		WayModel Model = GetWay(cellx, celly);
		if (Model != null)
		{
			RemoveWay(Model);
		}
	}

}
