/// <summary>
/// Small helpers for game logic.
/// </summary>
public static class GameUtility
{
	/// <summary>
	/// Shuffles the first length entries of array by swapCount random swaps of two entries; the
	/// entries past length stay where they are.
	/// </summary>
	public static void ShuffleArrayRandom<T>( ref T[] array, int length, int swapCount )
	{
		if( array == null )
		{
			return;
		}
		if( length > array.Length )
		{
			length = array.Length;
		}
		if( length < 2 )
		{
			return;
		}

		for( int i = 0; i < swapCount; ++i )
		{
			int a = UnityEngine.Random.Range( 0, length );
			int b = UnityEngine.Random.Range( 0, length );
			T tmp		= array[a];
			array[a]	= array[b];
			array[b]	= tmp;
		}
	}
}
