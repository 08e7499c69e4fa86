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

	[Fact]
	public void MultiNumberPicksEachDigitsColumnAndHidesLeadingZerosWithoutZeroFill()
	{
		MultiNumber number = Make<MultiNumber>("rank");
		number.sprites = Digits(number.gameObject, 4);
		number.SetNumber(105);
		Assert.Equal(new[] { 5f, 0f, 1f, 0f }, System.Array.ConvertAll(number.sprites, s => s.Offset.x));
		Assert.Equal(new[] { true, true, true, false }, System.Array.ConvertAll(number.sprites, s => s.enabled));
		number.zeroFill = true;
		number.SetNumber(105);
		Assert.All(number.sprites, s => Assert.True(s.enabled));
	}

	[Fact]
	public void ComboRatingChoosesTheSpriteByThresholdAndSizesIt()
	{
		GameObject go = new GameObject("combo");
		UISprite sprite = new GameObject("eval").AddComponent<UISprite>();
		UIAtlas atlas = new GameObject("atlas").AddComponent<UIAtlas>();
		foreach (string n in new[] { "evaluation_01", "evaluation_02", "evaluation_03" })
			atlas.spriteList.Add(new UIAtlas.Sprite { name = n, outer = new Rect(0, 0, 100 + n.Length, 40) });
		atlas.spriteList[2].outer = new Rect(0, 0, 128, 64);
		sprite.atlas = atlas;
		sprite.spriteName = "";
		UIComboEval eval = go.AddComponent<UIComboEval>();
		typeof(UIComboEval).GetField("m_EvalSprt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(eval, sprite);
		eval.SetComboNum(4);
		Assert.Equal("evaluation_01", sprite.spriteName);
		eval.SetComboNum(6);
		Assert.Equal("evaluation_02", sprite.spriteName);
		eval.SetComboNum(7);
		Assert.Equal("evaluation_03", sprite.spriteName);
		Assert.Equal(new Vector3(128, 64, 1), sprite.transform.localScale);
	}
}
