using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The field around the Yorishiro tree: hands out the chibi positions (SceneYorishiroTree's
/// ChibiPosTable) so that no two chibi lords stand on the same one, and, once the scene starts,
/// scrolls and turns the sky behind the tree. The static calls work with or without a field object
/// in the scene.
/// </summary>
public class YTFieldManager : MonoBehaviour
{
	// 空のスクロール速度 (毎秒) と回転速度 (度/秒).
	private const float SKY_SCROLL_SPEED = 0.02f;
	private const float SKY_ROTATE_SPEED = 1.0f;

	// スクロールする空と回転する空.
	[SerializeField]
	private UITexture m_SkyScroll;
	[SerializeField]
	private Transform m_SkyRotate;

	private static YTFieldManager s_Instance = null;
	// 再生中か.
	private static bool s_IsPlay = false;
	// 使用中の位置 (位置の番号 -> チビ城主のインスタンスID).
	private static Dictionary<int, ulong> s_UsePosition = new Dictionary<int, ulong>();

	void Awake()
	{
		s_Instance = this;
		s_IsPlay = false;
		s_UsePosition.Clear();
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	// フィールドの動きを始めます.
	public static void PlayStart()
	{
		s_IsPlay = true;
	}

	// フィールドを初めの状態に戻します: 位置の割り当てを全て解き、空を元の位置にします.
	public static void Reset()
	{
		s_UsePosition.Clear();
		if (null != s_Instance)
		{
			s_Instance.ResetSky();
		}
	}

	// 空いている位置を一つ割り当てます (空きが無ければ今の位置の番号, 表が無ければ -1).
	public static int ReservePosition(ulong instance_id, int current)
	{
		Transform[] table = SceneYorishiroTree.ChibiPosTable;
		if (null == table || 0 == table.Length)
		{
			return -1;
		}
		List<int> free = new List<int>();
		for (int i = 0; i < table.Length; i++)
		{
			if (!s_UsePosition.ContainsKey(i))
			{
				free.Add(i);
			}
		}
		if (0 == free.Count)
		{
			return current;
		}
		ReleasePosition(instance_id);
		int index = free[Random.Range(0, free.Count)];
		s_UsePosition[index] = instance_id;
		return index;
	}

	// 指定の位置を割り当てます (使用中なら空いている位置を割り当てます).
	public static int ReservePositionAt(ulong instance_id, int index)
	{
		Transform[] table = SceneYorishiroTree.ChibiPosTable;
		if (null == table || 0 == table.Length)
		{
			return -1;
		}
		int wrapped = ((index % table.Length) + table.Length) % table.Length;
		ulong owner;
		if (s_UsePosition.TryGetValue(wrapped, out owner) && owner != instance_id)
		{
			return ReservePosition(instance_id, -1);
		}
		ReleasePosition(instance_id);
		s_UsePosition[wrapped] = instance_id;
		return wrapped;
	}

	// チビ城主の位置の割り当てを解きます.
	public static void ReleasePosition(ulong instance_id)
	{
		List<int> keys = new List<int>();
		foreach (KeyValuePair<int, ulong> pair in s_UsePosition)
		{
			if (pair.Value == instance_id)
			{
				keys.Add(pair.Key);
			}
		}
		for (int i = 0; i < keys.Count; i++)
		{
			s_UsePosition.Remove(keys[i]);
		}
	}

	// 位置の番号の場所 (表が無ければ原点).
	public static Vector3 GetPosition(int index)
	{
		Transform[] table = SceneYorishiroTree.ChibiPosTable;
		if (null == table || index < 0 || table.Length <= index || null == table[index])
		{
			return Vector3.zero;
		}
		return table[index].position;
	}

	void Update()
	{
		if (!s_IsPlay)
		{
			return;
		}
		if (null != m_SkyScroll)
		{
			Rect rect = m_SkyScroll.uvRect;
			rect.x = Mathf.Repeat(rect.x + SKY_SCROLL_SPEED * Time.deltaTime, 1.0f);
			m_SkyScroll.uvRect = rect;
		}
		if (null != m_SkyRotate)
		{
			m_SkyRotate.Rotate(0.0f, 0.0f, SKY_ROTATE_SPEED * Time.deltaTime);
		}
	}

	// 空を元の位置に戻します.
	private void ResetSky()
	{
		if (null != m_SkyScroll)
		{
			Rect rect = m_SkyScroll.uvRect;
			rect.x = 0.0f;
			m_SkyScroll.uvRect = rect;
		}
		if (null != m_SkyRotate)
		{
			m_SkyRotate.localRotation = Quaternion.identity;
		}
	}
}
