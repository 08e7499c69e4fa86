/// <summary>
/// Enemy kinds that restrict what the party does on a cell: a girl, an inn or the my-page gate is
/// met, not fought, so such a cell never counts as holding an enemy.
/// </summary>
public static class RestrictionInput
{
	/// <summary>An enemy kind (EnemyData.Type) that compares with the plain number.</summary>
	public struct EnemyType
	{
		// These kinds come after every kind of EnemyData.ENEMY_TYPE.
		public static readonly EnemyType ENEMY_TYPE_GIRL	= 100;
		public static readonly EnemyType ENEMY_TYPE_INN		= 101;
		public static readonly EnemyType ENEMY_TYPE_MYPAGE	= 102;

		private int m_Value;

		public static implicit operator EnemyType( int value )
		{
			EnemyType type;
			type.m_Value = value;
			return type;
		}

		public static bool operator ==( EnemyType a, EnemyType b )
		{
			return a.m_Value == b.m_Value;
		}

		public static bool operator !=( EnemyType a, EnemyType b )
		{
			return a.m_Value != b.m_Value;
		}

		public override bool Equals( object obj )
		{
			return ( obj is EnemyType ) && ( (EnemyType)obj ).m_Value == m_Value;
		}

		public override int GetHashCode()
		{
			return m_Value;
		}
	}
}
