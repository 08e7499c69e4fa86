using UnityEngine;

/// <summary>
/// One chibi lord (spirit) on the Yorishiro tree's field. It follows its spirit record in
/// YorishiroTreeData by instance ID: once the scene plays it stands a while, walks to a free place
/// of the field and, while it has been told an action, does that action between walks. A converted
/// spirit takes its new unit; a dismissed one turns into a grave and stays still until touched.
/// </summary>
public class ChibiAI : MonoBehaviour
{
	// 歩く速さ (毎秒).
	private const float WALK_SPEED = 1.0f;
	// 立ち止まる時間 (秒, 最小と最大).
	private const float IDLE_TIME_MIN = 2.0f;
	private const float IDLE_TIME_MAX = 5.0f;
	// 指示された行動をする時間 (秒).
	private const float ACTION_TIME = 3.0f;
	// 着いたとみなす距離.
	private const float ARRIVE_DISTANCE = 0.01f;

	// アニメーション名.
	private const string ANIM_IDLE = "chibi_idle";
	private const string ANIM_WALK = "chibi_walk";
	private const string ANIM_ACTION = "chibi_action";

	// チビ城主の体と墓石.
	[SerializeField]
	private GameObject m_Body;
	[SerializeField]
	private GameObject m_Grave;
	// 名前の表示.
	[SerializeField]
	private UILabel m_NameLabel;
	// 出現、転職時のエフェクト.
	[SerializeField]
	private ParticleSystem m_AppearEffect;
	// 体のアニメーション.
	[SerializeField]
	private Animation m_Animation;

	private enum eState
	{
		IDLE,		// 立ち止まっている.
		WALK,		// 歩いている.
		ACTION,		// 指示された行動中.
		GRAVE,		// 墓石.
	}

	private eState m_State = eState.IDLE;
	// 対象のチビ城主.
	private ulong m_InstanceID;
	// 表示中のユニットID.
	private uint m_UnitID;
	// 今いる (向かっている) 位置の番号.
	private int m_PosIndex = -1;
	// 向かう先.
	private Vector3 m_TargetPos;
	// 状態の残り時間.
	private float m_Timer;
	// 直前に行動したか (行動と歩きを交互にします).
	private bool m_IsActed = false;
	// シーン再生中か.
	private bool m_IsPlay = false;

	// チビ城主を設定して、そのチビ城主の位置に立たせます.
	public void Setup(MasterDataRTD.Spirits spirits, bool isNew)
	{
		m_InstanceID = spirits.instance_id;
		m_PosIndex = YTFieldManager.ReservePositionAt(m_InstanceID, spirits.pos_id);
		if (0 <= m_PosIndex)
		{
			transform.position = YTFieldManager.GetPosition(m_PosIndex);
		}
		m_TargetPos = transform.position;
		SetUnit(spirits.unit_id);
		m_Timer = Random.Range(IDLE_TIME_MIN, IDLE_TIME_MAX);
		if (spirits.is_dead)
		{
			ChangeGrave();
		}
		else
		{
			ChangeState(eState.IDLE);
			if (isNew && null != m_AppearEffect)
			{
				m_AppearEffect.Play();
			}
		}
	}

	// 動き始めます.
	public void Play()
	{
		m_IsPlay = true;
	}

	// チビ城主のインスタンスID.
	public ulong GetChibiInstanceID()
	{
		return m_InstanceID;
	}

	// 墓石になっているか.
	public bool IsGrave()
	{
		return eState.GRAVE == m_State;
	}

	// 表示中のユニットID.
	public uint GetUnitID()
	{
		return m_UnitID;
	}

	void Update()
	{
		MasterDataRTD.Spirits spirits = YorishiroTreeData.GetInstance().GetSpirits(m_InstanceID);
		if (null == spirits)
		{
			return;
		}
		if (eState.GRAVE == m_State)
		{
			return;
		}
		if (spirits.is_dead)
		{
			ChangeGrave();
			return;
		}
		if (spirits.unit_id != m_UnitID)
		{
			// 転職した.
			SetUnit(spirits.unit_id);
			if (null != m_AppearEffect)
			{
				m_AppearEffect.Play();
			}
		}
		if (!m_IsPlay)
		{
			return;
		}

		switch (m_State)
		{
			case eState.IDLE:
				m_Timer -= Time.deltaTime;
				if (m_Timer <= 0.0f)
				{
					if (0 != spirits.action_id && !m_IsActed)
					{
						m_Timer = ACTION_TIME;
						m_IsActed = true;
						ChangeState(eState.ACTION);
					}
					else
					{
						m_IsActed = false;
						m_PosIndex = YTFieldManager.ReservePosition(m_InstanceID, m_PosIndex);
						m_TargetPos = (0 <= m_PosIndex) ? YTFieldManager.GetPosition(m_PosIndex) : transform.position;
						ChangeState(eState.WALK);
					}
				}
				break;

			case eState.WALK:
				transform.position = Vector3.MoveTowards(transform.position, m_TargetPos, WALK_SPEED * Time.deltaTime);
				if (Vector3.Distance(transform.position, m_TargetPos) <= ARRIVE_DISTANCE)
				{
					m_Timer = Random.Range(IDLE_TIME_MIN, IDLE_TIME_MAX);
					ChangeState(eState.IDLE);
				}
				break;

			case eState.ACTION:
				m_Timer -= Time.deltaTime;
				if (m_Timer <= 0.0f)
				{
					m_Timer = Random.Range(IDLE_TIME_MIN, IDLE_TIME_MAX);
					ChangeState(eState.IDLE);
				}
				break;
		}
	}

	// 状態を変えて、その状態のアニメーションを流します.
	private void ChangeState(eState state)
	{
		m_State = state;
		if (null == m_Animation)
		{
			return;
		}
		switch (state)
		{
			case eState.IDLE:
				m_Animation.Play(ANIM_IDLE);
				break;
			case eState.WALK:
				m_Animation.Play(ANIM_WALK);
				break;
			case eState.ACTION:
				m_Animation.Play(ANIM_ACTION);
				break;
			default:
				m_Animation.Stop();
				break;
		}
	}

	// 墓石になります.
	private void ChangeGrave()
	{
		ChangeState(eState.GRAVE);
		if (null != m_Body)
		{
			m_Body.SetActive(false);
		}
		if (null != m_Grave)
		{
			m_Grave.SetActive(true);
		}
	}

	// 表示するユニットを変えます.
	private void SetUnit(uint unit_id)
	{
		m_UnitID = unit_id;
		if (null != m_Body)
		{
			m_Body.SetActive(true);
		}
		if (null != m_Grave)
		{
			m_Grave.SetActive(false);
		}
		MasterDataRTD.UnitMaster master = ClientData.GetUnitMasterRecord2(unit_id);
		string unitName = (null == master) ? string.Empty : master.name;
		gameObject.name = "Chibi_" + m_InstanceID;
		if (null != m_NameLabel)
		{
			m_NameLabel.text = unitName;
		}
	}
}
