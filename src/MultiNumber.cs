/*
 * Shows an integer on a row of digit sprites: SetNumber walks the sprites from the lowest digit,
 * takes v % 10 for each, divides v by 10, and picks the glyph by writing the digit into the
 * sprite's Offset.x.
 */
using UnityEngine;

//----------------------------------------------------
//! マルチスプライト数字管理クラス.
//! 複数桁の数字を表現する為のクラス
//----------------------------------------------------
public class MultiNumber : MonoBehaviour
{
	public int		value = 0;		// 数値
	public UIAlignedSprite[ ]	sprites;	// アライン済矩形オブジェ配列.小さい桁から配置
	public bool		zeroFill = false;	// 0埋めを行うならtrue.初期値は空白
	public UILabel m_RankText;	// 順位を表示している文字

	//-------------------------------------------------
	//! 数値設定
	//-------------------------------------------------
	public void SetNumber( int v )
	{
		value = v;
		int e = 0;
		Vector2 uv = Vector2.zero;
		// Digits beyond the sprite count are dropped: 12345 on four sprites shows 2345. A value of
		// 0 without zeroFill hides every sprite.
		for( int i = 0; i < sprites.Length; ++i )
		{
			uv = sprites[ i ].Offset;
			e = v % 10;
			// Without zeroFill only the zeros above the highest digit are hidden: 105 on four
			// sprites shows blank, 1, 0, 5.
			if( zeroFill || v > 0 )
				sprites[ i ].enabled = true;
			else
				sprites[ i ].enabled = false;
				
			uv.x = e;
			sprites[ i ].Offset = uv;
			v = v / 10;
		}
	}
	public void SetNumberEnable( bool enable )
	{
		if( sprites != null )
		{
			for( int i = 0; i < sprites.Length; ++i )
			{
				if( sprites[ i ] == null )
					continue;
				sprites[ i ].enabled = enable;
			}
		}
	}
	
	public void SetRankTextEnable( bool enable )
	{
		if( m_RankText != null )
			m_RankText.enabled = enable;
	}
}
