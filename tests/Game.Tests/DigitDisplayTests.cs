using UnityEngine;
using Xunit;

public class DigitDisplayTests : EngineTest
{
	static UIAlignedSprite[] Digits(GameObject parent, int n)
	{
		UIAlignedSprite[] s = new UIAlignedSprite[n];
		for (int i = 0; i < n; i++)
		{
			GameObject d = new GameObject("digit" + i);
			d.transform.parent = parent.transform;
			s[i] = d.AddComponent<UIAlignedSprite>();
		}
		return s;
	}

	[Fact]
	public void StaticCounterShowsItsDigitsOnTheNextFrameAndCentresThem()
	{
		UICounterStatic counter = Make<UICounterStatic>("counter");
		counter.NumberSprites = Digits(counter.gameObject, 4);
		counter.FillZero = false;
		counter.Center = true;
		counter.SpriteWidth = 10f;
		counter.Counter = 305;
		Engine.Step();
		Assert.Equal(new[] { 5f, 10f, 7f }, new[] { counter.NumberSprites[0].Offset.y, counter.NumberSprites[1].Offset.y, counter.NumberSprites[2].Offset.y });
		Assert.False(counter.NumberSprites[3].enabled);
		Assert.Equal(3, counter.Figure);
		Assert.Equal(new[] { 10f, 0f, -10f, -20f }, System.Array.ConvertAll(counter.NumberSprites, s => s.transform.localPosition.x));
	}

}
