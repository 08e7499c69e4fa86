/*
 * Draws one map cell as a four-vertex quad and keeps the enemy, treasure, way model and caution
 * panel on it in step with its LevelCell. SetLevelCell calls UpdatePanel, which replaces the units
 * on the cell, sets the caution panel, marks the panel dirty and enables the component. The next
 * LateUpdate then runs DoUpdatePanel once (UVs, colour, way) and disables the component again. The
 * vertex arrays are created once in Awake and reused; each update writes them back into the mesh.
 * The four neighbour links join panels into a grid that next_up, next_down and the view check use.
 */
using System;
using UnityEngine;

public class LevelPanel : MonoBehaviour
{
	[SerializeField]
	private LevelCell levelCell;
	public LevelPanel LevelPanelLeft;
	public LevelPanel LevelPanelUp;
	public LevelPanel LevelPanelDown;
	public LevelPanel LevelPanelRight;
	private Enemy cellEnemy;
	private WayModel cellWay;
	private Treasure cellTreasure;
	private Mesh mesh;
	private Vector2[] meshUVs;
	private Vector2[] meshUV2s;
	private Color[] meshColors;
	private Vector3[] meshNormals;
	[SerializeField]
	private MeshRenderer m_PanelMeshRenderer;
	private CautionPanel m_Caution;
	/// <summary>
	/// Number of LateUpdate passes that still have to run DoUpdatePanel. UpdatePanel sets it to 1,
	/// so each change produces exactly one refresh.
	/// </summary>
	private int isDirty = 1;
	[SerializeField]
	private bool mb_IsView = true;
	/// <summary>
	/// Each cell tile covers one eighth of the texture on each axis.
	/// </summary>
	private static Vector2 uvsSize = new Vector2(0.125f, 0.125f);
	/// <summary>
	/// Base UV for each of the four vertices, indexed 0 to 3 in the same order as the vertex
	/// arrays; the per-cell tile offset is added on top.
	/// </summary>
	private static Vector2[] uvsOffset = new Vector2[]
	{
		new Vector2(0.12402344f, 0.50097656f),
		new Vector2(0.0009765625f, 0.50097656f),
		new Vector2(0.12402344f, 0.62402344f),
		new Vector2(0.0009765625f, 0.62402344f)
	};
	/// <summary>
	/// Secondary UV offsets picked by attribute in UpdatePanelUV: index 2 for Fire, 3 for Water, 0
	/// for Light, 1 for Dark and 4 for BossStart.
	/// </summary>
	private static Vector2[] meshUV2sibute = new Vector2[]
	{
		new Vector2(0.875f, -0.375f),
		new Vector2(0.875f, -0.5f),
		new Vector2(0.875f, -0.125f),
		new Vector2(0.875f, -0.25f),
		new Vector2(0.75f, 0.5f)
	};
	/// <summary>
	/// The tile pattern repeats every 4 cells, so the tile is chosen from the cell index modulo 4.
	/// </summary>
	private static int uvsRepeatNum = 4;
	public int GetEnemyNum()
	{
		return (!(this.cellEnemy != null)) ? 0 : 1;
	}
	/// <summary>
	/// Only drops references; the enemy, treasure and way model already registered with their
	/// managers are not removed here.
	/// </summary>
	public void UnLoad()
	{
		this.levelCell = null;
		this.LevelPanelLeft = null;
		this.LevelPanelUp = null;
		this.LevelPanelDown = null;
		this.LevelPanelRight = null;
		this.cellEnemy = null;
		this.cellWay = null;
		this.cellTreasure = null;
		base.gameObject.GetComponent<Renderer>().material.mainTexture = null;
		this.mesh = null;
	}
	private void Awake()
	{
		// Disabling right after building the mesh keeps LateUpdate idle until UpdatePanel enables
		// the component.
		this.CreateLevelMesh();
		base.enabled = false;
	}
	private void CreateLevelMesh()
	{
		MeshFilter component = base.GetComponent<MeshFilter>();
		this.mesh = component.mesh;
		this.InitMesh();
	}
	private void InitMesh()
	{
		this.meshUVs = new Vector2[]
		{
			Vector2.zero,
			Vector2.zero,
			Vector2.zero,
			Vector2.zero
		};
		this.meshUV2s = new Vector2[]
		{
			Vector2.zero,
			Vector2.zero,
			Vector2.zero,
			Vector2.zero
		};
		this.meshColors = new Color[]
		{
			Color.black,
			Color.black,
			Color.black,
			Color.black
		};
		// Invasion maps get zero normals and all other map types get (1,1,1); the normals are set
		// once here and not changed later.
		if (LevelResources.GetMapType() == MapType.MapType_Invasion)
		{
			this.meshNormals = new Vector3[]
			{
				Vector3.zero,
				Vector3.zero,
				Vector3.zero,
				Vector3.zero
			};
		}
		else
		{
			this.meshNormals = new Vector3[]
			{
				new Vector3(1f, 1f, 1f),
				new Vector3(1f, 1f, 1f),
				new Vector3(1f, 1f, 1f),
				new Vector3(1f, 1f, 1f)
			};
		}
		this.mesh.uv = this.meshUVs;
		this.mesh.uv2 = this.meshUVs;
		this.mesh.colors = this.meshColors;
		this.mesh.normals = this.meshNormals;
	}
	public Vector3 GetPosition()
	{
		return base.transform.position;
	}
	/// <summary>
	/// With isDirty at 1, one pass refreshes the panel, counts down to 0 and switches the component
	/// off until the next UpdatePanel.
	/// </summary>
	public void LateUpdate()
	{
		if (this.isDirty > 0)
		{
			this.DoUpdatePanel();
			this.isDirty--;
			if (this.isDirty == 0)
			{
				base.enabled = false;
			}
		}
	}
	/// <summary>
	/// Applies the plain tile right away, ignoring the attribute, and sets alpha to 0. It leaves
	/// isDirty and the enabled state alone.
	/// </summary>
	public void UpdatePanels()
	{
		if (this.levelCell == null)
		{
			return;
		}
		// Y picks the column and X picks the row counted from the top. For example, IndexX 5 and
		// IndexY 6 give (6%4, 3-5%4) = (2, 2), which scales to the UV offset (0.25, 0.25).
		Vector2 a = new Vector2((float)(this.levelCell.IndexY % LevelPanel.uvsRepeatNum), (float)(LevelPanel.uvsRepeatNum - 1 - this.levelCell.IndexX % LevelPanel.uvsRepeatNum));
		Vector2 vector = Vector2.Scale(a, LevelPanel.uvsSize);
		for (int i = 0; i < 4; i++)
		{
			this.meshUVs[i] = LevelPanel.uvsOffset[i] + vector;
			this.meshUV2s[i] = LevelPanel.uvsOffset[i];
			this.meshColors[i].a = 0f;
		}
		this.mesh.uv = this.meshUVs;
		this.mesh.uv2 = this.meshUV2s;
		this.mesh.colors = this.meshColors;
		this.UpdatePanelWay();
	}
	public void DoUpdatePanel()
	{
		this.UpdatePanelUV();
		this.UpdatePanelColor();
		this.UpdatePanelWay();
	}
	/// <summary>
	/// UpdatePanel reads cell.mb_Alert, so cell must not be null.
	/// </summary>
	public void SetLevelCell(LevelCell cell, int indexX, int indexY)
	{
		this.levelCell = cell;
		this.UpdatePanel();
	}
	/// <summary>
	/// If either the cell or the panel is null, returns false with no sound. With wayIndex 2, the
	/// first way becomes panel.Way.GetConnectWay(1), then GetNextWay(2) is added. The way model is
	/// then rebuilt at once, not on the next LateUpdate.
	/// </summary>
	public bool UpdateLevelCell(Panel panel, int wayIndex = 0)
	{
		if (this.levelCell != null && panel != null)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDRoadCreate);
			if (wayIndex > 0)
			{
				this.levelCell.Way.SetFirstWay(panel.Way.GetConnectWay(wayIndex - 1));
			}
			this.levelCell.Way.AddFirstWay(panel.Way.GetNextWay(wayIndex));
			this.UpdatePanelWay();
			return true;
		}
		return false;
	}
	public bool UpdateLevelCellAndSetCurrent(Panel panel)
	{
		if (this.levelCell != null && panel != null)
		{
			Singleton<LevelPanelManager>.Instance.SetCurrentLevelCellPanel(panel, this.levelCell, false, true);
			return true;
		}
		return false;
	}
	public bool ConnectToCurrent()
	{
		return Singleton<LevelPanelManager>.Instance.ConnectToCurrent(this.levelCell);
	}
	/// <summary>
	/// Only RGB is written; alpha keeps the value set by the UV updates, where it controls the
	/// overlay strength.
	/// </summary>
	public void SetPanelColor(Color color)
	{
		for (int i = 0; i < 4; i++)
		{
			this.meshColors[i].r = color.r;
			this.meshColors[i].g = color.g;
			this.meshColors[i].b = color.b;
		}
		this.mesh.colors = this.meshColors;
	}
	private void UpdatePanelUV()
	{
		if (this.levelCell == null)
		{
			return;
		}
		float x = (float)(this.levelCell.IndexY % LevelPanel.uvsRepeatNum);
		float y = (float)(LevelPanel.uvsRepeatNum - 1 - this.levelCell.IndexX % LevelPanel.uvsRepeatNum);
		Vector2 a = new Vector2(x, y);
		Vector2 vector = Vector2.Scale(a, LevelPanel.uvsSize);
		float a2 = 1f;
		// Switch cases match whole enum values, so an attribute that combines several flags falls
		// through to the default branch.
		switch (this.levelCell.CellData.Attribute)
		{
		case LevelCellData.AttributeType.AttributeTypeFire:
			for (int i = 0; i < 4; i++)
			{
				this.meshUVs[i] = LevelPanel.uvsOffset[i] + vector;
				this.meshUV2s[i] = LevelPanel.uvsOffset[i] + LevelPanel.meshUV2sibute[2];
				this.meshColors[i].a = a2;
			}
			break;
		case LevelCellData.AttributeType.AttributeTypeWater:
			for (int j = 0; j < 4; j++)
			{
				this.meshUVs[j] = LevelPanel.uvsOffset[j] + vector;
				this.meshUV2s[j] = LevelPanel.uvsOffset[j] + LevelPanel.meshUV2sibute[3];
				this.meshColors[j].a = a2;
			}
			break;
		case LevelCellData.AttributeType.AttributeTypeLight:
			for (int k = 0; k < 4; k++)
			{
				this.meshUVs[k] = LevelPanel.uvsOffset[k] + vector;
				this.meshUV2s[k] = LevelPanel.uvsOffset[k] + LevelPanel.meshUV2sibute[0];
				this.meshColors[k].a = a2;
			}
			break;
		case LevelCellData.AttributeType.AttributeTypeDark:
			for (int l = 0; l < 4; l++)
			{
				this.meshUVs[l] = LevelPanel.uvsOffset[l] + vector;
				this.meshUV2s[l] = LevelPanel.uvsOffset[l] + LevelPanel.meshUV2sibute[1];
				this.meshColors[l].a = a2;
			}
			break;
		case LevelCellData.AttributeType.AttributeTypeBossStart:
		{
			// BossStart forces the tile column to 0, offsets uv2 by entry 4 plus that tile, and
			// uses half alpha.
			a.x = 0f;
			vector = Vector2.Scale(a, LevelPanel.uvsSize);
			for (int m = 0; m < 4; m++)
			{
				this.meshUVs[m] = LevelPanel.uvsOffset[m] + vector;
				this.meshUV2s[m] = LevelPanel.uvsOffset[m] + LevelPanel.meshUV2sibute[4] + vector;
				this.meshColors[m].a = 0.5f;
			}
			break;
		}
		case LevelCellData.AttributeType.AttributeTypeBoss:
		{
			// Boss updates only the primary UVs; uv2 and alpha keep whatever values they already
			// had.
			for (int n = 0; n < 4; n++)
			{
				this.meshUVs[n] = LevelPanel.uvsOffset[n] + vector;
			}
			break;
		}
		default:
		{
			for (int num = 0; num < 4; num++)
			{
				this.meshUVs[num] = LevelPanel.uvsOffset[num] + vector;
				this.meshUV2s[num] = LevelPanel.uvsOffset[num];
				this.meshColors[num].a = 0f;
			}
			// A panel whose left neighbour is hidden becomes hidden too. This branch never sets
			// the flag back to true; only the IsView setter can.
			if (this.LevelPanelLeft != null && !this.LevelPanelLeft.IsView)
			{
				this.mb_IsView = false;
			}
			// The renderer is only touched when its state differs from the flag.
			if (this.m_PanelMeshRenderer.enabled != this.mb_IsView)
			{
				this.m_PanelMeshRenderer.enabled = this.mb_IsView;
			}
			break;
		}
		}
		this.mesh.uv = this.meshUVs;
		this.mesh.uv2 = this.meshUV2s;
		this.mesh.colors = this.meshColors;
	}
	public void UpdatePanelColor()
	{
		if (this.levelCell == null)
		{
			this.SetPanelColor(Color.black);
		}
		else
		{
			this.SetPanelColor(Color.white * 1f);
		}
	}
	/// <summary>
	/// The old way model is removed before a new one is added, so each panel holds at most one.
	/// With no cell it ends up with none.
	/// </summary>
	public void UpdatePanelWay()
	{
		if (this.cellWay != null)
		{
			Singleton<WayModelManager>.Instance.RemoveWay(this.cellWay);
			this.cellWay = null;
		}
		if (this.levelCell != null)
		{
			this.cellWay = Singleton<WayModelManager>.Instance.AddWay(this.levelCell.Way.WayBit, this.levelCell.IndexX, this.levelCell.IndexY, this.GetPosition());
		}
	}
	public void UpdatePanel()
	{
		// The units are replaced at once, but the visuals are deferred to LateUpdate by the dirty
		// count and the enable. The alert check below needs levelCell to be non-null.
		this.isDirty = 1;
		this.UpdateReferencedUnit();
		base.enabled = true;
		if (this.levelCell.mb_Alert)
		{
			// An existing caution panel is reused; otherwise one is taken from the pool, placed on
			// this panel and parented to it.
			if (this.m_Caution == null)
			{
				this.m_Caution = Singleton<MapGimmickManager>.Instance.PopCautionPanel();
				this.m_Caution.gameObject.transform.position = base.transform.position;
				this.m_Caution.gameObject.transform.parent = base.transform;
			}
			this.m_Caution.TurnOn(false);
		}
		else if (this.m_Caution != null)
		{
			// On clearing, the caution panel is turned off and returned to the pool before the
			// reference is dropped.
			this.m_Caution.TurnOff(1f);
			Singleton<MapGimmickManager>.Instance.PushCautionPanel(this.m_Caution);
			this.m_Caution = null;
		}
	}
	public bool CanUpdate()
	{
		return this.levelCell != null && this.levelCell.CanUpdate();
	}
	public bool CanConnectCurrent(Panel panel)
	{
		return !(this.levelCell == null) && Singleton<LevelCellManager>.Instance.CanConnectCurrent(panel, this.levelCell.IndexX, this.levelCell.IndexY);
	}
	public bool CanConnectNext(Panel panel)
	{
		return !(this.levelCell == null) && Singleton<LevelCellManager>.Instance.CanConnectNext(panel, this.levelCell.IndexX, this.levelCell.IndexY);
	}
	/// <summary>
	/// Combines CanUpdate with both connection checks; it is true only if all three pass.
	/// </summary>
	public bool CanPlacePanel(Panel panel)
	{
		return !(this.levelCell == null) && this.levelCell.CanUpdate() && Singleton<LevelCellManager>.Instance.CanConnectCurrent(panel, this.levelCell.IndexX, this.levelCell.IndexY) && Singleton<LevelCellManager>.Instance.CanConnectNext(panel, this.levelCell.IndexX, this.levelCell.IndexY);
	}
	public Enemy GetTopEnemy()
	{
		Enemy result = null;
		result = this.cellEnemy;
		return result;
	}
	/// <summary>
	/// True when the cell has a positive EnemyID that is not of type girl, inn or mypage and its
	/// spawned enemy exists, is not an exp ball and is alive. BossStart cells always count.
	/// levelCell must be non-null.
	/// </summary>
	public bool HasEnemy()
	{
		bool result = false;
		if (this.levelCell.EnemyID > 0)
		{
			EnemyData enemyData = ClientData.GetEnemyData(this.levelCell.EnemyID);
			RestrictionInput.EnemyType type = enemyData.Type;
			if (type != RestrictionInput.EnemyType.ENEMY_TYPE_GIRL && type != RestrictionInput.EnemyType.ENEMY_TYPE_INN && type != RestrictionInput.EnemyType.ENEMY_TYPE_MYPAGE)
			{
				Enemy topEnemy = this.GetTopEnemy();
				if (topEnemy != null && !topEnemy.IsExpBall() && topEnemy.IsAlive())
				{
					result = true;
				}
			}
			else
			{
				result = false;
			}
		}
		if (this.levelCell.CellData.Attribute == LevelCellData.AttributeType.AttributeTypeBossStart)
		{
			result = true;
		}
		return result;
	}
	public int GetEnemyID()
	{
		return this.levelCell.EnemyID;
	}
	/// <summary>
	/// Returns false only when there is no cell. The old enemy is removed first. A new one is
	/// spawned when there is no instance data or the instance is still alive. In multiplay, a dead
	/// instance with an exp ball on record is replaced by the footprint exp ball.
	/// </summary>
	private bool UpdateReferencedUnit()
	{
		if (this.levelCell == null)
		{
			return false;
		}
		if (this.cellEnemy != null)
		{
			Singleton<EnemyManager>.Instance.RemoveEnemy(this.cellEnemy);
			this.cellEnemy = null;
		}
		if (this.levelCell.EnemyID != 0)
		{
			EnemyInstData enemyInstData = Singleton<LevelCellManager>.Instance.GetEnemyInstData(this.levelCell.IndexX, this.levelCell.IndexY, 0);
			if (enemyInstData == null || enemyInstData.IsAlive())
			{
				bool bindMapGimmick = Singleton<MapGimmickManager>.Instance.IsOpenCell(this.levelCell.IndexX, this.levelCell.IndexY);
				this.cellEnemy = Singleton<EnemyManager>.Instance.AddEnemy(this.levelCell.EnemyID, this.levelCell.Arrange, this.levelCell.IndexX, this.levelCell.IndexY, this.GetPosition(), bindMapGimmick);
			}
			else if (ResidentManager.IsMultiplay())
			{
				MultiplayQuestManager multiplayQuestManager = Singleton<MultiplayQuestManager>.Instance;
				if (multiplayQuestManager != null)
				{
					if (multiplayQuestManager.IsExistExpBall(this.levelCell.IndexX, this.levelCell.IndexY))
					{
						this.levelCell.OverwriteExpBall(MultiplayQuestManager.footPrintExpBall);
						this.OverwriteExpBall(MultiplayQuestManager.footPrintExpBall);
					}
				}
			}
		}
		if (this.cellTreasure != null)
		{
			Singleton<TreasureManager>.Instance.RemoveTreasure(this.cellTreasure);
			this.cellTreasure = null;
		}
		if (this.levelCell.TreasureID != 0)
		{
			this.cellTreasure = Singleton<TreasureManager>.Instance.AddTreasure(this.levelCell.TreasureID, this.levelCell.IndexX, this.levelCell.IndexY, this.GetPosition());
			// The cell's TreasureID is overwritten with the type of the treasure that was actually
			// spawned.
			this.levelCell.TreasureID = (int)this.cellTreasure.type;
		}
		return true;
	}
	public bool IsView
	{
		get
		{
			return this.mb_IsView;
		}
		set
		{
			this.mb_IsView = value;
		}
	}
	public bool IsBossPanel()
	{
		bool result = false;
		// The attribute is tested as flags: any bit shared with Boss counts, whereas UpdatePanelUV
		// needs an exact match.
		if (this.levelCell != null && (this.levelCell.CellData.Attribute & LevelCellData.AttributeType.AttributeTypeBoss) != LevelCellData.AttributeType.AttributeTypeNormal)
		{
			result = true;
		}
		return result;
	}
	public bool IsBossLine()
	{
		bool result = false;
		if (this.levelCell != null && (this.levelCell.CellData.Attribute & LevelCellData.AttributeType.AttributeTypeBossLine) != LevelCellData.AttributeType.AttributeTypeNormal)
		{
			result = true;
		}
		return result;
	}
	public int PosY()
	{
		int result = 0;
		if (this.levelCell != null)
		{
			result = this.levelCell.IndexY;
		}
		return result;
	}
	public int PosX()
	{
		int result = 0;
		if (this.levelCell != null)
		{
			result = this.levelCell.IndexX;
		}
		return result;
	}
	/// <summary>
	/// Clearing the alert calls TurnOff on m_Caution directly, so it needs a caution panel to be
	/// present; both paths need levelCell.
	/// </summary>
	public void SetAlert(bool flag)
	{
		if (flag)
		{
			if (this.m_Caution == null)
			{
				this.m_Caution = Singleton<MapGimmickManager>.Instance.PopCautionPanel();
				this.m_Caution.gameObject.transform.position = base.transform.position;
				this.m_Caution.gameObject.transform.parent = base.transform;
			}
			this.m_Caution.TurnOn(true);
			this.levelCell.mb_Alert = true;
		}
		else
		{
			this.m_Caution.TurnOff(1f);
			Singleton<MapGimmickManager>.Instance.PushCautionPanel(this.m_Caution);
			this.m_Caution = null;
			this.levelCell.mb_Alert = false;
		}
	}
	public bool isAlert
	{
		get
		{
			return this.levelCell.mb_Alert;
		}
	}
	/// <summary>
	/// Wraps around: with no up neighbour, walks the down links to the last panel in that
	/// direction. LevelPanelDown must then be non-null.
	/// </summary>
	public LevelPanel next_up
	{
		get
		{
			LevelPanel levelPanel = this.LevelPanelUp;
			if (levelPanel == null)
			{
				for (levelPanel = this.LevelPanelDown; levelPanel.LevelPanelDown != null; levelPanel = levelPanel.LevelPanelDown)
				{
				}
			}
			return levelPanel;
		}
	}
	/// <summary>
	/// Mirror of next_up: with no down neighbour, walks the up links to the last panel.
	/// </summary>
	public LevelPanel next_down
	{
		get
		{
			LevelPanel levelPanel = this.LevelPanelDown;
			if (levelPanel == null)
			{
				for (levelPanel = this.LevelPanelUp; levelPanel.LevelPanelUp != null; levelPanel = levelPanel.LevelPanelUp)
				{
				}
			}
			return levelPanel;
		}
	}
	/// <summary>
	/// Only forgets the enemy; EnemyManager is not told to remove it.
	/// </summary>
	public void RemoveEnemy()
	{
		this.cellEnemy = null;
	}
	/// <summary>
	/// Spawns the enemy described by enemyArrange on this cell without removing any enemy already
	/// held. UpdateReferencedUnit calls it only after clearing cellEnemy.
	/// </summary>
	public void OverwriteExpBall(MasterDataRTD.EnemyArrange enemyArrange)
	{
		Enemy enemy = Singleton<EnemyManager>.Instance.AddEnemy(enemyArrange.enemy_id, enemyArrange, this.levelCell.IndexX, this.levelCell.IndexY, this.GetPosition(), false);
		this.cellEnemy = enemy;
	}
}
