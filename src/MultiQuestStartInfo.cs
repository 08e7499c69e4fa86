/*
 * Serializable snapshot of a running quest: grid size, one bit per cell for exp balls, each
 * player's cell and status, enemy instance lives and remaining time. The Set and Update methods
 * fill it from live state, and the Apply methods push it back into LevelPanelManager,
 * LevelCellManager and EnemyManager. InitExpBalls must run before any exp-ball bit is set or read.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MultiQuestStartInfo
{
	public class PlayerInfo
	{
		public int								m_ActorId;
		public int								m_CellX = 0;
		public int								m_CellY = 0;
		public MultiDefines.PlayerStatus		m_Status;
	}
	
	public class EnemyInfo
	{
		public int					m_InstanceId;
		public int					m_Life;
	}
	
	public int						m_SizeX;
	public int						m_SizeY;
	public byte[]					m_ExpBalls;
	public List<PlayerInfo>			m_Player;
	public EnemyInfo[]				m_Enemys;
	public int						m_QuestRestTime;
	
	//============================================================
	//コンストラクタ
	public MultiQuestStartInfo()
	{
		
	}
	
	//============================================================
	public void InitExpBalls(int sizeX, int sizeY)
	{
		m_SizeX = sizeX;
		m_SizeY = sizeY;
		
		int totalSize = sizeX * sizeY;
		// One extra byte is always added; for example, 5×3 = 15 cells gives 2 bytes, and 16 cells
		// gives 3.
		int byteNum = (totalSize / 8) + 1;
		
		m_ExpBalls = new byte[byteNum];
	}
	
	//============================================================
	private void CalcExpBallArray (int sizeX, int sizeY, out int arrayIdx, out int bitIdx)
	{
		// Row-major with row width m_SizeX, and the parameters are cell coordinates; for example,
		// width 5 and cell (2, 1) give index 7, which is byte 0, bit 7.
		int cellIdx = sizeX + sizeY * m_SizeX;
		
		arrayIdx = cellIdx / 8;
		bitIdx = cellIdx % 8;
	}
	
	//============================================================
	public void SetExpBall(int cellX, int cellY)
	{
		int arrayIdx = 0, bitIdx = 0;
		
		CalcExpBallArray(cellX, cellY, out arrayIdx, out bitIdx);
		
		// Bits are only ever set, never cleared, so a cell stays marked until InitExpBalls
		// reallocates.
		m_ExpBalls[arrayIdx] |= (byte)(1 << bitIdx);
	}
	
	//============================================================
	public bool IsExistExpBall(int cellX, int cellY)
	{
		int arrayIdx = 0, bitIdx = 0;
		
		CalcExpBallArray(cellX, cellY, out arrayIdx, out bitIdx);
		
		return (((m_ExpBalls[arrayIdx] & (byte)(1 << bitIdx)) != 0) ? true : false);
	}
	
	//============================================================
	public void ApplyExpBall()
	{
		if (null == LevelPanelManager.Instance) { return; }
		
		for (int x = 0; x < m_SizeX; ++x) {
			for (int y = 0; y < m_SizeY; ++y) {
				// Every marked cell in the grid is written back as an exp ball.
				if (IsExistExpBall(x, y)) {
					LevelPanelManager.Instance.OverwriteExpBall(x, y);
				}
			}
		}
	}
	
	//============================================================
	public void SetPlayerInfo(int actorId, int cellX, int cellY, MultiDefines.PlayerStatus status)
	{
		if (null == m_Player) { m_Player = new List<PlayerInfo>(); }
		
		bool isFind = false;
		// Updates the existing entry for this actor, or appends a new one, so each actor appears
		// at most once.
		foreach (PlayerInfo item in m_Player) {
			if (item.m_ActorId == actorId) {
				item.m_CellX = cellX;
				item.m_CellY = cellY;
				item.m_Status = status;
				isFind = true;
				break;
			}
		}
		
		if (false == isFind) {
			PlayerInfo info = new PlayerInfo();
			info.m_ActorId = actorId;
			info.m_CellX = cellX;
			info.m_CellY = cellY;
			info.m_Status = status;
			m_Player.Add(info);
		}
	}
	
	//============================================================
	public PlayerInfo GetPlayerInfo(int actorId)
	{
		if (null == m_Player) { return null; }
		
		PlayerInfo retInfo = null;
		
		// The loop does not stop early, so if an actor appeared twice, the last match would be
		// returned.
		foreach (PlayerInfo item in m_Player) {
			if (item.m_ActorId == actorId) {
				retInfo = item;
			}
		}
		
		return retInfo;
	}
	
	//============================================================
	public void UpdateEnemyInfo()
	{
		if (null == LevelCellManager.Instance) { return; }
		
		m_Enemys = LevelCellManager.Instance.MakeMultiStartEnemyInfo();
	}
	
	//============================================================
	public void ApplyEnemyInfo()
	{
		if (null != LevelCellManager.Instance) {
			foreach (EnemyInfo item in m_Enemys) {
				LevelCellManager.Instance.SetEnemyInstData(item.m_InstanceId, item.m_Life);
			}
		}
		
		if (null != EnemyManager.Instance) {
			EnemyManager.Instance.UpdateEnemyLife();	// ENEMY_INST.ENEMY_LIFEを参照するので先に設定しておく必要がある
		}
		
		// 参加時敵被ダメ貢献者処理(MultiContributionManager)
		{
			LevelCellManager cellManager = LevelCellManager.GetInstance();
			// The kill share is run even when no cell manager exists, with a null list.
			uint[] killedEnemies = (null != cellManager) ? cellManager.GetDeadEnemies() : null;
			MultiContributionManager.ExecKillEnemyShare(killedEnemies);
		}
	}
}
