/*
 * Holds a snapshot of one multiplayer room: its name, match type, quest, capacity, players and raw
 * custom property table. UpdateRoomInfo copies the room's properties into a fresh Hashtable and
 * reads the match type and quest ID from it. The GetProperty methods and Dbg_GetRoomInfo read that
 * table, so UpdateRoomInfo must run before them. UpdatePlayerList rebuilds the player array sorted
 * by ownerId, while ClearPlayerList releases each player and drops the array; Release and the
 * finalizer both go through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NetworkLib;

/**
 * マルチプレイゲーム部屋情報.
 */
public class MultiRoomInfo
{
	private string m_RoomName = null;			// 部屋名
	private MatchingType m_MatchType;
	private int m_QuestId = 0;					// クエストID
	private int m_PlayerMax = 0;				// 最大ユーザー数
	private MultiPlayerInfo[] m_Players = null;	// ユーザーリスト
	private Hashtable m_Properties = null;		// 追加情報

	/**
	 * コンストラクタ.
	 */
	public MultiRoomInfo()
	{
	}

#region プロパティ
	// 部屋名
	public string roomName
	{
		get
		{
			return m_RoomName;
		}
	}

	// 最大ユーザー数.
	public int playerMax
	{
		get
		{
			return m_PlayerMax;
		}
	}

	// ユーザーリスト
	public MultiPlayerInfo[] players
	{
		get
		{
			return m_Players;
		}
	}

	// クエストID
	public int questId
	{
		get
		{
			return m_QuestId;
		}
	}
#endregion // プロパティ

	// デストラクタ
	~MultiRoomInfo()
	{
		this.Release();
	}

	// 開放.
	public void Release()
	{
		this.ClearPlayerList();
	}

	/**
	 * プレイヤーリストをクリア.
	 */
	public void ClearPlayerList()
	{
		if(m_Players != null)
		{
			for(int i = 0; i < m_Players.Length; i++)
			{
				m_Players[i].Release();
			}
			// Nulling the array after releasing makes GetPlayerNum return 0 and turns repeated
			// calls into no-ops.
			m_Players = null;
		}
	}

	/**
	 * プレイヤー数を返す.
	 */
	public int GetPlayerNum()
	{
		if(m_Players == null)
		{
			return 0;
		}
		return m_Players.Length;
	}

	/**
	 * プレイヤー情報を返す.
	 */
	public MultiPlayerInfo GetPlayer(int index)
	{
		if(m_Players == null || index < 0 || index >= m_Players.Length)
		{
			return null;
		}
		return m_Players[index];
	}

	/**
	 * 部屋情報を設定.
	 */
	public void UpdateRoomInfo(NetworkLib.RoomInfoCustom room)
	{
		m_Properties = new Hashtable();
		// The properties are filled before match_type and quest_id are read, because
		// GetPropertyInt reads m_Properties; a missing key yields 0.
		room.CopyHashtableTo(ref m_Properties);
		int iMatchType = GetPropertyInt("match_type");
		int iQuestId = GetPropertyInt("quest_id");

		m_RoomName = room.name;
		m_MatchType = (MatchingType)iMatchType;
		m_QuestId = iQuestId;	
		m_PlayerMax = room.maxPlayerCount;
	}

	/**
	 * 部屋の追加情報を整数で返す.
	 */
	public int GetPropertyInt(string key)
	{
		// Both a missing key and a stored null give 0; a stored value of any other boxed type than
		// int throws at the cast.
		if(!m_Properties.ContainsKey(key))
		{
			return 0;
		}
		object obj = m_Properties[key];
		int iValue = obj == null ? 0 : (int)obj;
		return iValue;
	}

	public string GetPropertyStr(string key)
	{
		// Unlike GetPropertyInt, a missing key gives null while a stored null gives an empty
		// string, so callers can tell the two apart.
		if(!m_Properties.ContainsKey(key))
		{
			return null;
		}
		object obj = m_Properties[key];
		string strValue = obj == null ? string.Empty : obj.ToString();
		return strValue;	
	}

	/**
	 * プレイヤー情報を設定.
	 * 並び順がまちまちのため、ownerId順に並び替える
	 */
	public void UpdatePlayerList(NetPlayerInfo[] playerList)
	{
		// A null list leaves the current players untouched rather than clearing them.
		if(playerList == null)
		{
			return;
		}
		int playerNum = playerList.Length;
		// The previous array is replaced here, and this method does not release its entries.
		m_Players = new MultiPlayerInfo[playerNum];
		for(int i = 0; i < playerNum; i++)
		{
			m_Players[i] = MultiplayGameManager.MakePlayerInfo(playerList[i]);
		}

		// Sorting gives GetPlayer a fixed index order: owner IDs 7, 2 and 5 end up at indexes 0, 1
		// and 2 as 2, 5 and 7.
		System.Array.Sort(m_Players, new PlayerListComparer ());
	}

	/**
	 * デバッグ用：プレイヤー情報.
	 */
	public string[] Dbg_GetPlayerList()
	{
		if(m_Players == null) return null;

		int infoNum = 3;
		int playerNum = m_Players.Length;
		// Each player fills three slots with the three lines of Dbg_GetInfo, so player i starts at
		// index i * 3. For example, player 2 uses slots 6 to 8.
		string[] infoList = new string[playerNum * infoNum];
		for(int i = 0; i < playerNum; i++)
		{
			string[] info = m_Players[i].Dbg_GetInfo();
			for(int j = 0; j < infoNum; j++)
			{
				infoList[i * infoNum + j] = info[j];
			}
		}
		return infoList;
	}
	/**
	 * デバッグ用：部屋情報.
	 */
	public string[] Dbg_GetRoomInfo()
	{
		string[] info = new string[4];
		// Open and visible flags come from NetworkUtil's current room, not from this object.
		bool isOpen = NetworkUtil.isCurrentRoomOpen;
		bool isVisible = NetworkUtil.isCurrentRoomVisible;
		info[0] = string.Format("RoomName : {0}, QuestId : {1}, open:{2}, visible:{3}", m_RoomName, m_QuestId, isOpen, isVisible);
		info[1] = string.Format("Player num : {0} / {1}", GetPlayerNum(), m_PlayerMax);

		// Each present key appends "Label:value,"; info[3] gets text only when master_hash exists
		// and otherwise stays null.
		info[2] = string.Empty;
		if(m_Properties.ContainsKey("match_type"))
		{
			info[2] += "Match:" + m_Properties["match_type"] + ",";
		}
		if(m_Properties.ContainsKey("password"))
		{
			info[2] += "Pass:" + m_Properties["password"] + ",";
		}
		if(m_Properties.ContainsKey("create_time"))
		{
			info[2] += "Time:" + m_Properties["create_time"] + ",";
		}
		if(m_Properties.ContainsKey("quest_prog"))
		{
			info[2] += "Prog:" + m_Properties["quest_prog"] + ",";
		}
		if(m_Properties.ContainsKey("master_hash"))
		{
			info[3] += "Hash:" + m_Properties["master_hash"].ToString().Substring(0, 25) + "...";
		}
		return info;
	}

	private class PlayerListComparer : IComparer<MultiPlayerInfo>
	{
		public int Compare(MultiPlayerInfo a, MultiPlayerInfo b)
		{
			int aActorId = a.ownerId;
			int bActorId = b.ownerId;
			// Ascending by ownerId, and equal IDs compare as 0.
			if (aActorId < bActorId)
			{
				return -1;
			}
			else if (aActorId == bActorId)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}
	}
}
