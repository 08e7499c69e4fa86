/*
 * Lists three room-member statuses, numbered 0 to 2 in declaration order.
 */
using UnityEngine;
using UIRoomMember;

namespace UIRoomMember
{
    public enum eStatus
    {
        MOVE,
        BATTLE,
        BOSS_BATTLE,
    }
}
