/*
 * TreeManager keeps m_FruitList as the scene-side copy of YorishiroTreeData's put nuts, matched by
 * position id. UpdateTreeModel rebuilds the model and all fruit, while Update either rebuilds on a
 * level change or reconciles through SyncFruit. AddFruitCount writes to the data first and then
 * adjusts the fruit at that position. Touch lookup needs PlayScene to have been called and no
 * pause. HarvestFruit takes a fruit off the list, so the next SyncFruit grows a new one there if
 * the data still holds nuts at that position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The Yorishiro tree itself: shows the model for the tree's level, keeps the star fruits hanging on
/// it the same as the fruit in YorishiroTreeData (each at its place from the nuts position master),
/// finds the fruit under a touch and picks it. While playing and not paused it follows the data
/// every frame, so a level-up or new fruit from the server shows at once.
/// </summary>
public class TreeManager : MonoBehaviour
{
	// タッチで実を拾う距離 (画面ピクセル).
	private const float TOUCH_RADIUS = 60.0f;

	// レベル毎の樹のモデル (レベル1から順, 足りない分は最後のモデル).
	[SerializeField]
	private GameObject[] m_TreeModels;
	// 実を生らせるルート.
	[SerializeField]
	private Transform m_FruitRoot;
	// 実のプレハブ (無ければ空のオブジェクトに StarFruit を付けます).
	[SerializeField]
	private UnityEngine.Object m_PrefabFruit;
	// レベルアップ時のエフェクト.
	[SerializeField]
	private ParticleSystem m_LevelupEffect;

	// 生っている実.
	private List<StarFruit> m_FruitList = new List<StarFruit>();
	// モデルに反映済みのレベル.
	private ushort m_ModelLevel = 0;
	// シーン再生中か.
	private bool m_IsPlay = false;
	// 一時停止中か (リログイン中).
	private bool m_IsPause = false;

	// 樹のモデルと実をデータに合わせて作り直します.
	public void UpdateTreeModel()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		// Storing the level here lets Update spot the next change and rebuild only once for it.
		m_ModelLevel = data.m_TreeLevel;
		if (null != m_TreeModels && 0 < m_TreeModels.Length)
		{
			// Level 1 picks index 0; level 0 clamps to 0, and a level past the last model uses the
			// last one, e.g. level 5 with 3 models gives index 2.
			int index = Mathf.Clamp(m_ModelLevel - 1, 0, m_TreeModels.Length - 1);
			for (int i = 0; i < m_TreeModels.Length; i++)
			{
				if (null != m_TreeModels[i])
				{
					m_TreeModels[i].SetActive(i == index);
				}
			}
		}

		// Every fruit is destroyed and the list cleared so that SyncFruit grows each one fresh
		// from the data.
		for (int i = 0; i < m_FruitList.Count; i++)
		{
			if (null != m_FruitList[i])
			{
				Destroy(m_FruitList[i].gameObject);
			}
		}
		m_FruitList.Clear();
		SyncFruit();
	}

	// 通常処理を始めます.
	public void PlayScene()
	{
		m_IsPlay = true;
	}

	// 一時停止を切り替えます.
	public void SetPause(bool pause)
	{
		m_IsPause = pause;
	}

	// 実を生らせます: 同じ位置に同じ実があれば個数を足します.
	public void AddFruitCount(uint nuts_id, MasterDataRTD.SpiritsPutNuts put_nuts)
	{
		if (null == put_nuts)
		{
			return;
		}
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		// The entry AddPutNuts returns is treated as the current state for that position and
		// compared with the fruit already hanging there.
		MasterDataRTD.SpiritsPutNuts nuts = data.AddPutNuts(nuts_id, put_nuts.num, put_nuts.pos_id);
		StarFruit fruit = FindFruit(nuts.pos_id);
		// Same nuts at the position: only the count changes. Otherwise the old fruit, if any, is
		// replaced; RemoveFruit ignores null.
		if (null != fruit && fruit.m_NutsID == nuts.nuts_id)
		{
			fruit.m_Num = nuts.num;
		}
		else
		{
			RemoveFruit(fruit);
			CreateFruit(nuts);
		}
	}

	// 画面上の位置に一番近い、まだ収穫していない実を取得します (届かなければ null).
	public StarFruit GetTouchFruit(Vector3 screenPos)
	{
		Camera camera = Camera.main;
		if (!m_IsPlay || m_IsPause || null == camera)
		{
			return null;
		}
		StarFruit result = null;
		// Starting from the squared radius means only fruit within 60 screen pixels qualify.
		// Comparing squared distances avoids a square root, and with `<=` the later fruit wins a
		// tie.
		float nearest = TOUCH_RADIUS * TOUCH_RADIUS;
		for (int i = 0; i < m_FruitList.Count; i++)
		{
			StarFruit fruit = m_FruitList[i];
			if (null == fruit || fruit.IsHarvest())
			{
				continue;
			}
			Vector3 pos = camera.WorldToScreenPoint(fruit.transform.position);
			float dx = pos.x - screenPos.x;
			float dy = pos.y - screenPos.y;
			float distance = dx * dx + dy * dy;
			if (distance <= nearest)
			{
				nearest = distance;
				result = fruit;
			}
		}
		return result;
	}

	// 実を収穫します: 星箱に飛ばして樹から外します. 収穫できたら true.
	public bool HarvestFruit(StarFruit fruit)
	{
		// The Contains check rejects a fruit that a sync already removed or that was harvested
		// before.
		if (null == fruit || fruit.IsHarvest() || !m_FruitList.Contains(fruit))
		{
			return false;
		}
		m_FruitList.Remove(fruit);
		fruit.Harvest(SceneYorishiroTree.StarBoxObject);
		SoundManager soundManager = Singleton<SoundManager>.Instance;
		if (null != soundManager)
		{
			soundManager.PlaySE(SoundManager.SEID.SEIDGetTreasure);
		}
		return true;
	}

	void Update()
	{
		if (!m_IsPlay || m_IsPause)
		{
			return;
		}
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		if (m_ModelLevel != data.m_TreeLevel)
		{
			// レベルが上がったのでモデルを変えます.
			UpdateTreeModel();
			if (null != m_LevelupEffect)
			{
				m_LevelupEffect.Play();
			}
			// No SyncFruit here, because UpdateTreeModel has already rebuilt the fruit from the
			// data.
			return;
		}
		SyncFruit();
	}

	// 生っている実をデータに合わせます.
	private void SyncFruit()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		// Destroyed Unity objects compare equal to null, so they are dropped before the loops read
		// their fields.
		m_FruitList.RemoveAll(f => null == f);

		// データに無い実、中身が変わった実を外します.
		for (int i = m_FruitList.Count - 1; 0 <= i; i--)
		{
			StarFruit fruit = m_FruitList[i];
			MasterDataRTD.SpiritsPutNuts nuts = data.GetPutNuts(fruit.m_PosID);
			if (null == nuts || nuts.nuts_id != fruit.m_NutsID)
			{
				RemoveFruit(fruit);
			}
			else
			{
				fruit.m_Num = nuts.num;
			}
		}

		// まだ生っていない実を生らせます.
		for (int i = 0; i < data.m_PutNuts.Count; i++)
		{
			MasterDataRTD.SpiritsPutNuts nuts = data.m_PutNuts[i];
			// Lookup is by position only, so two data entries sharing a pos_id grow a single
			// fruit.
			if (null != nuts && null == FindFruit(nuts.pos_id))
			{
				CreateFruit(nuts);
			}
		}
	}

	// 位置に生っている実を探します.
	private StarFruit FindFruit(int pos_id)
	{
		for (int i = 0; i < m_FruitList.Count; i++)
		{
			if (null != m_FruitList[i] && pos_id == m_FruitList[i].m_PosID)
			{
				return m_FruitList[i];
			}
		}
		return null;
	}

	// 実を作ります.
	private StarFruit CreateFruit(MasterDataRTD.SpiritsPutNuts nuts)
	{
		Transform root = (null != m_FruitRoot) ? m_FruitRoot : transform;
		GameObject go = null;
		if (null != m_PrefabFruit)
		{
			// If the prefab is not a GameObject, the cast gives null and an empty object is made
			// instead.
			go = Instantiate(m_PrefabFruit) as GameObject;
		}
		if (null == go)
		{
			go = new GameObject("StarFruit");
		}
		go.transform.parent = root;
		go.transform.localPosition = GetFruitPosition(nuts.pos_id);
		go.transform.localScale = Vector3.one;
		StarFruit fruit = go.GetComponent<StarFruit>();
		if (null == fruit)
		{
			fruit = go.AddComponent<StarFruit>();
		}
		fruit.Setup(nuts.nuts_id, nuts.num, nuts.pos_id);
		m_FruitList.Add(fruit);
		return fruit;
	}

	// 実を外して消します.
	private void RemoveFruit(StarFruit fruit)
	{
		if (null == fruit)
		{
			return;
		}
		m_FruitList.Remove(fruit);
		Destroy(fruit.gameObject);
	}

	// 位置IDの場所 (実の位置マスタ, 無ければ根元).
	private Vector3 GetFruitPosition(int pos_id)
	{
		MasterDataRTD.SpiritsNutsPositionMaster[] masters = ClientData.m_SpiritsNutsPositionMaster;
		if (null != masters)
		{
			for (int i = 0; i < masters.Length; i++)
			{
				if (null != masters[i] && pos_id == masters[i].pos_id)
				{
					// The master's x and y are taken in the fruit root's local space, with z set
					// to 0.
					return new Vector3(masters[i].x, masters[i].y, 0.0f);
				}
			}
		}
		return Vector3.zero;
	}
}
