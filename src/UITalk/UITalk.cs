/*
 * Declares the enums for talk scenes: display frequency, speaker emotion, icon motion and side,
 * and the triggering condition.
 */
using UIMainMenu;
using UnityEngine;
using UITalk;

namespace UITalk
{
    public enum eDisplayType
    {
        ONE_TIME,
        ALWAYS,
        ALWAYS_OPTION,
        MAX,
    }

    public enum eEmotionType
    {
        NONE,
        ANGER,
        JOY,
        QUESTION,
        SILENCE,
        SORROW,
        SURPRISE,
        MAX,
        /// <summary>
        /// The number of emotion types, the same value as MAX.
        /// </summary>
        NUM = MAX,
    }

    public enum eIconAction
    {
        Undefined,
        FrameIn,
        FrameOut,
        Max,
        /// <summary>
        /// StartId and LastId alias FrameIn (1) and FrameOut (2), so a loop from StartId to LastId
        /// skips Undefined (0).
        /// </summary>
        StartId = FrameIn,
        LastId = FrameOut,
    }

    public enum eIconPos
    {
        Undefined,
        Left,
        Right,
        Max,
        StartId = Left,
        LastId = Right,
    }

    public enum eTalkCondition
    {
        /// <summary>
        /// Numbering starts at 1, so 0 matches no condition.
        /// </summary>
        QUEST_CLEAR = 1,
        QUEST_START,
        QUEST_BOSS,
        TUTORIAL,
        AREA_SELECTED,
        MAPEVENT,
        WORLD_MAP,
        FIELD_MAP,
    }
}
