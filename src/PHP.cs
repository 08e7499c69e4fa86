/// <summary>
/// The game server's API paths, one per request kind. ComManager puts them after the server's
/// host (ComManager.HostName) to make each request's address.
/// </summary>
public static class PHP
{
	// ユーザー
	public const string ADRS_CREATE_USER					= "/rtd/create_user.php";
	/// <summary>
	/// Each path carries its own leading slash and the shared "/rtd/" directory, so the host it
	/// follows needs neither; a new path should keep the same form.
	/// </summary>
	public const string ADRS_AUTH_USER						= "/rtd/auth_user.php";
	public const string ADRS_LOGIN							= "/rtd/login.php";
	public const string ADRS_CHANGE_USER_NAME				= "/rtd/change_user_name.php";
	public const string ADRS_MAKE_PASSWORD					= "/rtd/make_password.php";
	public const string ADRS_MOVE_SAVE_DATA					= "/rtd/move_save_data.php";
	public const string ADRS_NOTIFY_TUTORIAL_PROGRESS		= "/rtd/notify_tutorial_progress.php";

	// マスター
	public const string ADRS_GET_MASTER						= "/rtd/get_master.php";
	public const string ADRS_GET_LEVEL_DATA_MASTER			= "/rtd/get_level_data_master.php";

	// ユニット
	public const string ADRS_GET_UNITS						= "/rtd/get_units.php";
	public const string ADRS_ENTRY_TUTORIAL_UNIT			= "/rtd/entry_tutorial_unit.php";
	public const string ADRS_SAVE_UNIT_FAVORITE_FLAGS		= "/rtd/save_unit_favorite_flags.php";
	public const string ADRS_GET_UNIT_COLLECTION_FLAGS		= "/rtd/get_unit_collection_flags.php";

	// フレンド
	public const string ADRS_GET_FRIENDS					= "/rtd/get_friends.php";
	public const string ADRS_SEARCH_FRIEND					= "/rtd/search_friend.php";
	public const string ADRS_SEND_FRIEND_REQUEST			= "/rtd/send_friend_request.php";

	// プレゼント・報酬
	public const string ADRS_GET_PRESENTS					= "/rtd/get_presents.php";
	public const string ADRS_POST_REVIEW_PRESENT			= "/rtd/post_review_present.php";
	public const string ADRS_POST_QUEST_CHALLENGE_REWARD	= "/rtd/post_quest_challenge_reward.php";
	public const string ADRS_GET_MAP_EVENT_REWARD			= "/rtd/get_map_event_reward.php";

	// クエスト
	public const string ADRS_ORDER_QUEST					= "/rtd/order_quest.php";
	/// <summary>
	/// The script name has a "3" that the constant's name does not; callers use only the constant,
	/// so requests to clear a quest go to clear_quest3.php.
	/// </summary>
	public const string ADRS_CLEAR_QUEST					= "/rtd/clear_quest3.php";
	public const string ADRS_SAVE_QUEST_NEW_FLAGS			= "/rtd/save_quest_new_flags.php";
	public const string ADRS_QUEST_AREA_NEW_FLAG			= "/rtd/quest_area_new_flag.php";
	public const string ADRS_QUEST_FIELD_NEW_FLAG			= "/rtd/quest_field_new_flag.php";
	/// <summary>
	/// This path is grouped with the quest paths although it concerns multiplay; the grouping
	/// comments only sort the list and change nothing in any request.
	/// </summary>
	public const string ADRS_CHECK_MULTIPLAY_MAINTENANCE	= "/rtd/check_multiplay_maintenance.php";

	// ショップ
	public const string ADRS_BUY_ACTION_POINT				= "/rtd/buy_action_point.php";
	/// <summary>
	/// This path is also sorted under the shop paths; the order and grouping of these constants
	/// have no effect on the requests.
	/// </summary>
	public const string ADRS_CONTINUE_QUEST					= "/rtd/continue_quest.php";
	public const string ADRS_BUY_MAX_FRIEND					= "/rtd/buy_max_friend.php";
	public const string ADRS_BUY_MAX_ACCESSORY				= "/rtd/buy_max_accessory.php";
	public const string ADRS_GET_PRODUCT_LIST				= "/rtd/get_product_list.php";
	/// <summary>
	/// The two billing paths and the cancel path after them name separate scripts, so each is its
	/// own request to the server.
	/// </summary>
	public const string ADRS_GOOGLE_PLAY_BILL_BEGIN			= "/rtd/google_play_bill_begin.php";
	public const string ADRS_GOOGLE_PLAY_BILL_POINT			= "/rtd/google_play_bill_point.php";
	public const string ADRS_PURCHASE_CANCEL				= "/rtd/purchase_cancel.php";

	// 宵白の樹
	public const string ADRS_TREE_LOGIN						= "/rtd/tree_login.php";
	public const string ADRS_TREE_GET_NUTS					= "/rtd/tree_get_nuts.php";
	public const string ADRS_TREE_LEVELUP					= "/rtd/tree_levelup.php";
	public const string ADRS_TREE_ADD_SPIRITS				= "/rtd/tree_add_spirits.php";
	public const string ADRS_TREE_CONVERT_SPIRITS			= "/rtd/tree_convert_spirits.php";
	public const string ADRS_TREE_SPIRITS_COMMAND			= "/rtd/tree_spirits_command.php";
	/// <summary>
	/// Because every path is const, its value is copied into the code that uses it when that code
	/// is compiled, so a change here reaches that code only once it is rebuilt.
	/// </summary>
	public const string ADRS_TREE_SPIRITS_DEAD				= "/rtd/tree_spirits_dead.php";
}
