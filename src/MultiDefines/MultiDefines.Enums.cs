namespace MultiDefines
{
	/// <summary>
	/// What a player in a multiplayer quest is doing. Stored as one byte in the action history
	/// (PlayerActionHistroy), so the values must stay below 256 and keep their order.
	/// </summary>
	public enum PlayerStatus
	{
		Undefined = 0,		// 未定義 (履歴が壊れている)
		Wait,				// 待機
		Moving,				// 移動中
		Battle,				// シングルバトル中
		MultiBattle,		// マルチバトル中
		WaitMultiBattle,	// マルチバトル待ち
		TapAction,			// 攻撃 (敵は生きている)
		CombatAction,		// 攻撃 (敵を倒した)
	}

	/// <summary>
	/// Whether a player in the room takes part in the quest yet.
	/// </summary>
	public enum PlayerGameState
	{
		Normal = 0,			// クエスト参加中
		WaitingToJoin,		// 参加待ち
	}

	/// <summary>
	/// What dealt damage sent to the other players with the enemy damage sync.
	/// </summary>
	public enum DamageType
	{
		PartyAttack = 0,	// パーティの攻撃
	}

	/// <summary>
	/// A signal the host sends to the guests (or back). Nothing sends one yet.
	/// </summary>
	public enum MultiSignal
	{
		NONE = 0,
	}
}
