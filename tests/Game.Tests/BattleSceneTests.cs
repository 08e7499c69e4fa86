using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The battle scene (MAIN_GAME) as the start builds it, with quest 80000 ordered, played with a user's taps.</summary>
public class BattleSceneTests : SceneTest
{
	SelectPanelManager m_Board;

	void EnterQuest()
	{
		Enter("MAIN_GAME");
		m_Board = Object.FindObjectOfType<SelectPanelManager>();
		Until(() => m_Board.RestoreFinish && m_Board.CanSelect());
	}

	/// <summary>A touch on the panel, as the cursor sends it once its ray hits the panel's collider.</summary>
	static void Touch(SelectPanel target, string message)
	{
		CursorManager cursor = CursorManager.Instance;
		RaycastHit hit = new RaycastHit();
		hit.collider = target.GetComponent<BoxCollider>();
		hit.point = target.transform.position;
		typeof(CursorManager).GetField("RayHit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cursor, hit);
		cursor.IsRayHit = true;
		(message == "OnButtonDown" ? target.gameObject : cursor.DraggingObject).SendMessage(message, cursor);
	}

	[Fact]
	public void AFieldPanelTappedMovesThePartyAndTheMapHoldsItsEnemies()
	{
		EnterQuest();
		// Quest 80000's level data uses the enemy table of enemies 1-3: the server's order places them
		// on the map's enemy cells, each at a level within its table's range.
		Enemy[] enemies = Object.FindObjectsOfType<Enemy>();
		Assert.NotEmpty(enemies);
		Assert.All(enemies, e => Assert.InRange(e.EnemyID, 1, 3));
		Assert.All(ClientData.m_LastGetEnemyInfo, i => Assert.Contains(enemies, e => e.CellIndexX == i.x && e.CellIndexY == i.y));
		int x = LevelCellManager.Instance.CurrentX, y = LevelCellManager.Instance.CurrentY;
		SelectPanel pressed = m_Board.m_RightEndPanels[0];
		Touch(pressed, "OnButtonDown");
		Touch(pressed, "OnButtonUpDragging");
		Frames(60);
		Assert.NotEqual(new[] { x, y }, new[] { LevelCellManager.Instance.CurrentX, LevelCellManager.Instance.CurrentY });
	}
}
