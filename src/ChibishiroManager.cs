using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes and keeps the chibi lords (spirits) of the Yorishiro tree: one ChibiAI per spirit in
/// YorishiroTreeData, built the first time the scene asks whether they are ready (after the tree
/// login), rebuilt on re-login, added one by one when a spirit is added, and taken away when their
/// spirit is gone from the data or their grave is touched.
/// </summary>
public class ChibishiroManager : MonoBehaviour
{
	// チビ城主プレハブ (無ければ空のオブジェクトに ChibiAI を付けます).
	[SerializeField]
	private UnityEngine.Object m_PrefabChibishiro;
	// チビ城主生成ルート.
	[SerializeField]
	private Transform m_RootChibishiro;

	// 生成したチビ城主.
	private List<ChibiAI> m_ChibiList = new List<ChibiAI>();
	// 初期化済みか.
	private bool m_IsInitialize = false;
	// シーン再生中か.
	private bool m_IsPlay = false;

	// 初期化が終わったか: 初めて呼ばれた時にデータのチビ城主を全て作ります.
	public bool IsInitialize()
	{
		if (!m_IsInitialize)
		{
			// 前に居たチビ城主の位置の割り当てが残らないように解いてから作ります.
			YTFieldManager.Reset();
			GenerateAll();
			m_IsInitialize = true;
		}
		return m_IsInitialize;
	}

	// チビ城主を動かし始めます.
	public void PlayScene()
	{
		m_IsPlay = true;
		for (int i = 0; i < m_ChibiList.Count; i++)
		{
			if (null != m_ChibiList[i])
			{
				m_ChibiList[i].Play();
			}
		}
	}

	// チビ城主を１人作ります. isNew なら出現エフェクトを出します.
	public ChibiAI GenerateChibishiro(MasterDataRTD.Spirits spirits, bool isNew)
	{
		if (null == spirits)
		{
			return null;
		}
		// 同じチビ城主が既にいれば作り直します.
		DestroyChibishiro(FindChibi(spirits.instance_id));

		GameObject go = null;
		if (null != m_PrefabChibishiro)
		{
			go = Instantiate(m_PrefabChibishiro) as GameObject;
		}
		if (null == go)
		{
			go = new GameObject("Chibi");
			go.AddComponent<BoxCollider>();
		}
		go.transform.parent = (null != m_RootChibishiro) ? m_RootChibishiro : transform;
		go.transform.localScale = Vector3.one;
		ChibiAI ai = go.GetComponent<ChibiAI>();
		if (null == ai)
		{
			ai = go.AddComponent<ChibiAI>();
		}
		ai.Setup(spirits, isNew);
		if (m_IsPlay)
		{
			ai.Play();
		}
		m_ChibiList.Add(ai);
		return ai;
	}

	// チビ城主を消します.
	public void DestroyChibishiro(ChibiAI chibi)
	{
		if (null == chibi)
		{
			return;
		}
		m_ChibiList.Remove(chibi);
		YTFieldManager.ReleasePosition(chibi.GetChibiInstanceID());
		Destroy(chibi.gameObject);
	}

	// 全て消してデータから作り直します (リログイン後).
	public void ChibishiroReset()
	{
		for (int i = 0; i < m_ChibiList.Count; i++)
		{
			if (null != m_ChibiList[i])
			{
				YTFieldManager.ReleasePosition(m_ChibiList[i].GetChibiInstanceID());
				Destroy(m_ChibiList[i].gameObject);
			}
		}
		m_ChibiList.Clear();
		GenerateAll();
		m_IsInitialize = true;
	}

	void Update()
	{
		if (!m_IsInitialize)
		{
			return;
		}
		// データから居なくなったチビ城主を消します.
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		for (int i = m_ChibiList.Count - 1; 0 <= i; i--)
		{
			ChibiAI chibi = m_ChibiList[i];
			if (null == chibi)
			{
				m_ChibiList.RemoveAt(i);
			}
			else if (null == data.GetSpirits(chibi.GetChibiInstanceID()))
			{
				DestroyChibishiro(chibi);
			}
		}
	}

	// データのチビ城主を全て作ります.
	private void GenerateAll()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		for (int i = 0; i < data.m_Spirits.Count; i++)
		{
			GenerateChibishiro(data.m_Spirits[i], false);
		}
	}

	// インスタンスIDのチビ城主を探します.
	private ChibiAI FindChibi(ulong instance_id)
	{
		for (int i = 0; i < m_ChibiList.Count; i++)
		{
			if (null != m_ChibiList[i] && instance_id == m_ChibiList[i].GetChibiInstanceID())
			{
				return m_ChibiList[i];
			}
		}
		return null;
	}
}
