// Stand-in for NGUI's tweens: IgnoreTimeScale, UITweener, TweenAlpha and TweenColor. A tween runs
// its factor from 0 to 1 over its duration, one frame at a time, applies the value to the widget
// (or panel) on its object, and in Once style reaches its end value, disables itself and reports
// (onFinished, then callWhenFinished sent to eventReceiver). Nothing is drawn.
using System;
using UnityEngine;

/// <summary>A behaviour that can step with the frame's unscaled time.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mTimeDelta = 0f;
	int mFrame = -1;

	/// <summary>Forgets the time taken before it was disabled.</summary>
	protected virtual void OnEnable()
	{
		mFrame = -1;
		mTimeDelta = 0f;
	}

	/// <summary>This frame's unscaled delta, the same however often it is asked in a frame.</summary>
	protected float UpdateRealTimeDelta()
	{
		if (Time.frameCount != mFrame)
		{
			mFrame = Time.frameCount;
			mTimeDelta = Mathf.Max(0f, Time.unscaledDeltaTime);
		}
		return mTimeDelta;
	}
}

public abstract class UITweener : IgnoreTimeScale
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public bool steeperCurves = false;

	/// <summary>The object that gets callWhenFinished when a Once tween ends.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool mStarted = false;
	float mDelayLeft = 0f;
	float mDuration = -1f;
	float mAmountPerDelta = 1f;
	float mFactor = 0f;

	/// <summary>How far the factor moves per second: 1 / duration, signed by the play direction.</summary>
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				float amount = duration > 0f ? 1f / duration : 1000f;
				mAmountPerDelta = mAmountPerDelta < 0f ? -amount : amount;
			}
			return mAmountPerDelta;
		}
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		bool ended = style == Style.Once && ((mAmountPerDelta > 0f && mFactor >= 1f) || (mAmountPerDelta < 0f && mFactor <= 0f));
		if (ended)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			// Disabled before the reports, so a receiver may play it again.
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the value at that factor, shaped by the method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (val > 0f && val < 1f)
		{
			switch (method)
			{
				case Method.EaseIn:
					val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
					if (steeperCurves) val *= val;
					break;
				case Method.EaseOut:
					val = Mathf.Sin(0.5f * Mathf.PI * val);
					if (steeperCurves)
					{
						val = 1f - val;
						val = 1f - val * val;
					}
					break;
				case Method.EaseInOut:
					val = val - Mathf.Sin(2f * Mathf.PI * val) / (2f * Mathf.PI);
					if (steeperCurves)
					{
						val = val * 2f - 1f;
						float sign = Mathf.Sign(val);
						val = 1f - Mathf.Abs(val);
						val = 1f - val * val;
						val = sign * val * 0.5f + 0.5f;
					}
					break;
				case Method.BounceIn:
					val = 1f - Bounce(1f - val);
					break;
				case Method.BounceOut:
					val = Bounce(val);
					break;
			}
		}
		OnUpdate(val, isFinished);
	}

	/// <summary>A ball dropped from 1 bouncing to rest at 0, read as 0 to 1.</summary>
	static float Bounce(float val)
	{
		if (val < 1f / 2.75f) return 7.5625f * val * val;
		if (val < 2f / 2.75f)
		{
			val -= 1.5f / 2.75f;
			return 7.5625f * val * val + 0.75f;
		}
		if (val < 2.5f / 2.75f)
		{
			val -= 2.25f / 2.75f;
			return 7.5625f * val * val + 0.9375f;
		}
		val -= 2.625f / 2.75f;
		return 7.5625f * val * val + 0.984375f;
	}

	/// <summary>Back to the start of the current direction, with its start value applied and the delay to wait again.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Sets the value for the (shaped) factor.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Finds or adds the tween on the object and starts it forward from 0 in Once style.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

/// <summary>Tweens the alpha of the widget on its object, else of the panel there.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;
	UIPanel mPanel;

	void Cache()
	{
		if (mWidget == null) mWidget = GetComponent<UIWidget>();
		if (mWidget == null && mPanel == null) mPanel = GetComponent<UIPanel>();
	}

	/// <summary>The current alpha of the widget (or panel); 0 when there is neither.</summary>
	public float alpha
	{
		get
		{
			Cache();
			if (mWidget != null) return mWidget.alpha;
			if (mPanel != null) return mPanel.alpha;
			return 0f;
		}
		set
		{
			Cache();
			if (mWidget != null) mWidget.alpha = value;
			else if (mPanel != null) mPanel.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Tweens the object's alpha from what it is now to alpha; at once when duration is not positive.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mColor = Color.white;

	/// <summary>The widget's colour (held here when there is no widget).</summary>
	public Color color
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget != null ? mWidget.color : mColor;
		}
		set
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			mColor = value;
			if (mWidget != null) mWidget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}
}
