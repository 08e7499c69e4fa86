using UnityEngine;

/// <summary>
/// One star fruit hanging on the Yorishiro tree: which fruit (SpiritsNutsMaster), how many and at
/// which place (SpiritsNutsPositionMaster). When picked it flies to the star box and is removed.
/// </summary>
public class StarFruit : MonoBehaviour
{
	// 収穫して星箱に飛ぶ時間.
	private const float HARVEST_TIME = 0.5f;

	// 実ID.
	public uint m_NutsID;
	// 個数.
	public int m_Num;
	// 位置ID.
	public int m_PosID;

	// 収穫済みか.
	private bool m_IsHarvest = false;
	// 飛び始めの位置と飛び先.
	private Vector3 m_FromPos;
	private Transform m_Target;
	private float m_HarvestTime;

	// 生っている実の内容を設定します.
	public void Setup(uint nuts_id, int num, int pos_id)
	{
		m_NutsID = nuts_id;
		m_Num = num;
		m_PosID = pos_id;
		MasterDataRTD.SpiritsNutsMaster master = ClientData.GetSpiritsNutsMasterRecord(nuts_id);
		gameObject.name = "StarFruit_" + pos_id + (null == master ? string.Empty : "_" + master.name);
	}

	// 収穫済みか.
	public bool IsHarvest()
	{
		return m_IsHarvest;
	}

	// 収穫します: 星箱 (無ければその場) に向かって飛んで消えます.
	public void Harvest(Transform target)
	{
		if (m_IsHarvest)
		{
			return;
		}
		m_IsHarvest = true;
		m_FromPos = transform.position;
		m_Target = target;
		m_HarvestTime = 0.0f;
	}

	void Update()
	{
		if (!m_IsHarvest)
		{
			return;
		}
		m_HarvestTime += Time.deltaTime;
		float rate = Mathf.Clamp01(m_HarvestTime / HARVEST_TIME);
		if (null != m_Target)
		{
			transform.position = Vector3.Lerp(m_FromPos, m_Target.position, rate);
		}
		transform.localScale = Vector3.one * (1.0f - rate);
		if (1.0f <= rate)
		{
			Destroy(gameObject);
		}
	}
}
