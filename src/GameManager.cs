using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest scene's manager: it builds the quest's party and starts the quest (field state, quest
/// UI and its start banner, tutorial, selectable panels), and keeps which quest system the scene
/// plays (RTD or DvG), where the main camera is and whether it moved this frame (for billboards),
/// the enemy model bundles read so far, and the white screen mask that flashes over the scene.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	// クエストシステム(シーン毎に設定)
	public GlobalDefines.E_QUEST_SYSTEM_TYPE questSytemType = GlobalDefines.E_QUEST_SYSTEM_TYPE.RTD;

	// 画面を覆う白マスク
	[SerializeField]
	private UISprite m_ScreenMask;

	private static readonly Color MASK_COLOR_WHITE = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private static readonly Color MASK_COLOR_CLEAR = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private const string ENEMY_ASSET_PREFIX = "ast_";

	private Vector3 m_CameraPos = Vector3.zero;
	private bool m_IsCamMove = false;
	private float m_MaskTime = 0.0f;
	private float m_MaskTimeLimit = 0.0f;
	private bool m_MaskPlaying = false;
	private Dictionary<string, AssetBundle> m_EnemyAssetBundles = new Dictionary<string, AssetBundle>();

	public Vector3 CameraPos
	{
		get { return m_CameraPos; }
	}

	public bool IsCamMove
	{
		get { return m_IsCamMove; }
	}

	protected override void Awake()
	{
		base.Awake();
		Camera cam = Camera.main;
		if (cam != null)
		{
			m_CameraPos = cam.transform.position;
		}
		if (m_ScreenMask != null)
		{
			m_ScreenMask.color = MASK_COLOR_CLEAR;
			m_ScreenMask.enabled = false;
		}
	}

	/// <summary>
	/// Once the quest scene is up, the battle party given to the quest becomes the party and its
	/// panel skills are gathered (in a resumed quest, with the state saved).
	/// </summary>
	private void Start()
	{
		StartCoroutine(StartQuest());
		// The quest's continues: none in a new quest, as saved in a resumed one.
		PlayerData.StartInit();
		if (SaveDataManager.CheckGameRestoreActive())
		{
			PlayerData.ContinueCount = SaveDataManager.m_GameRestore.m_ContinueCt;
			Singleton<BattleManager>.Instance.m_BattleChallengeData.m_Data.Continue = PlayerData.ContinueCount > 0;
		}
		// A party left from an earlier quest scene is replaced.
		if (ClientData.m_BattleParty == null)
		{
			return;
		}
		Party.Setup(ClientData.m_BattleParty);
		PanelSkillManager panelSkill = Singleton<PanelSkillManager>.Instance;
		panelSkill.InitSkillTable();
		if (ClientData.m_SelectedQuest != null)
		{
			panelSkill.InitParam();
		}
		// A resumed quest: the units' skill state, the party's life and soul, the skill buffs
		// and the panel skills come back as saved.
		if (SaveDataManager.CheckGameRestoreActive())
		{
			SaveGameRestore restore = SaveDataManager.m_GameRestore;
			for (int i = 0; i < Party.GetUnitNum(); i++)
			{
				if (restore.m_MemberRestoreData[i] != null)
				{
					restore.m_MemberRestoreData[i].Restore(Party.GetCharacterData(i));
				}
			}
			Party.Restore(restore.m_PartyLifeNow, restore.m_PartySoul);
			Singleton<ActiveSkillManager>.Instance.skillEffect.Restore(restore);
			panelSkill.RestorePanelSkill();
		}
	}

	/// <summary>
	/// The quest start, a frame after the scene's managers ran their Start (the panels are made):
	/// the field state, the quest UI of this quest system and its start banner, the medal strip, the party's icons,
	/// the last quest's farewell, the tutorial's dialog and arrows and its field-start hook, then the
	/// panels made ready (as saved, in a resumed quest) and selectable, a resumed quest's battle, and
	/// the tutorial's first move end.
	/// </summary>
	private IEnumerator StartQuest()
	{
		yield return null;
		AppSingleton<GameStatusManager.StatusManager>.Instance.ChangeGameState(GameStatusManager.GameState.GameStateField);
		QuestUIManager questUI = Singleton<QuestUIManager>.Instance;
		if (questUI != null)
		{
			QuestUIManager.Init();
			questUI.PlayQuestStart();
		}
		// The multiplayer medal strip shows in a multiplay quest only.
		UIContribution.Init();
		// The party's icons show the party's units.
		UIIconManager icons = Singleton<UIIconManager>.Instance;
		for (int i = 0; icons != null && i < icons.charaIcon.Length; i++)
		{
			icons.charaIcon[i].Init(i);
		}
		// The last quest: its farewell goes a phase on with each move.
		if (ClientData.IsLastQuest())
		{
			Singleton<LastQuestManager_V990>.Instance.Initialize();
		}
		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		if (tutorial != null)
		{
			tutorial.Init();
			if (ClientData.IsUnclearedTutorialQuest())
			{
				tutorial.FieldEvent_First();
			}
		}
		SelectPanelManager select = Singleton<SelectPanelManager>.Instance;
		if (select != null)
		{
			select.InitPanel();
			select.RestorePanel();
			select.RestoreFinish = true;
			select.EnableSelect();
		}
		// A quest resumed on an enemy's cell goes back into its battle, the enemy as saved.
		if (SaveDataManager.CheckGameRestoreActive())
		{
			SaveGameRestore restore = SaveDataManager.m_GameRestore;
			LevelCellManager cells = Singleton<LevelCellManager>.Instance;
			Enemy enemy = Singleton<EnemyManager>.Instance.GetEnemy(cells.CurrentX, cells.CurrentY);
			if (enemy != null && enemy.IsAlive())
			{
				if (restore.m_EnemyActive != 0 && restore.m_EnemyPosX == enemy.CellIndexX && restore.m_EnemyPosY == enemy.CellIndexY)
				{
					enemy.SetupStatusAll(restore, true);
				}
				Singleton<EnemyManager>.Instance.SetCurrentBattleEnemy(enemy);
			}
		}
		// The party stands on its start cell: the tutorial takes that as the end of the first move
		// (after the panels are selectable, so a message that must be answered locks them, and a
		// frame later, when the panel rows have found their right-end panels).
		if (tutorial != null && ClientData.m_SelectedQuest != null)
		{
			yield return null;
			tutorial.FieldEvent_MoveEnd();
		}
	}

	protected override void OnDestroy()
	{
		ClearAssetBundleData();
		base.OnDestroy();
	}

	private void Update()
	{
		// The camera counts as moved when its position differs from the last frame's; billboards
		// then turn to the new position in their LateUpdate.
		Camera cam = Camera.main;
		if (cam != null)
		{
			Vector3 pos = cam.transform.position;
			m_IsCamMove = (pos != m_CameraPos);
			m_CameraPos = pos;
		}
		else
		{
			m_IsCamMove = false;
		}
		UpdateMask();
	}

	/// <summary>
	/// The bundle that holds an enemy's model ("ast_" + prefab name), read once and kept; null
	/// when no bundle holds it, so the caller loads the prefab from the resources instead.
	/// </summary>
	public AssetBundle GetEnemyAssetBundle(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
		{
			return null;
		}
		AssetBundle bundle;
		if (m_EnemyAssetBundles.TryGetValue(prefabName, out bundle))
		{
			return bundle;
		}
		bundle = null;
		AssetBundleLoader loader = AssetBundleLoader.Instance;
		if (loader != null)
		{
			AssetBundle candidate = loader.GetAssetBundle(AssetBundleLoader.E_DLC_ID.NONE);
			if (candidate != null && candidate.LoadAsset(ENEMY_ASSET_PREFIX + prefabName, typeof(GameObject)) != null)
			{
				bundle = candidate;
			}
		}
		// A miss is kept too, so the bundle is not searched again for the same enemy.
		m_EnemyAssetBundles[prefabName] = bundle;
		return bundle;
	}

	/// <summary>
	/// Forgets the enemy bundles read so far (the save data is being replaced).
	/// </summary>
	public void ClearAssetBundleData()
	{
		m_EnemyAssetBundles.Clear();
	}

	/// <summary>
	/// Covers the screen in white at once and clears it again over time seconds.
	/// </summary>
	public void UpdateScreenMask(float time)
	{
		m_MaskTimeLimit = Mathf.Max(0.0f, time);
		m_MaskTime = 0.0f;
		m_MaskPlaying = true;
		if (m_ScreenMask != null)
		{
			m_ScreenMask.enabled = true;
			m_ScreenMask.color = MASK_COLOR_WHITE;
		}
	}

	private void UpdateMask()
	{
		if (!m_MaskPlaying)
		{
			return;
		}
		m_MaskTime += Time.deltaTime;
		float rate = 1.0f;
		if (m_MaskTimeLimit > 0.0f)
		{
			rate = Mathf.Clamp01(m_MaskTime / m_MaskTimeLimit);
		}
		if (m_ScreenMask != null)
		{
			m_ScreenMask.color = Color.Lerp(MASK_COLOR_WHITE, MASK_COLOR_CLEAR, rate);
		}
		if (rate >= 1.0f)
		{
			m_MaskPlaying = false;
			if (m_ScreenMask != null)
			{
				m_ScreenMask.enabled = false;
			}
		}
	}
}
