/*
 * Shows Counter on a fixed row of digit sprites, picking each digit through the sprite's Offset.y.
 * Update redraws only when Counter differs from lastCounter. The sprites are repositioned only
 * when the number of shown digits changes.
 */
using UnityEngine;

public class UICounterStatic : MonoBehaviour
{
	public int Counter;

	public int  lastCounter;

	/// <summary>
	/// When false, leading zeros are hidden and Figure shrinks to the digits used.
	/// </summary>
	public bool FillZero = true;

	public bool Center;

	public int Figure;

	public float SpriteWidth;

	public string ObjectName;

	public UIAlignedSprite[] NumberSprites;

	void Update()
	{
		UpdateSprite();
	}

	void OnDestroy()
	{
		ObjectName = null;

		if(null != NumberSprites)
		{
			for(int i=0; i<NumberSprites.Length; ++i)
			{
				NumberSprites[i] = null;
			}
		}
	}

	public virtual void UpdateSprite()
	{
		int Old = Figure;
				
		// lastCounter caches the drawn value. Setting it to a value Counter can't equal forces a
		// redraw.
		if( lastCounter == Counter)
		{
			return;
		}

		int allCnt = NumberSprites.Length;

		// 桁数の取得
		Figure = allCnt;

		//数値を出力
		int counter = Counter;
		var sp_offset = new Vector2(0, 0);
		int i = 0;
		for(; i < allCnt; ++i)
		{
			// Element 0 is the ones digit, and offset y is 10 minus the digit. Example: 305 with
			// four sprites and FillZero false sets offsets 5, 10, 7, stops at Figure 3, then
			// disables sprite 3.
			sp_offset.y = 10 - counter % 10;
			if(null != NumberSprites)
			{
				if(null != NumberSprites[i])
				{
					NumberSprites[i].Offset = sp_offset;
					NumberSprites[i].enabled = true;
				}
			}

			counter /= 10;
			if(counter == 0 && false == FillZero)
			{
				Figure = i + 1;
				break;
			}
		}
		// Steps past the last drawn digit. With FillZero true the loop already ran to the end, so
		// nothing is disabled.
		++i;
		for(; i < allCnt; ++i)
		{
			NumberSprites[i].enabled = false;
		}
		lastCounter  = Counter;
		
		if(Old != Figure)
		{
			Centering();
		}
	}

	public void SetColor(Color color)
	{
		for(int i = NumberSprites.Length, j = 0; j < i; j++)
		{
			NumberSprites[j].color = color;
		}
	}

	public void Hide()
	{
		for(int i = NumberSprites.Length, j = 0; j < i; j++)
		{
			NumberSprites[j].enabled = false;
		}
	}

	public void Centering()
	{
        // Example: Figure 3, SpriteWidth 20 and Center true start at 20, placing ones, tens and
        // hundreds at x 20, 0, -20. Without Center, the ones digit sits at -10 and the rest extend
        // left.
        float StartOffsetX = 0.5f * SpriteWidth * (Center ? Figure - 1 : -1);

		if(null != NumberSprites)
		{
			for(int i = NumberSprites.Length, j = 0; j < i; j++)
			{
				if(null != NumberSprites[j])
				{
					Vector3 pos = NumberSprites[j].gameObject.transform.localPosition;
					pos.x = StartOffsetX;
					NumberSprites[j].gameObject.transform.localPosition = pos;
					StartOffsetX -= SpriteWidth;
				}
			}
		}
	}
}
