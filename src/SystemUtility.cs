using UnityEngine;

/// <summary>
/// Screen and layout helpers: tells a tall (iPhone 5 style, 640x1136) display from the 640x960
/// layout the screens are made for, moves and stretches transforms along y for it, and lays
/// textures out in an atlas.
/// </summary>
public static class SystemUtility
{
	// iPhone5の画面の縦横比(1136 / 640)
	private const float	TALL_DISPLAY_ASPECT		= 1136.0f / 640.0f;

	// アトラスに並べるテクスチャの間隔(ピクセル)
	private const int	PACK_PADDING			= 2;

	/// <summary>
	/// 縦長(iPhone5以降)の画面かどうか。縦横比が1136:640以上なら縦長。
	/// </summary>
	public static bool is_iPhone5_Display()
	{
		int width	= Mathf.Min( Screen.width, Screen.height );
		int height	= Mathf.Max( Screen.width, Screen.height );
		if( width <= 0 )
		{
			return false;
		}
		return (float)height / (float)width >= TALL_DISPLAY_ASPECT - 0.01f;
	}

	/// <summary>ローカル座標のyをmoveだけ動かす</summary>
	public static void MovePos_Y( Transform trans, float move )
	{
		if( trans == null )
		{
			return;
		}
		Vector3 pos = trans.localPosition;
		pos.y += move;
		trans.localPosition = pos;
	}

	/// <summary>ローカル座標のyをyにする</summary>
	public static void SetPos_Y( Transform trans, float y )
	{
		if( trans == null )
		{
			return;
		}
		Vector3 pos = trans.localPosition;
		pos.y = y;
		trans.localPosition = pos;
	}

	/// <summary>ローカルスケールのyをyにする</summary>
	public static void SetScal_Y( Transform trans, float y )
	{
		if( trans == null )
		{
			return;
		}
		Vector3 scale = trans.localScale;
		scale.y = y;
		trans.localScale = scale;
	}

	/// <summary>
	/// Lays textures out in rows in atlas, left to right from the bottom, and writes each one's
	/// place to rects in UV units (0 to 1, origin bottom left). When they don't all fit at full
	/// size every texture is halved until they do, as the engine's texture packing does. rects
	/// gets one entry per texture, up to its length.
	/// </summary>
	public static void TexturePacked( ref Rect[] rects, ref Texture2D atlas, Texture2D[] textures )
	{
		if( atlas == null || textures == null )
		{
			return;
		}
		if( rects == null )
		{
			rects = new Rect[textures.Length];
		}

		int atlasWidth	= atlas.width;
		int atlasHeight	= atlas.height;
		if( atlasWidth <= 0 || atlasHeight <= 0 )
		{
			return;
		}

		float scale = 1.0f;
		while( !PackRows( rects, textures, atlasWidth, atlasHeight, scale ) )
		{
			scale *= 0.5f;
			if( scale < 1.0f / 1024.0f )
			{
				break;
			}
		}
	}

	// 指定の拡大率で行ごとに並べる。収まらなければfalse。
	private static bool PackRows( Rect[] rects, Texture2D[] textures, int atlasWidth, int atlasHeight, float scale )
	{
		int x		= 0;
		int y		= 0;
		int rowHeight	= 0;
		int count	= Mathf.Min( rects.Length, textures.Length );

		for( int i = 0; i < count; ++i )
		{
			int w = 0;
			int h = 0;
			if( textures[i] != null )
			{
				w = Mathf.Max( 1, (int)( textures[i].width * scale ) );
				h = Mathf.Max( 1, (int)( textures[i].height * scale ) );
			}
			if( w > atlasWidth || h > atlasHeight )
			{
				return false;
			}

			// 行に入らなければ次の行へ
			if( x + w > atlasWidth )
			{
				x = 0;
				y += rowHeight + PACK_PADDING;
				rowHeight = 0;
			}
			if( y + h > atlasHeight )
			{
				return false;
			}

			rects[i] = new Rect( (float)x / atlasWidth, (float)y / atlasHeight, (float)w / atlasWidth, (float)h / atlasHeight );

			x += w + PACK_PADDING;
			rowHeight = Mathf.Max( rowHeight, h );
		}
		return true;
	}
}
