/*
 * Base behaviour of a timed damage number. Init sets the value and lifetime; each Update then
 * counts down the start delay, redraws, and lets the subclass decide whether to end. When the
 * delay runs out, StartCounter is called and the display time drains at 1.5 times real time,
 * fading over its last unit. Digit objects are tracked in NumberAnimation and destroyed with the
 * counter, and LateUpdate can shake the counter around a saved base position.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class UIDamageCounterBase : UICounterDynamic
{
	public enum CounterType
	{
		Normal,
		MultiDamage,
	}
	protected CounterType m_Type = CounterType.Normal;
	public float Delay = 0; 
	public float TimeToLive = 0;
	/// <summary>
	/// Remaining display time. UIDamageCounter ends the counter once this is at or below zero, even
	/// during the delay, so a TimeToLive of zero ends it on its first Update.
	/// </summary>
	protected float m_timer = 0;
	protected bool m_AutoDestroy = true;
	
	protected bool m_IsEnemyDamage = true;
	protected List<UINumberAnimationBase> NumberAnimation = new List<UINumberAnimationBase>(8);
	int m_MoveLastCount = 0;
	float m_VibrationPower = 0.1f;
	float m_MoveLastTime = 0;
	Vector3 m_BasePos = new Vector3();
	protected bool mb_Vibration = false;
	
	protected override void OnDestroy()
	{
        // The digit objects are destroyed explicitly before the base cleanup runs.
        if (null != NumberAnimation)
		{
			for(int i=0; i<NumberAnimation.Count; ++i)
			{
				Object.Destroy(NumberAnimation[i].gameObject);
			}
			NumberAnimation.Clear();
			NumberAnimation = null;
		}

		base.OnDestroy();
	}
	
	public virtual void Init( int damage , float delay , bool weekness , bool isEnemyDamage, CounterType type = CounterType.Normal)
	{
		LoadNumberPrefab();

		m_Type = type;
		Counter = damage;
		// -1 differs from any non-negative damage, so the following UpdateSprite redraws.
		lastCounter = -1;
		m_timer = TimeToLive;
		m_IsEnemyDamage = isEnemyDamage;
		
		CalculationFigure();
		UpdateSprite();
		
		// Weak hits show slightly smaller and stay half a second longer; for example, TimeToLive 2
		// becomes 2.5.
		if( weekness )
		{
			SetScale( 0.9f , false );
			m_timer += 0.5f;
		}
		
		SetStartDelay( delay );
		
		mb_Vibration = false;
	}

	public void SetScale( float scale , bool overWriteSpriteWidth = false )
	{
		for(int i=0; i<NumberAnimation.Count; i++)
		{
			NumberAnimation[i].gameObject.transform.localScale = new Vector3( scale , scale , scale );
		}
		
		if( overWriteSpriteWidth )
		{
			// The width is set directly to the scale value, as SetDamageForMulti does.
			SpriteWidth = scale;
		}
		else
		{
			SpriteWidth *= scale;
		}
		
		Centering();
	}
	
	public void SetStartDelay( float time )
	{
		Delay = time;
		// The digits stay hidden until the delay ends.
		if(time > 0 )
		{
			Hide();
		}
	}
	
	void Update()
	{
		UpdateCounter();
		UpdateSprite();
		CheckEndCounter();
	}
	
	public virtual void UpdateCounter()
	{
		// A delay of zero still takes this branch, so StartCounter runs on the first Update. A
		// negative delay skips it and goes straight to fading.
		if(Delay >= 0 )
		{
			Delay -= Time.deltaTime;
			if(Delay <= 0)
			{
				// Delay is now zero or negative, so the overshoot past zero is taken off the
				// display time.
				m_timer += Delay;
				SetDirty();
				StartCounter();
			}
		}
		else if(m_timer > 0 )
		{
			// Alpha stays 1 until the timer drops under 1. Example: a 3-second timer lasts 2 real
			// seconds and fades over the last two thirds of a second.
			m_timer -= Time.deltaTime * 1.5f;
			
			float alpha = Mathf.Min(m_timer,1.0f);
			SetAlphaToAllSprites( alpha );
		}
	}
	
	protected virtual void StartCounter()
	{
		
	}
		
	//一定時間経ったらカウンターを削除（最後に消えてくアニメーションも呼ぶ）
	protected virtual void CheckEndCounter()
	{
		
	}
	
	public void ResetLifeTime( float lifeTime )
	{
		TimeToLive = lifeTime;
		m_timer = TimeToLive;
	}
	
	//数値尻上がりアニメ
	public virtual void StartNumberAnimation()
	{
		// Staggers the start times so element 0 waits longest; with Figure 3 the delays are 0.10,
		// 0.05 and 0 seconds.
		int start = Figure - 1;
		for(int i=0; i<Figure; ++i)
		{
			NumberAnimation[i].StartAnimation( start * 0.05f );
			start--;
		}
	}
	
	public void SetAutoDestroy(bool flag )
	{
		m_AutoDestroy = flag;
	}
	
	public void RequestEnd()
	{
		// The next Update takes the delay branch again, which calls StartCounter and leaves the
		// timer at or below zero, so CheckEndCounter ends the counter in that frame.
		Delay = 0;
		m_timer = 0;
	}
	
	public void SetDamageForMulti(int damage, float scale)
	{
		Counter = damage;
		CalculationFigure();
		SetDirty();
		UpdateSprite();
		SetScale(scale, true);
	}
	
	public void SetDisplayTime( float sec )
	{
		m_timer = sec;
	}

	public void SetPosition( Vector3 pos )
	{
		gameObject.transform.position = pos;
		// Each digit animation also receives the new base position.
		for(int i = NumberAnimation.Count, j = 0; j < i; j++)
		{
			NumberAnimation[j].SetBasePosition( pos );
		}
	}
	
	//震える感じの演出
	void LateUpdate()
	{
		if ( mb_Vibration )
		{
			Vibration();
		}
	}

	void Vibration()
	{
		if ( m_MoveLastCount > 0 )
		{
			m_MoveLastCount--;
		}

		if ( m_MoveLastTime > 0 )
		{
			m_MoveLastTime -= Time.deltaTime;
		}
		
		// Both the frame count and the time must run out before the position snaps back. Because
		// mb_Vibration stays true until Init, every later LateUpdate keeps writing m_BasePos.
		if ( m_MoveLastCount == 0 && m_MoveLastTime <= 0 )
		{
			gameObject.transform.localPosition = m_BasePos;
			m_MoveLastCount = 0;
			m_MoveLastTime = 0;

			return;
		}
		
		Vector3 addPos = m_BasePos;
		
		addPos.x += Random.Range( -m_VibrationPower, m_VibrationPower );
		addPos.y += Random.Range( -m_VibrationPower, m_VibrationPower );
		
		gameObject.transform.localPosition = addPos;		
	}

	//揺れを始める
	public void StartVibration()
	{
		StartVibration( 100, 10.0f );//適当に大きな回数を入れておく
	}

	public void StartVibration( int num, float power  )
	{
		mb_Vibration = true;

		// A shake already in progress keeps its settings; a new request only sets mb_Vibration.
		if ( m_MoveLastCount != 0 || m_MoveLastTime > 0 )
		{
			return;
		}
		m_MoveLastCount = num;
		m_BasePos = gameObject.transform.localPosition;
		m_VibrationPower = power;
	}

	public void StartVibration( float time , float power  )
	{
		mb_Vibration = true;

		if ( m_MoveLastCount != 0 || m_MoveLastTime > 0 )
		{
			return;
		}
		m_MoveLastTime = time;
		m_BasePos = gameObject.transform.localPosition;
		m_VibrationPower = power;
	}

	public bool IsVibration()
	{
		if ( m_MoveLastCount == 0 && m_MoveLastTime <= 0 )
		{
			return false;
		}
		return true;
	}
}
