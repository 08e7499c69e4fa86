/*
 * Records a player's actions as a compact byte history and reads such histories back. Byte 0 holds
 * the number of actions, and each action then appears as a record of a type byte, a parameter
 * count byte and that many parameter bytes. The instance methods append records and merge repeats
 * of the current type into one record. The static methods walk a byte array record by record to
 * find an action's type, its parameter count or a single parameter. Reset must run before any add,
 * so that index 0 holds the count.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤーアクション
/// </summary>
public class PlayerActionHistroy
{
    /// <summary>
    /// アクションカウントのインデックス
    /// </summary>
    private const int   ACTION_NUM_INDEX = 0;

    /// <summary>
    /// 実データの始まりのインデックス
    /// </summary>
    private const int   DATA_START_INDEX = 1;

    /// <summary>
    /// アクションの種類(履歴のタイプバイト)。The Add* methods below write these PlayerStatus values,
    /// and a player replaying the history reads them back: a move, an attack that left the enemy
    /// alive, a wait, and an attack that ended the battle.
    /// </summary>
    public const byte   ACTION_WAY    = (byte)MultiDefines.PlayerStatus.Moving;
    public const byte   ACTION_BATTLE = (byte)MultiDefines.PlayerStatus.TapAction;
    public const byte   ACTION_BASE   = (byte)MultiDefines.PlayerStatus.Wait;
    public const byte   ACTION_EVENT  = (byte)MultiDefines.PlayerStatus.CombatAction;

    /// <summary>
    /// 現在のアクション先頭データのインデックス
    /// </summary>
    private int         m_CurrentHeadPos = 0;

    /// <summary>
    /// アクション履歴
    /// </summary>
    private List<byte>  m_ActionHistory = new List<byte>();



    /// <summary>
    /// 初期化
    /// </summary>
    public void Reset()
    {
        // Leaves just the count byte at 0. Without this, the list would be empty and the first
        // added type byte would land at index 0, where CountAction then increments it.
        m_CurrentHeadPos = DATA_START_INDEX;

        m_ActionHistory.Clear();
        m_ActionHistory.Add(0);
    }

    /// <summary>
    /// アクション数を数える
    /// </summary>
    private void CountAction()
    {
        // The count is a byte, so it wraps to 0 after 255 in an unchecked context; the parameter
        // count in each record behaves the same way.
        m_ActionHistory[ACTION_NUM_INDEX]++;
    }

    /// <summary>
    /// アクションパラメータを追加する
    /// </summary>
    private void AddActionParam(byte param)
    {
        m_ActionHistory.Add(param);
    }

    /// <summary>
    /// アクションパラメータのアクション戦のカウントする
    /// </summary>
    private void CountActionParam()
    {
        // The current record's parameter count sits one byte after its type byte.
        m_ActionHistory[m_CurrentHeadPos+1]++;
    }

    /// <summary>
    /// アクションデータ数を取得する
    /// </summary>
    public int GetActionCount()
    {
        // An empty list, which exists before the first Reset, reports 0 actions.
        if (m_ActionHistory.Count < 1)
        {
            return 0;
        }

        return m_ActionHistory[ACTION_NUM_INDEX];
    }

    /// <summary>
    /// 現在のアクションの種類が一緒か
    /// </summary>
    private bool EqualsCurrentAction(MultiDefines.PlayerStatus type)
    {
		// With no actions recorded, nothing can match, so the first add always starts a new
		// record.
		if (GetActionCount() <= 0)
        {
            return false;
        }

        return (m_ActionHistory[m_CurrentHeadPos] == (byte)type);
    }

    /// <summary>
    /// アクション履歴追加(基底)
    /// </summary>
    public void AddActionOnly(MultiDefines.PlayerStatus type)
    {
        // アクションカウント更新
        m_CurrentHeadPos = m_ActionHistory.Count;
        // The head moves to the new record's type byte, so later parameters attach to this record.
        // After Reset and AddWaitAction, the list is [1, Wait, 0].
        m_ActionHistory.Add((byte)type);
        m_ActionHistory.Add((byte)0);
        CountAction();
    }

    /// <summary>
    /// 待機アクションを追加
    /// </summary>
    public void AddWaitAction()
    {
        // Repeated waits collapse into one record, so only a change of type adds an entry.
        if (EqualsCurrentAction(MultiDefines.PlayerStatus.Wait) == false)
        {
            AddActionOnly(MultiDefines.PlayerStatus.Wait);
        }
    }

    /// <summary>
    /// 攻撃アクションを追加
    /// </summary>
    public void AddBattleAction(bool isDeath)
    {
        // isDeath picks CombatAction, otherwise TapAction. Alternating values start a new record
        // each time, while repeats of either one merge into the current record.
        MultiDefines.PlayerStatus type = isDeath ? MultiDefines.PlayerStatus.CombatAction : MultiDefines.PlayerStatus.TapAction;
        if (EqualsCurrentAction(type) == false)
        {
            AddActionOnly(type);
        }
    }

    /// <summary>
    /// 移動アクションを追加
    /// </summary>
    public void AddMoveAction()
    {
        if (EqualsCurrentAction(MultiDefines.PlayerStatus.Moving) == false)
        {
            AddActionOnly(MultiDefines.PlayerStatus.Moving);
        }
    }

    /// <summary>
    /// 移動アクションを追加
    /// </summary>
    public void AddMoveAction(byte moveType)
    {
        // Each call adds one parameter to the current Moving record. From [1, Wait, 0],
        // AddMoveAction(5) gives [2, Wait, 0, Moving, 1, 5], and then AddMoveAction(7) gives [2,
        // Wait, 0, Moving, 2, 5, 7].
        if (EqualsCurrentAction(MultiDefines.PlayerStatus.Moving) == false)
        {
            AddActionOnly(MultiDefines.PlayerStatus.Moving);
        }

        // 現在アクション数を更新
        AddActionParam(moveType);
        CountActionParam();
    }

    /// <summary>
    /// 実データを取得
    /// </summary>
    public byte[] GetDataArray()
    {
        // Returns a new array, so later adds do not change a copy already taken.
        return m_ActionHistory.ToArray();
    }

    /// <summary>
    /// アクション数を取得する(static)
    /// </summary>
    public static int GetActionCount(byte[] dataArray)
    {
        // An empty array reports 0 actions.
        if (dataArray.Length < 1)
        {
            return 0;
        }

        return dataArray[ACTION_NUM_INDEX];
    }

    /// <summary>
    /// アクション情報を取得
    /// </summary>
    public static void GetActionInfo(byte[] dataArray, int index, out byte actionType, out byte paramNum)
    {
        int actionCount = GetActionCount(dataArray);
        int length      = dataArray.Length;
        int pos         = DATA_START_INDEX;
        int i;

        actionType = (byte)0;
        paramNum   = (byte)0;

        // アクション履歴の数だけループして、
        for (i = 0; i < actionCount && pos < (length - 1); i++)
        {
            // Records are skipped by adding 2 plus their parameter count. On [2, Wait, 0, Moving,
            // 2, 5, 7], index 1 skips from position 1 to 3 and reports Moving with 2 parameters.
            // An index that is never reached leaves both outputs at 0.
            byte paramCount = dataArray[pos + 1];

            // 目的のアクション情報なら情報を書き込んで終了
            if (i == index)
            {
                actionType = dataArray[pos];
                paramNum   = paramCount;
                break;
            }

            pos += (2 + paramCount);
        }
    }

    /// <summary>
    /// アクションパラメータを取得する
    /// </summary>
    public static byte GetActionParam(byte[] dataArray, int index, int paramIndex)
    {
        int actionCount = GetActionCount(dataArray);
        int length      = dataArray.Length;
        int pos         = DATA_START_INDEX;
        int i;

        byte ret = (byte)0;

        // アクション履歴の数だけループして、
        for (i = 0; i < actionCount && pos < (length - 1); i++)
        {
            int paramCount = dataArray[pos + 1];

            // 目的のアクション情報なら情報を書き込んで終了
            if (i == index)
            {
                // A parameter index past the record's count logs an error and returns 0.
                if (paramIndex >= paramCount)
                {
                    Debug.LogError(">>>> ParamIndex is overflow. (pramNum, paramIndex)=(" + paramCount + "," + paramIndex + ")");
                    break;
                }

                if (dataArray[pos + 0] != (byte)MultiDefines.PlayerStatus.Undefined)
                {
                    // Parameters start two bytes after the type byte, so on the example array
                    // index 1, parameter 1 reads position 3 + 2 + 1 = 6, which holds 7.
                    ret = dataArray[pos + 2 + paramIndex];
                }
                else
                {
                    Debug.LogError(">>>> DataArray broken. pos=" + pos + " is Unmdefined.");
                }

                break;
            }

            pos += (2 + paramCount);
        }

        return ret;
    }

}
