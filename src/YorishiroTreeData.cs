using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// What the Yorishiro tree scene knows of the player's tree, one instance for the whole run: the
/// tree's level and exp, the fruit hanging on it, the fruit the player holds, the spirits living on
/// it, the fruit picked but not yet sent (GetNuts sends them), and the arguments and results of the
/// tree requests (the scene sets the arguments, ComManager's tree requests send them and fill the
/// rest from the server's answers).
/// </summary>
public class YorishiroTreeData
{
	private static YorishiroTreeData s_Instance = null;

	// 収穫ログの最大保持数.
	private const int TREE_NUTS_LOG_MAX = 20;

	// 樹のレベル.
	public ushort m_TreeLevel = 1;
	// 樹の経験値.
	public uint m_TreeExp = 0;
	// 次に生る実の実キュー位置 (SpiritsNutsQueueMaster).
	public uint m_NutsQueueIndex = 0;
	// 樹に生っている実.
	public List<MasterDataRTD.SpiritsPutNuts> m_PutNuts = new List<MasterDataRTD.SpiritsPutNuts>();
	// 所持している実 (実ID -> 個数, サーバーの値).
	public Dictionary<uint, int> m_HaveNuts = new Dictionary<uint, int>();
	// 宵白の樹に所属しているチビ城主.
	public List<MasterDataRTD.Spirits> m_Spirits = new List<MasterDataRTD.Spirits>();

	// 収穫済みで送信待ちの実.
	public List<MasterDataRTD.SpiritsPutNuts> m_GetFruitList = new List<MasterDataRTD.SpiritsPutNuts>();

	// チビ城主追加: 追加するユニットID (SpiritsCollectionMaster) と、追加されたインスタンスID.
	public uint m_AddSpiritsIDRequest = 0;
	public ulong m_AddSpiritsInstanceID = 0;

	// チビ城主転職: 対象、転職先ユニットID (0: 墓石を実に変える) と、転職後のユニットID.
	public MasterDataRTD.Spirits m_ConvertRequestSpirits = null;
	public uint m_ConvertRequestUnitID = 0;
	public uint m_ConvertResultUnitID = 0;

	// チビ城主への指示: 対象のインスタンスIDと行動ID (SpiritsActionMaster).
	public ulong m_CommandSpiritsInsntanceID = 0;
	public uint m_CommandID = 0;

	// 解雇: 対象のインスタンスID.
	public ulong m_DeadSpiritsInsntanceID = 0;

	// 収穫ログ.
	private List<string> m_TreeNutsLog = new List<string>();

	// インスタンスを取得します (無ければ作ります).
	public static YorishiroTreeData GetInstance()
	{
		if (null == s_Instance)
		{
			s_Instance = new YorishiroTreeData();
		}
		return s_Instance;
	}

	// インスタンスIDからチビ城主を取得します (居なければ null).
	public MasterDataRTD.Spirits GetSpirits(ulong instance_id)
	{
		for (int i = 0; i < m_Spirits.Count; i++)
		{
			if (null != m_Spirits[i] && instance_id == m_Spirits[i].instance_id)
			{
				return m_Spirits[i];
			}
		}
		return null;
	}

	// 実の所持数を取得します: サーバーの値に、収穫済みで送信待ちの分を足したもの.
	public int GetHaveFruit(uint nuts_id)
	{
		int num = 0;
		m_HaveNuts.TryGetValue(nuts_id, out num);
		for (int i = 0; i < m_GetFruitList.Count; i++)
		{
			if (nuts_id == m_GetFruitList[i].nuts_id)
			{
				num += m_GetFruitList[i].num;
			}
		}
		return num;
	}

	// 実の所持数 (サーバーの値) を設定します.
	public void SetHaveFruit(uint nuts_id, int num)
	{
		m_HaveNuts[nuts_id] = num;
	}

	// 収穫した実を送信待ちに加え、樹から外します.
	public void AddGetFruitList(StarFruit fruit)
	{
		if (null == fruit)
		{
			return;
		}
		MasterDataRTD.SpiritsPutNuts nuts = new MasterDataRTD.SpiritsPutNuts();
		nuts.nuts_id = fruit.m_NutsID;
		nuts.num = fruit.m_Num;
		nuts.pos_id = fruit.m_PosID;
		m_GetFruitList.Add(nuts);
		RemovePutNuts(fruit.m_PosID);
	}

	// 収穫通信が終わったので送信待ちを空にします.
	public void ClearGetFruitList()
	{
		m_GetFruitList.Clear();
	}

	// 収穫の記録を残します (送信待ちと所持数).
	public void SaveTreeNutsLog()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(ClientData.GetNowTimeUTC().ToString("yyyy/MM/dd HH:mm:ss"));
		sb.Append(" tree lv ").Append(m_TreeLevel);
		sb.Append(" on tree ").Append(m_PutNuts.Count);
		sb.Append(" waiting");
		for (int i = 0; i < m_GetFruitList.Count; i++)
		{
			sb.Append(' ').Append(m_GetFruitList[i].nuts_id).Append('x').Append(m_GetFruitList[i].num);
		}
		sb.Append(" have");
		foreach (KeyValuePair<uint, int> pair in m_HaveNuts)
		{
			sb.Append(' ').Append(pair.Key).Append('x').Append(pair.Value);
		}
		string line = sb.ToString();
		m_TreeNutsLog.Add(line);
		if (TREE_NUTS_LOG_MAX < m_TreeNutsLog.Count)
		{
			m_TreeNutsLog.RemoveAt(0);
		}
		Debug.Log("YorishiroTree nuts: " + line);
	}

	// 樹に実を加えます: 同じ位置に同じ実があれば個数を足し、無ければ新しく生らせます.
	public MasterDataRTD.SpiritsPutNuts AddPutNuts(uint nuts_id, int num, int pos_id)
	{
		MasterDataRTD.SpiritsPutNuts nuts = GetPutNuts(pos_id);
		if (null != nuts && nuts_id == nuts.nuts_id)
		{
			nuts.num += num;
			return nuts;
		}
		RemovePutNuts(pos_id);
		nuts = new MasterDataRTD.SpiritsPutNuts();
		nuts.nuts_id = nuts_id;
		nuts.num = num;
		nuts.pos_id = pos_id;
		m_PutNuts.Add(nuts);
		return nuts;
	}

	// 位置に生っている実を取得します (無ければ null).
	public MasterDataRTD.SpiritsPutNuts GetPutNuts(int pos_id)
	{
		for (int i = 0; i < m_PutNuts.Count; i++)
		{
			if (null != m_PutNuts[i] && pos_id == m_PutNuts[i].pos_id)
			{
				return m_PutNuts[i];
			}
		}
		return null;
	}

	// 位置に生っている実を取り除きます.
	public void RemovePutNuts(int pos_id)
	{
		m_PutNuts.RemoveAll(n => null != n && pos_id == n.pos_id);
	}

	// 今のレベルで宵白の樹に住めるチビ城主の最大数 (今のレベル以下で最も高いレベルの行).
	public int GetSpiritsMax()
	{
		int max = 0;
		ushort bestLevel = 0;
		MasterDataRTD.SpiritsAddMaster[] masters = ClientData.m_SpiritsAddMaster;
		if (null == masters)
		{
			return max;
		}
		for (int i = 0; i < masters.Length; i++)
		{
			if (null != masters[i] && masters[i].level <= m_TreeLevel && bestLevel <= masters[i].level)
			{
				bestLevel = masters[i].level;
				max = masters[i].max;
			}
		}
		return max;
	}

	// チビ城主をもう１人加えられるか.
	public bool IsSpiritsAddable()
	{
		return m_Spirits.Count < GetSpiritsMax();
	}

	// 次のレベルに必要な経験値 (最大レベルなら 0).
	public uint GetNextLevelExp()
	{
		MasterDataRTD.SpiritsTreeMaster next = ClientData.GetSpiritsTreeMasterRecord((ushort)(m_TreeLevel + 1));
		return null == next ? 0u : next.exp;
	}

	// レベルアップの要件を満たしているか (次のレベルがあり、経験値が届いている).
	public bool IsLevelupReady()
	{
		MasterDataRTD.SpiritsTreeMaster next = ClientData.GetSpiritsTreeMasterRecord((ushort)(m_TreeLevel + 1));
		return null != next && next.exp <= m_TreeExp;
	}
}
