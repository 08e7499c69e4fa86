namespace CommunicationRTD
{
	/// <summary>
	/// Turns the server's codes into the client's enums: attribute (1 none, 2 fire, 3 water,
	/// 4 holy, 5 dark), style (1 knight, 2 lancer, 3 archer, 4 wizard) and an enemy's book symbol.
	/// </summary>
	public static class ConvertServerToClient
	{
		/// <summary>
		/// Server attribute to client attribute; 0, 1 (none) and unknown codes give NONE, so the
		/// result always indexes a 5-slot per-attribute table.
		/// </summary>
		public static PlayerUnitData.UnitAttribute ConvertAttribute( int attribute )
		{
			switch( attribute )
			{
			case 2:	return PlayerUnitData.UnitAttribute.FIRE;	// 炎
			case 3:	return PlayerUnitData.UnitAttribute.WATER;	// 水
			case 4:	return PlayerUnitData.UnitAttribute.LIGHT;	// 聖
			case 5:	return PlayerUnitData.UnitAttribute.DARK;	// 闇
			default:return PlayerUnitData.UnitAttribute.NONE;	// 無・なし
			}
		}

		/// <summary>
		/// Server style to client class; any other code (a skill for every class) gives ALL.
		/// </summary>
		public static PlayerUnitData.Class ConvertStyleToClass( int style )
		{
			switch( style )
			{
			case 1:	return PlayerUnitData.Class.KNIGHT;
			case 2:	return PlayerUnitData.Class.LANCER;
			case 3:	return PlayerUnitData.Class.ARCHER;
			case 4:	return PlayerUnitData.Class.WIZARD;
			default:return PlayerUnitData.Class.ALL;
			}
		}

		/// <summary>
		/// Book colour number of a unit enemy's symbol (the N of its "ms00_book_el_0N" model):
		/// symbol 0, which keeps it out of the book, and anything below give UnitColor.NONE; a book
		/// symbol is its own colour number.
		/// </summary>
		public static int UnitEnemySymbolToBookColor( int symbol )
		{
			if( symbol <= 0 ){
				return (int)UnitColor.NONE;
			}
			return symbol;
		}
	}
}
