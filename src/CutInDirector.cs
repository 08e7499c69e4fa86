/*
 * Drives the battle cut-in banners: party critical banners, the party-wide multi-unit banner, the
 * enemy banner, the vertical banners and the scrolling event cut-ins. Start methods set up
 * banners, set a countdown in m_LastTime and set m_eCutInState. Update then moves each sequence
 * one step per frame: a wait phase plays the exit (root) animation, a close phase waits for it to
 * finish, and INIT resets the banners before returning to NONE. EndFlg and EnemyEndFlg are the
 * completion flags other code can poll. Event cut-ins run beside this state machine. They are
 * loaded by SetUpEvent, fired by CheckCutinEvent when the level's center row matches, and repeated
 * by Update while looping.
 */
using System;
using UnityEngine;

public class CutInDirector : Singleton<CutInDirector>
{
	/// <summary>
	/// Values are stored as bytes in CriticalFlg and passed on to CutInAnimation.Init: 3
	/// (SLOT_OF_ZERO) when SlotZeroFlg is set, and 4 (MULTI_BATTLE) for multi-unit banners.
	/// </summary>
	public enum E_CUTIN_TYPE : int
	{
		NORMAL,
		CRITICAL,
		SUPER_CRITICAL,
		SLOT_OF_ZERO,
		MULTI_BATTLE,
		MAX
	}

	/// <summary>
	/// Current phase read by Update. Each start method sets it, and every sequence ends by going
	/// through INIT back to NONE.
	/// </summary>
	public CutInDirector.E_CUTIN_STATE m_eCutInState;

	/// <summary>
	/// Countdown in seconds, decreased by Time.deltaTime in the wait phases. It is set from
	/// EVENT_TIME_4 or EVENT_TIME_6.
	/// </summary>
	private float m_LastTime;

	/// <summary>
	/// One byte per party slot holding an E_CUTIN_TYPE value; 0 means no banner. Sized in Awake
	/// from the quest's party maximum and cleared by InitMember and InitAll.
	/// </summary>
	private byte[] CriticalFlg;

	public int SprtiteHeight;

	/// <summary>
	/// Vertical shift applied to the leader banner and to the top row of the five-or-more layout.
	/// </summary>
	public float m_Modify_6;

	public bool SlotZeroFlg;

	public bool m_KeepDisablePanel;

	/// <summary>
	/// Alias of m_CutIn_Other, assigned in Awake and UpdateCutinSprite; all main-banner code goes
	/// through this reference.
	/// </summary>
	public CutInAnimation[] m_MainCutInObj;

	public CutInAnimation m_CutIn_Leader;

	public CutInAnimation[] m_CutIn_Other;

	public CutInAnimation m_CutIn_Enemy;

	public CutInAnimation_Vertical[] m_CutIn_Vertical;

	private bool m_IsPlayDsgCutIn;

	public int m_EffectCount;

	/// <summary>
	/// Number of banners in the current sequence. A value of five or more switches to the leader
	/// layout.
	/// </summary>
	private int m_CutinCount;

	/// <summary>
	/// When true, Update re-applies the stored event cut-ins once none of them is still active.
	/// </summary>
	private bool mb_EventRoop;

	/// <summary>
	/// Maps a level center-row value to an index into m_EventData. CheckCutinEvent removes each
	/// entry after use, so a row fires once.
	/// </summary>
	private global::System.Collections.Generic.Dictionary<int, int> m_EventPointTable;

	private MasterDataRTD.EventCutinMaster[] m_EventData;

	[global::UnityEngine.SerializeField]
	private UIAtlas m_UIEnemyIconAtlas;

	public bool EndFlg = true;

	public bool EnemyEndFlg = true;

	[global::UnityEngine.SerializeField]
	private float[] m_Delay_6 = new float[5];

	[global::UnityEngine.SerializeField]
	private float[] m_EventCutInPos = new float[6];

	[global::UnityEngine.SerializeField]
	private EventCutIn[] m_EventCutIn = new EventCutIn[6];

	private global::System.Collections.Generic.List<MasterDataRTD.EventCutinMaster.CutinMaster> m_EventDataList = new global::System.Collections.Generic.List<MasterDataRTD.EventCutinMaster.CutinMaster>(10);

	/// <summary>
	/// Row Y positions for the multi-unit layout, chosen by banner count: one banner sits at 0, two
	/// at 50 and -50, three at 0, 100 and -100.
	/// </summary>
	private readonly float[][] MULTI_CUTIN_POSY = new float[][]
	{
		new float[1],
		new float[]
		{
			50f,
			-50f
		},
		new float[]
		{
			0f,
			100f,
			-100f
		}
	};

	/// <summary>
	/// Wait time before exit animations for party layouts under five banners, multi-unit banners
	/// and the enemy banner.
	/// </summary>
	private static float EVENT_TIME_4 = 1.2f;

	private static float EVENT_TIME_6 = 2.2f;

	private static float LEADER_POS_Z = -150f;

	private static string ENEMY_CUTIN_CLIP_NAME = "cutin_chara_in_enemy";

	/// <summary>
	/// Format with a two-digit zero-padded flag number; flag 7 gives "EC07".
	/// </summary>
	public static string ENEMY_CUTIN_NORMAL_SPRITE = "EC{0,0:D2}";

	public static string ENEMY_CUTIN_SPECIAL_SPRITE = "EBC{0,0:D2}";

	private static string NORMAL_CUTIN_SPRITE = "Cutin_base";

	private static string SPECITAL_CUTIN_SPRITE = "Battle_Cutin_base";

	public enum E_CUTIN_STATE : int
	{
		NONE,
		INIT,
		WAIT,
		CLOSE,
		ENEMY_WAIT,
		ENEMY_CLOSE,
		MAULTI_1,
		MAULTI_2
	}

	public enum ENEMY_LOGIC_CUTIN_TYPE : int
	{
		NONE,
		NORMAL,
		SPECIAL
	}

	/// <summary>
	/// Hides all banners at start-up and sets both completion flags, so pollers see nothing in
	/// progress before any sequence starts.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.CriticalFlg = new byte[ClientData.GetPartyMaxInSelectedQuest()];
		this.m_CutIn_Leader.gameObject.SetActive(false);
		this.m_MainCutInObj = this.m_CutIn_Other;
		for (int i = 0; i < this.m_MainCutInObj.Length; i++)
		{
			this.m_MainCutInObj[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < this.m_CutIn_Vertical.Length; i++)
		{
			this.m_CutIn_Vertical[i].gameObject.SetActive(false);
		}
		this.EndFlg = true;
		this.EnemyEndFlg = true;
	}

	/// <summary>
	/// Drops the vertical banners' character textures. Trims the enemy atlas back to its first two
	/// sprites, removing the sprites SetupEnemyTexture appended.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.m_CutIn_Vertical != null)
		{
			for (int i = 0; i < this.m_CutIn_Vertical.Length; i++)
			{
				this.m_CutIn_Vertical[i].SetCharaTexture(null);
			}
		}
		if (this.m_UIEnemyIconAtlas != null && this.m_UIEnemyIconAtlas.spriteList.Count > 2)
		{
			this.m_UIEnemyIconAtlas.spriteList.RemoveRange(2, this.m_UIEnemyIconAtlas.spriteList.Count - 2);
		}
	}

	private void Update()
	{
		// Looping event cut-ins are refreshed only when every event slot has gone inactive; the
		// same entries are then handed out again.
		if (this.mb_EventRoop && this.m_EventDataList.Count > 0 && !this.LastEvent())
		{
			for (int i = 0; i < this.m_EventDataList.Count; i++)
			{
				this.SetEventCutIn(this.m_EventDataList[i]);
			}
		}
		// The vertical banners have no state-machine phase. Completion is polled here, and EndFlg
		// is raised when none is still playing.
		if (this.m_IsPlayDsgCutIn)
		{
			bool allFinished = true;
			for (int i = 0; i < this.m_CutIn_Vertical.Length; i++)
			{
				if (this.m_CutIn_Vertical[i] != null && this.m_CutIn_Vertical[i].IsPlaying())
				{
					allFinished = false;
					break;
				}
			}
			if (allFinished)
			{
				this.m_IsPlayDsgCutIn = false;
				this.EndFlg = true;
			}
		}
		switch (this.m_eCutInState)
		{
		case CutInDirector.E_CUTIN_STATE.NONE:
			break;
		case CutInDirector.E_CUTIN_STATE.INIT:
			// INIT lasts one frame: reset, then idle in NONE until the next start call.
			this.InitMember();
			this.m_eCutInState = CutInDirector.E_CUTIN_STATE.NONE;
			break;
		case CutInDirector.E_CUTIN_STATE.WAIT:
			if (this.CutInWait())
			{
				this.m_eCutInState = CutInDirector.E_CUTIN_STATE.CLOSE;
				// Returning here skips the rest of Update for this frame, so the next phase begins
				// on the following frame.
				return;
			}
			break;
		case CutInDirector.E_CUTIN_STATE.CLOSE:
			if (this.CutInClose())
			{
				this.m_eCutInState = CutInDirector.E_CUTIN_STATE.INIT;
				return;
			}
			break;
		case CutInDirector.E_CUTIN_STATE.ENEMY_WAIT:
			if (this.EnemyCutInWait())
			{
				this.m_eCutInState = CutInDirector.E_CUTIN_STATE.ENEMY_CLOSE;
				return;
			}
			break;
		case CutInDirector.E_CUTIN_STATE.ENEMY_CLOSE:
			if (this.EnemyCutInClose())
			{
				this.m_eCutInState = CutInDirector.E_CUTIN_STATE.INIT;
				return;
			}
			break;
		case CutInDirector.E_CUTIN_STATE.MAULTI_1:
			if (this.CutInClose_Multi())
			{
				this.m_eCutInState = CutInDirector.E_CUTIN_STATE.MAULTI_2;
				return;
			}
			break;
		case CutInDirector.E_CUTIN_STATE.MAULTI_2:
			if (this.CutInClose_Multi2())
			{
				this.m_eCutInState = CutInDirector.E_CUTIN_STATE.INIT;
				return;
			}
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Clears critical flags and parks the leader and main banners at world x = -1000, scaled to 1
	/// and inactive. Unlike InitAll, it leaves the vertical banners and animation state alone.
	/// </summary>
	public void InitMember()
	{
		Vector3 offscreenPosition = new Vector3(-1000f, 0f, 0f);
		for (int i = 0; i < this.CriticalFlg.Length; i++)
		{
			this.CriticalFlg[i] = 0;
		}
		if (this.m_CutIn_Leader != null)
		{
			this.m_CutIn_Leader.transform.localScale = Vector3.one;
			this.m_CutIn_Leader.transform.position = offscreenPosition;
			this.m_CutIn_Leader.gameObject.SetActive(false);
		}
		for (int i = 0; i < this.m_MainCutInObj.Length; i++)
		{
			if (this.m_MainCutInObj[i] != null)
			{
				this.m_MainCutInObj[i].transform.localScale = Vector3.one;
				this.m_MainCutInObj[i].transform.position = offscreenPosition;
				this.m_MainCutInObj[i].gameObject.SetActive(false);
			}
		}
		this.m_LastTime = 0f;
	}

	/// <summary>
	/// Fuller reset used before a multi-unit sequence. Main banners reset their root animation at
	/// the offscreen point, vertical banners are reset, and the vertical-banner polling stops.
	/// </summary>
	public void InitAll()
	{
		Vector3 offscreenPosition = new Vector3(-1000f, 0f, 0f);
		for (int i = 0; i < this.CriticalFlg.Length; i++)
		{
			this.CriticalFlg[i] = 0;
		}
		if (this.m_CutIn_Leader != null)
		{
			this.m_CutIn_Leader.transform.localScale = Vector3.one;
			this.m_CutIn_Leader.transform.position = offscreenPosition;
			this.m_CutIn_Leader.gameObject.SetActive(false);
		}
		for (int i = 0; i < this.m_MainCutInObj.Length; i++)
		{
			CutInAnimation mainCutIn = this.m_MainCutInObj[i];
			if (mainCutIn != null)
			{
				mainCutIn.ResetRootAnimation(offscreenPosition);
			}
		}
		for (int i = 0; i < this.m_CutIn_Vertical.Length; i++)
		{
			if (this.m_CutIn_Vertical[i] != null)
			{
				this.m_CutIn_Vertical[i].ResetRootAnimation();
			}
		}
		this.m_IsPlayDsgCutIn = false;
	}

	/// <summary>
	/// Out-of-range slots are ignored. A later call for the same slot overwrites the earlier type.
	/// </summary>
	public void SetCriticalFlag(int unitNum, CutInDirector.E_CUTIN_TYPE type)
	{
		if (unitNum >= 0 && unitNum < this.CriticalFlg.Length)
		{
			this.CriticalFlg[unitNum] = (byte)type;
		}
	}

	public bool IsLeaderCutIn(CutInAnimation cutin)
	{
		bool result = false;
		if (this.m_CutIn_Leader == cutin)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The leader layout applies when five or more banners are shown; fewer use one centered
	/// column.
	/// </summary>
	private bool IsLeaderCutIn()
	{
		return this.m_CutinCount >= 5;
	}

	/// <summary>
	/// Builds and starts the party critical banners from CriticalFlg, then enters WAIT. Every
	/// non-zero slot gets a banner, so the count must fit the leader plus m_MainCutInObj.
	/// </summary>
	public void StartCutinAnimation()
	{
		this.EndFlg = false;
		int critical_num = 0;
		for (int i = 0; i < this.CriticalFlg.Length; i++)
		{
			if (this.CriticalFlg[i] > 0)
			{
				critical_num++;
			}
		}
		this.m_CutinCount = critical_num;
		int mainCount = this.m_CutinCount;
		// With five or more banners, one goes to the leader and the rest to main banners; six
		// criticals use the leader plus five main banners.
		if (this.IsLeaderCutIn())
		{
			this.m_CutIn_Leader.gameObject.SetActive(true);
			this.m_CutIn_Leader.transform.localScale = Vector3.one;
			mainCount--;
		}
		for (int k = 0; k < mainCount; k++)
		{
			this.m_MainCutInObj[k].gameObject.SetActive(true);
			this.m_MainCutInObj[k].transform.localScale = Vector3.one;
		}
		int CutinNumber = 0;
		int roopCount = 0;
		CutInAnimation targetCutIn = null;
		// roopCount walks CriticalFlg in the order Party.ForEachUnit visits units, so that order
		// must match the slot numbers given to SetCriticalFlag.
		Party.ForEachUnit(delegate(Character unit)
		{
			if (0 < this.CriticalFlg[roopCount])
			{
				// In the leader layout the first flagged unit takes the leader banner with type 2
				// (SUPER_CRITICAL), and the others are written back as 1 (CRITICAL).
				if (critical_num > 4)
				{
					if (CutinNumber == 0)
					{
						targetCutIn = this.m_CutIn_Leader;
						this.CriticalFlg[roopCount] = 2;
					}
					else
					{
						targetCutIn = this.m_MainCutInObj[CutinNumber - 1];
						this.CriticalFlg[roopCount] = 1;
					}
				}
				else
				{
					targetCutIn = this.m_MainCutInObj[CutinNumber];
				}
				if (this.SlotZeroFlg)
				{
					targetCutIn.Init(unit.CharaData, 3, critical_num < 5);
				}
				else
				{
					targetCutIn.Init(unit.CharaData, this.CriticalFlg[roopCount], critical_num < 5);
				}
				targetCutIn.transform.position = this.transform.position;
				CutinNumber++;
			}
			roopCount++;
		});
		Vector3 localPosition = Vector3.zero;
		float rowY = 0f;
		if (!this.IsLeaderCutIn())
		{
			// Centers the column: with height 100 and three banners, rows land at 100, 0 and -100.
			rowY = 0.5f * this.SprtiteHeight * (CutinNumber - 1);
			for (int j = 0; j < CutinNumber; j++)
			{
				localPosition = this.m_MainCutInObj[j].gameObject.transform.localPosition;
				localPosition.y = rowY;
				this.m_MainCutInObj[j].transform.localPosition = localPosition;
				rowY -= this.SprtiteHeight;
			}
		}
		else
		{
			localPosition = this.m_CutIn_Leader.transform.localPosition;
			localPosition.y -= this.m_Modify_6;
			this.m_CutIn_Leader.transform.localPosition = localPosition;
			// Starts two rows above center. With height 100, no shift and four main banners, rows
			// are 200 and 100, then a skipped row at 0 for the leader, then -100 and -200.
			rowY = 0.5f * this.SprtiteHeight * 4f - this.m_Modify_6;
			for (int j = 0; j < mainCount; j++)
			{
				if (j == 2)
				{
					rowY -= this.SprtiteHeight;
				}
				localPosition = this.m_MainCutInObj[j].gameObject.transform.localPosition;
				localPosition.y = rowY;
				this.m_MainCutInObj[j].transform.localPosition = localPosition;
				rowY -= this.SprtiteHeight;
			}
		}
		if (critical_num > 4)
		{
			this.m_CutIn_Leader.gameObject.SetActiveRecursively(true);
			this.m_CutIn_Leader.StartAnimation(0f);
		}
		for (int i = 0; i < mainCount; i++)
		{
			// Deactivates the banner's children, then re-activates only its root so StartAnimation
			// begins from a known state.
			this.m_MainCutInObj[i].gameObject.SetActiveRecursively(false);
			this.m_MainCutInObj[i].gameObject.active = true;
			float timeOffset = 0f;
			if (critical_num < 5)
			{
				// Under five banners, starts are staggered by 0.066 s each; the fourth banner
				// starts 0.198 s after the first.
				timeOffset = i * 0.066f;
			}
			else
			{
				timeOffset = this.m_Delay_6[i];
			}
			this.m_MainCutInObj[i].StartAnimation(timeOffset);
		}
		this.m_LastTime = 0f;
		if (!this.IsLeaderCutIn())
		{
			this.m_LastTime = CutInDirector.EVENT_TIME_4;
		}
		else
		{
			this.m_LastTime = CutInDirector.EVENT_TIME_6;
		}
		this.m_eCutInState = CutInDirector.E_CUTIN_STATE.WAIT;
	}

	/// <summary>
	/// Plays the same character on every vertical banner. A null charaData shows nothing and leaves
	/// EndFlg unchanged. Completion is detected in Update.
	/// </summary>
	public void StartDsgCutinAnimation(CharacterData charaData, int PartyNumber)
	{
		for (int i = 0; i < this.m_CutIn_Vertical.Length; i++)
		{
			if (charaData != null)
			{
				this.m_CutIn_Vertical[i].gameObject.SetActive(true);
				this.m_CutIn_Vertical[i].Play(charaData, PartyNumber);
				this.m_IsPlayDsgCutIn = true;
				this.EndFlg = false;
			}
		}
	}

	private bool CutInWait()
	{
		// The leader's z is forced to -150 on every wait frame.
		if (this.IsLeaderCutIn())
		{
			Vector3 localPosition = this.m_CutIn_Leader.transform.localPosition;
			localPosition.z = CutInDirector.LEADER_POS_Z;
			this.m_CutIn_Leader.transform.localPosition = localPosition;
		}
		// When the countdown runs out, exit animations start on the leader and every active main
		// banner. EndFlg is raised at that point, before CLOSE sees them finish.
		this.m_LastTime -= Time.deltaTime;
		if (this.m_LastTime < 0f)
		{
			if (this.IsLeaderCutIn())
			{
				this.m_CutIn_Leader.PlayRootAnimation();
			}
			CutInAnimation[] mainCutInObj = this.m_MainCutInObj;
			for (int i = 0; i < mainCutInObj.Length; i++)
			{
				CutInAnimation mainCutIn = mainCutInObj[i];
				if (mainCutIn != null && mainCutIn.gameObject.activeSelf)
				{
					mainCutIn.PlayRootAnimation();
				}
			}
			this.EndFlg = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reports completion once no active banner is still playing its root (exit) animation.
	/// </summary>
	public bool CutInClose()
	{
		int mainObjCount = this.m_MainCutInObj.Length;
		bool result = true;
		// Scans every banner without stopping early. One that is still playing keeps the close
		// phase open for another frame.
		for (int i = 0; i < mainObjCount; i++)
		{
			if (this.m_MainCutInObj[i] != null && this.m_MainCutInObj[i].gameObject.activeSelf && this.m_MainCutInObj[i].IsPlayingRootAnimation())
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns false without changing state when no cut-in is requested, no enemy banner exists, or
	/// the flag number has no unit record. On success it disables panel selection until
	/// EnemyCutInClose.
	/// </summary>
	public bool StartEnemyCutinAnimation(int unitFlagNo, CutInDirector.ENEMY_LOGIC_CUTIN_TYPE eCutinType)
	{
		if (eCutinType == CutInDirector.ENEMY_LOGIC_CUTIN_TYPE.NONE || this.m_CutIn_Enemy == null)
		{
			return false;
		}
		MasterDataRTD.UnitMaster unitMasterRecordToFlagNo = ClientData.GetUnitMasterRecordToFlagNo(unitFlagNo);
		if (unitMasterRecordToFlagNo == null)
		{
			return false;
		}
		this.m_LastTime = CutInDirector.EVENT_TIME_4;
		this.m_CutIn_Enemy.gameObject.SetActive(true);
		// The boolean passed is true only for ENEMY_LOGIC_CUTIN_TYPE.NORMAL.
		this.m_CutIn_Enemy.Init(unitMasterRecordToFlagNo, eCutinType == CutInDirector.ENEMY_LOGIC_CUTIN_TYPE.NORMAL);
		this.m_CutIn_Enemy.gameObject.SetActiveRecursively(true);
		Singleton<SelectPanelManager>.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
		this.m_CutIn_Enemy.PlayRootAnimation(CutInDirector.ENEMY_CUTIN_CLIP_NAME);
		this.m_eCutInState = CutInDirector.E_CUTIN_STATE.ENEMY_WAIT;
		this.EnemyEndFlg = false;
		return true;
	}

	/// <summary>
	/// Moves on only when the countdown has expired and the entry clip has finished. It then starts
	/// the root animation again as the exit and reloads the timer.
	/// </summary>
	private bool EnemyCutInWait()
	{
		if (this.m_CutIn_Enemy == null)
		{
			return true;
		}
		this.m_LastTime -= Time.deltaTime;
		if (this.m_LastTime < 0f && !this.m_CutIn_Enemy.IsPlayingRootAnimation())
		{
			this.m_CutIn_Enemy.PlayRootAnimation();
			this.m_LastTime = CutInDirector.EVENT_TIME_4;
			return true;
		}
		return false;
	}

	private bool EnemyCutInClose()
	{
		if (this.m_CutIn_Enemy == null)
		{
			return true;
		}
		if (!this.m_CutIn_Enemy.IsPlayingRootAnimation())
		{
			// m_KeepDisablePanel suppresses re-enabling once and is cleared here, so it covers a
			// single enemy cut-in.
			if (!this.m_KeepDisablePanel)
			{
				Singleton<SelectPanelManager>.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
			}
			this.m_KeepDisablePanel = false;
			this.m_CutIn_Enemy.gameObject.SetActiveRecursively(false);
			this.m_CutIn_Enemy.transform.localScale = Vector3.one;
			this.m_LastTime = 0f;
			this.EnemyEndFlg = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds enemy banner sprites for the current level. Boss textures are collected and packed
	/// into one new 512x512 texture that becomes the atlas material's texture. Named sprites are
	/// appended for each flag number. It returns early if the level data, logic groups or atlas are
	/// missing.
	/// </summary>
	public void SetupEnemyTexture()
	{
		MasterDataRTD.LevelDataMaster levelDataMaster = Singleton<LevelPanelManager>.Instance.levelDataMaster;
		if (levelDataMaster == null || levelDataMaster.logic_group_data == null || this.m_UIEnemyIconAtlas == null)
		{
			return;
		}
		int groupCount = levelDataMaster.logic_group_data.Length;
		MasterDataRTD.LogicGroupData[] logic_group_data = null;
		global::System.Collections.Generic.List<Texture2D> textureList = new global::System.Collections.Generic.List<Texture2D>();
		global::System.Collections.Generic.List<int> flagNoList = new global::System.Collections.Generic.List<int>();
		int count = ClientData.m_EnemyArrange.bossList.Count;
		for (int i = 0; i < count; i++)
		{
			MasterDataRTD.BossRushArrange bossRushArrange = ClientData.m_EnemyArrange.bossList[i];
			if (bossRushArrange != null)
			{
				if (bossRushArrange.enemyData != null)
				{
					if (bossRushArrange.enemyData.enemy_master != null)
					{
						if (bossRushArrange.enemyData.Flag_No != 0)
						{
							bool hasCutinLogic = false;
							// This search covers the whole level's logic groups and does not
							// depend on the boss. Every boss gets the same answer: true if any
							// logic entry has a non-zero cutin_type.
							for (int j = 0; j < groupCount && !hasCutinLogic; j++)
							{
								logic_group_data = levelDataMaster.logic_group_data;
								if (logic_group_data[j] != null)
								{
									MasterDataRTD.LogicData[] logic_data = logic_group_data[j].logic_data;
									if (logic_data != null)
									{
										int k = 0;
										while (k < logic_data.Length)
										{
											if (logic_data[k].cutin_type != 0u)
											{
												hasCutinLogic = true;
												break;
											}
											k++;
										}
									}
								}
							}
							if (hasCutinLogic)
							{
								// Flag numbers are de-duplicated, and bosses whose texture fails
								// to load are skipped. flagNoList and textureList stay
								// index-aligned.
								if (!flagNoList.Contains(bossRushArrange.enemyData.Flag_No))
								{
									Texture2D texture = CutinAssetBundleManager.GetTexture(bossRushArrange.enemyData.Flag_No);
									if (!(texture == null))
									{
										flagNoList.Add(bossRushArrange.enemyData.Flag_No);
										textureList.Add(texture);
									}
								}
							}
						}
					}
				}
			}
		}
		if (flagNoList.Count > 0)
		{
			if (this.m_UIEnemyIconAtlas.spriteList.Count > 2)
			{
				this.m_UIEnemyIconAtlas.spriteList.RemoveRange(2, this.m_UIEnemyIconAtlas.spriteList.Count - 2);
			}
			// The packed texture uses the pixel format of the first collected texture.
			Texture2D packedTexture = new Texture2D(512, 512, textureList[0].format, false);
			this.m_UIEnemyIconAtlas.spriteMaterial.mainTexture = packedTexture;
			Rect[] packedRects = new Rect[flagNoList.Count];
			SystemUtility.TexturePacked(ref packedRects, ref packedTexture, textureList.ToArray());
			UIAtlas.Sprite normalSprite = this.m_UIEnemyIconAtlas.GetSprite(CutInDirector.NORMAL_CUTIN_SPRITE);
			UIAtlas.Sprite specialSprite = this.m_UIEnemyIconAtlas.GetSprite(CutInDirector.SPECITAL_CUTIN_SPRITE);
			for (int k = 0; k < flagNoList.Count; k++)
			{
				if (specialSprite != null)
				{
					UIAtlas.Sprite newSprite = new UIAtlas.Sprite();
					newSprite.name = string.Format(CutInDirector.ENEMY_CUTIN_NORMAL_SPRITE, flagNoList[k]);
					// The offsets treat packed rects as 0 to 1 fractions measured from the bottom
					// and turn them into pixel offsets from the top. For y 0.5 and height 0.25 on
					// 512 pixels: (1 - 0.75) * 512 = 128.
					newSprite.inner = new Rect(specialSprite.inner.x + packedRects[k].x * packedTexture.width, specialSprite.inner.y + (1f - (packedRects[k].y + packedRects[k].height)) * packedTexture.height, specialSprite.inner.width, specialSprite.inner.height);
					newSprite.outer = new Rect(specialSprite.outer.x + packedRects[k].x * packedTexture.width, specialSprite.outer.y + (1f - (packedRects[k].y + packedRects[k].height)) * packedTexture.height, specialSprite.outer.width, specialSprite.outer.height);
					this.m_UIEnemyIconAtlas.spriteList.Add(newSprite);
				}
				if (normalSprite != null)
				{
					UIAtlas.Sprite newSprite = new UIAtlas.Sprite();
					newSprite.name = string.Format(CutInDirector.ENEMY_CUTIN_SPECIAL_SPRITE, flagNoList[k]);
					newSprite.inner = new Rect(normalSprite.inner.x + packedRects[k].x * packedTexture.width, normalSprite.inner.y + (1f - (packedRects[k].y + packedRects[k].height)) * packedTexture.height, normalSprite.inner.width, normalSprite.inner.height);
					newSprite.outer = new Rect(normalSprite.outer.x + packedRects[k].x * packedTexture.width, normalSprite.outer.y + (1f - (packedRects[k].y + packedRects[k].height)) * packedTexture.height, normalSprite.outer.width, normalSprite.outer.height);
					this.m_UIEnemyIconAtlas.spriteList.Add(newSprite);
				}
			}
			for (int k = 0; k < textureList.Count; k++)
			{
				// The source textures are unloaded once their pixels are packed.
				Resources.UnloadAsset(textureList[k]);
				textureList[k] = null;
			}
			textureList.Clear();
			flagNoList.Clear();
			packedTexture = null;
		}
	}

	/// <summary>
	/// draw_pos 0 picks a random slot. Other values are 1-based, so draw_pos 3 uses slot 2. Values
	/// above the slot count would index past the arrays.
	/// </summary>
	public void SetEventCutIn(MasterDataRTD.EventCutinMaster.CutinMaster data)
	{
		int slotIndex = data.draw_pos;
		if (data.draw_pos == 0)
		{
			slotIndex = global::UnityEngine.Random.Range(0, this.m_EventCutInPos.Length);
			Debug.LogWarning(">Random : " + slotIndex);
		}
		else
		{
			slotIndex = data.draw_pos - 1;
		}
		float pos_y = this.m_EventCutInPos[slotIndex];
		this.m_EventCutIn[slotIndex].SetEvent(data);
		this.m_EventCutIn[slotIndex].pos_y = pos_y;
	}

	/// <summary>
	/// Clamps the index into range; with six positions, -1 reads slot 0 and 9 reads slot 5.
	/// </summary>
	public float GetEventCutinPos_Y(int id)
	{
		if (id < 0)
		{
			id = 0;
		}
		else if (id >= this.m_EventCutInPos.Length)
		{
			id = this.m_EventCutInPos.Length - 1;
		}
		return this.m_EventCutInPos[id];
	}

	/// <summary>
	/// Replaces the event table only when the level provides one. It also has every distinct icon
	/// name across all event cut-ins turned into textures up front.
	/// </summary>
	public void SetUpEvent(ref MasterDataRTD.LevelDataMaster level_data)
	{
		global::System.Collections.Generic.Dictionary<int, int> eventDataMatchTable = level_data.GetEventDataMatchTable();
		if (eventDataMatchTable != null)
		{
			this.m_EventPointTable = eventDataMatchTable;
			global::System.Collections.Generic.List<string> iconNames = new global::System.Collections.Generic.List<string>(10);
			for (int i = 0; i < level_data.event_cutin_master.Length; i++)
			{
				for (int j = 0; j < level_data.event_cutin_master[i].cutin_master.Length; j++)
				{
					string iconName = level_data.event_cutin_master[i].cutin_master[j].icon;
					if (!iconNames.Contains(iconName))
					{
						Debug.LogWarning(">Add IconName : " + iconName);
						iconNames.Add(iconName);
					}
				}
			}
			Singleton<ResidentManager>.Instance.CreateEventCutinTexture(iconNames.ToArray());
			this.m_EventData = level_data.event_cutin_master;
		}
	}

	/// <summary>
	/// Fires the event tied to the current center row at most once. All event slots are ended, and
	/// the pending list is cleared first.
	/// </summary>
	public void CheckCutinEvent()
	{
		if (this.m_EventPointTable != null)
		{
			int centerY = Singleton<LevelPanelManager>.Instance.GetCenterY();
			if (this.m_EventPointTable.ContainsKey(centerY))
			{
				this.m_EventDataList.Clear();
				for (int i = 0; i < this.m_EventCutIn.Length; i++)
				{
					this.m_EventCutIn[i].EventEnd();
				}
				int eventIndex = this.m_EventPointTable[centerY];
				// When bit 4 of cutin_flag is set, nothing is shown but the row entry is still
				// removed. Otherwise bit 2 decides whether Update repeats the entries.
				if (!Util.CHK_BIT(this.m_EventData[eventIndex].cutin_flag, 4))
				{
					for (int j = 0; j < this.m_EventData[eventIndex].cutin_master.Length; j++)
					{
						this.SetEventCutIn(this.m_EventData[eventIndex].cutin_master[j]);
						this.m_EventDataList.Add(this.m_EventData[eventIndex].cutin_master[j]);
					}
					this.mb_EventRoop = Util.CHK_BIT(this.m_EventData[eventIndex].cutin_flag, 2);
				}
				this.m_EventPointTable.Remove(centerY);
			}
		}
	}

	/// <summary>
	/// Reports an event as playing while any event slot is active or looping is on.
	/// </summary>
	public bool PlayingEvent()
	{
		return this.LastEvent() || this.mb_EventRoop;
	}

	private bool LastEvent()
	{
		bool result = false;
		for (int i = 0; i < this.m_EventCutIn.Length; i++)
		{
			if (this.m_EventCutIn[i].gameObject.activeSelf)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Refreshes unit icons. Event slot i is checked for each main banner i, so m_EventCutIn must
	/// be at least as long as m_CutIn_Other.
	/// </summary>
	public void UpdateCutinSprite()
	{
		this.m_CutIn_Leader.UpdateUnitIcon();
		this.m_MainCutInObj = this.m_CutIn_Other;
		for (int i = 0; i < this.m_MainCutInObj.Length; i++)
		{
			if (this.m_EventCutIn[i].IsPlaying())
			{
				this.m_EventCutIn[i].ResetUnitSprite();
			}
			else
			{
				this.m_MainCutInObj[i].UpdateUnitIcon();
			}
		}
	}

	/// <summary>
	/// units holds 1-based party numbers; one to three entries match the MULTI_CUTIN_POSY rows.
	/// Invalid numbers are logged and skipped without taking a row, so valid banners fill rows from
	/// the top of the chosen set.
	/// </summary>
	public void StartCutinAnimation_Multi(int[] units)
	{
		if (units == null || units.Length <= 0)
		{
			return;
		}
		this.InitAll();
		this.EndFlg = false;
		int partyUnitCount = Party.GetUnitNum();
		int cutinCount = units.Length;
		this.m_CutinCount = cutinCount;
		CutInAnimation targetCutIn = null;
		Vector3 localPosition = Vector3.zero;
		int rowIndex = 0;
		foreach (int unitNo in units)
		{
			int cutinIndex = unitNo - 1;
			if (cutinIndex >= 0 && cutinIndex < partyUnitCount)
			{
				targetCutIn = this.m_MainCutInObj[cutinIndex];
				Character unit = Party.GetUnit(unitNo);
				targetCutIn.Init(unit.CharaData, 4, true);
				targetCutIn.gameObject.SetActiveRecursively(true);
				targetCutIn.gameObject.SetActive(true);
				targetCutIn.transform.localScale = Vector3.one;
				targetCutIn.transform.position = base.transform.position;
				localPosition = targetCutIn.gameObject.transform.localPosition;
				localPosition.y = this.MULTI_CUTIN_POSY[cutinCount - 1][rowIndex++];
				targetCutIn.transform.localPosition = localPosition;
				targetCutIn.StartAnimation(0f);
			}
			else
			{
				Debug.LogError(">>>> Cutin id error : " + cutinIndex);
			}
		}
		// After the shared countdown, MAULTI_1 starts the exit animations and MAULTI_2 waits for
		// them to end.
		this.m_LastTime = CutInDirector.EVENT_TIME_4;
		this.m_eCutInState = CutInDirector.E_CUTIN_STATE.MAULTI_1;
	}

	/// <summary>
	/// Raises EndFlg when the countdown expires, then restarts the root animation from the
	/// beginning on each active main banner.
	/// </summary>
	private bool CutInClose_Multi()
	{
		this.m_LastTime -= Time.deltaTime;
		if (this.m_LastTime < 0f)
		{
			this.EndFlg = true;
			for (int i = 0; i < this.m_MainCutInObj.Length; i++)
			{
				if (this.m_MainCutInObj[i].gameObject.activeSelf)
				{
					this.m_MainCutInObj[i].RewindAndPlayRootAnimation();
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Inactive banners are ignored. The sequence completes only when no active banner is still
	/// playing its root animation.
	/// </summary>
	private bool CutInClose_Multi2()
	{
		bool allFinished = true;
		for (int i = 0; i < this.m_MainCutInObj.Length; i++)
		{
			if (this.m_MainCutInObj[i].gameObject.activeSelf)
			{
				allFinished &= !this.m_MainCutInObj[i].IsPlayingRootAnimation();
			}
		}
		return allFinished;
	}
}
