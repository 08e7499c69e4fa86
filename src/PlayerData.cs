/// <summary>
/// プレイヤーデータ
/// </summary>
public static class PlayerData
{
	// トルマリン
	private static int	Money			= 0;
	
	public static int	ContinueCount	= 0;
	
	// ミスリル
	private static int	SpEventPoint	= 0;
	
	// エーテル値
	private static int	Exp				= 0;

	// 称号についている経験値
	public static int[] AttributeExp	= new int[ 5 ];

	/// <summary>
	/// 所持金を加算する
	/// </summary>
	/// <param name="money">加算する金額</param>
	public static void AddMoney(int money)
	{
		// Only the upper bound is enforced; a sum past int.MaxValue wraps negative before this
		// check runs.
		Money	+= money;
		if(Money >= 999999)
		{
			Money	= 999999;
		}
	}
	
	/// <summary>
	/// 所持金を減算する
	/// </summary>
	/// <param name="money">減算する金額</param>
	public static void SubMoney(int money)
	{
		// No floor here, so subtracting more than is held leaves a negative balance.
		Money	-= money;
	}

	/// <summary>
	/// 所持金を初期化する
	/// </summary>
	public static void InitMoney()
	{
		Money	= 0;
	}
	
	/// <summary>
	/// 所持金を取得する
	/// </summary>
	/// <returns>所持金</returns>
	public static int GetMoney()
	{
		return	Money;
	}
	
	/// <summary>
	/// SP_EVENT_POINTを加算する
	/// </summary>
	public static void AddEventPoint(int point)
	{
		SpEventPoint	+= point;
		// Capped at 999; there is no lower bound, so a negative point can push it below zero.
		if(SpEventPoint >= 999)
		{
			SpEventPoint	= 999;
		}
	}

	
	/// <summary>
	/// SP_EVENT_POINTを取得する
	/// </summary>
	/// <returns>point</returns>
	public static int GetEventPoint()
	{
		return SpEventPoint;
	}
	
	/// <summary>
	/// 称号ごとの経験値を加算する
	/// </summary>
	public static void AddAttributeExp(int attribute, int exp)
	{
		// Out-of-range categories are silently ignored here, unlike GetAttributeExp which indexes
		// without checking.
		if(attribute < 0 || attribute >= AttributeExp.Length)
		{
			return;
		}
		AttributeExp[attribute]	+= exp;
		if(AttributeExp[attribute] >= 999999)
		{
			AttributeExp[attribute]	= 999999;
		}
	}

	/// <summary>
	/// 称号ごとの経験値を取得する
	/// </summary>
	public static int GetAttributeExp(int attribute)
	{
		return AttributeExp[attribute];
	}
	
	/// <summary>
	/// エーテル値を加算する
	/// </summary>
	/// <param name="exp">加算するエーテル値</param>
	public static void AddUnitExp(int exp)
	{
		Exp	+= exp;
		if(Exp >= 999999)
		{
			Exp	= 999999;
		}
	}
	
	/// <summary>
	/// エーテル値を減算する
	/// </summary>
	/// <param name="exp">エーテル値</param>
	public static void SubUnitExp(int exp)
	{
		Exp	-= exp;
	}
	
	/// <summary>
	/// エーテル値を取得する
	/// </summary>
	/// <returns>エーテル値</returns>
	public static int GetUnitExp()
	{
		return	Exp;
	}
	
	/// <summary>
	/// Resets every field including ContinueCount and the per-category experience; EndInit clears
	/// only money and event points.
	/// </summary>
	public static void StartInit()
	{
		Money			= 0;

		ContinueCount	= 0;
		
		SpEventPoint	= 0;
		
		Exp				= 0;

		for(int i = 0; i < AttributeExp.Length; ++i)
		{
			AttributeExp[i]	= 0;
		}
	}
	
	public static void EndInit()
	{
		Money			= 0;
		SpEventPoint 	= 0;
	}
}
