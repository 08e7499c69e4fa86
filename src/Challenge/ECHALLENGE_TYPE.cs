/*
 * Challenge condition kinds grouped by tens: soul, unit filters, targets, restrictions and skill
 * limits.
 */
namespace Challenge{
	public enum ECHALLENGE_TYPE {	// csvと同じ値を設定してあります
		//チャレンジ-------------------------
		SOUL		= 10	,
		UNIT_ID		= 20	,
		UNIT_RARITY		,// 21
		UNIT_CLASS		,// 22
		UNIT_ELEMENT	,// 23
		WANTED		= 30	,
		DEFEAT		= 31	,
		NO_CONTINUE	= 40	,
		NO_DAMAGE		,// 41
		NO_SKILL		,// 42
		NO_ATTACK		,// 43
		LIMIT_A_SKILL	= 50	,
	};
}
