/*
 * Enumerates the main-menu screens and sub-modes as one flat list; no member sets a value, so each
 * takes its declaration position starting at zero, and MAX ends up as the count of screens.
 */
using UnityEngine;
using WorldMap;

namespace UIMainMenu
{
    public enum MENU_MODE
    {
        /// <summary>
        /// Value 0; because numbering is positional, inserting a member anywhere shifts every later
        /// value, e.g. SELECT_AREA_SPECIAL is 75 and MAX is 85.
        /// </summary>
        SELECT_AREA,
        SELECT_AREA_EVENT,
        SELECT_QUEST,
        SELECT_HELPER,
        QUEST_CONFIRM,

        UNIT_MENU,

        UNIT_PARTY,
        UNIT_PARTY_LIST,

        UNIT_UNION_BASE,
        UNIT_UNION,
        UNIT_UNION_LIST,

        UNIT_EVO_BASE,
        UNIT_EVO,
        UNIT_EVO_LIST,

        UNIT_SPCOMP_BASE,
        UNIT_SPCOMP,
        UNIT_SPCOMP_LIST,

        UNIT_SELL,

        UNIT_VIEW,
        UNIT_DETAIL,

        UNIT_ACCESSORY_MENU,
        UNIT_ACCESSORY_CONVERT,
        UNIT_ACCESSORY_EQUIP_BASE,
        UNIT_ACCESSORY_EQUIP,
        UNIT_ACCESSORY_VIEW,


        SHOP_MENU,
        SHOP_QUARTZ,
        SHOP_AP,
        SHOP_SLOT_PLUS,
        SHOP_FRIEND_PLUS,
        SHOP_ACCESSORY_SLOT_PLUS,

        GACHA_MENU,
        GACHA_NORMAL,
        GACHA_RARE,


        FRIEND_MENU,
        FRIEND_LIST,
        FRIEND_LIST_SELECT_PRESENT,
        FRIEND_APPLY,
        FRIEND_INVITE,

        ETC_MENU,
        ETC_PRESENT,
        ETC_UNIT_LIBRARY,
        ETC_UPDATE_INFO,
        ETC_OPTION,
        ETC_SUPPORT,
        ETC_THANKS,
        ETC_CREDIT,

        DOWNLOAD,
        BACK,
        FRIEND_POST,

        QUEST_RESULT,
        FRIEND_SEARCH,
        LOGIN,

        UNIT_OVER,

        FRIEND_REQUEST,
        ETC_INFORMATION_SITE,


        ETC_HELP_MENU,
        ETC_HELP_UNION,
        ETC_HELP_UNIT,
        ETC_HELP_OTHER,
        ETC_HELP_QUEST,
        ETC_HELP_RULE,
        ETC_DATA_TRANCE_MENU,
        ETC_DATA_TRANCE_PASS,
        ETC_DATA_TRANCE_ENTER,

        UNIT_DETAIL_IPHONE_5,
        QUEST_CONFIRM_6,

        EXTRA_PARTY_LIST,

        ETC_CHANGE_NAME,
        ETC_GOOGLE_PLUS_MENU,

        ETC_MULTIPLAY_MENU,
        ETC_MULTIPLAY_CREATE,
        ETC_MULTIPLAY_SEARCH,
        ETC_MULTIPLAY_PARTY,
        ETC_MULTIPLAY_ROOM,

        /// <summary>
        /// Declared apart from the SELECT_AREA (0) to QUEST_CONFIRM (4) block, so a numeric range
        /// test over that block does not include this value, 75.
        /// </summary>
        SELECT_AREA_SPECIAL,

        /// <summary>
        /// Likewise sits outside the GACHA_MENU (31) to GACHA_RARE (33) block, at 76; GACHA_COMMON
        /// comes later at 80.
        /// </summary>
        GACHA_NORMAL_10,

        ETC_LICENSE,

        WORLD_MAP,
        FIELD_MAP,

        GACHA_COMMON,

        /// <summary>
        /// The four MULTI_ members take 81 to 84, the last values before MAX.
        /// </summary>
        MULTI_INTRO,
        MULTI_FIELD_MAP,
        MULTI_QUEST_SELECT,
        MULTI_ROOM_SELECT,

        /// <summary>
        /// Counts the modes and is no screen; ChangeMenu takes it as "no mode chosen" and goes to
        /// WORLD_MAP.
        /// </summary>
        MAX,
    }

}
