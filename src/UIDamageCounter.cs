/*
 * Damage counter that adds digit objects when the value needs them. When its delay ends, it starts
 * the digit animation according to its type, and Normal enemy damage is also passed on to the
 * total counter.
 */
using UnityEngine;

public class UIDamageCounter : UIDamageCounterBase
{
	/// <summary>
	/// Instantiates one number prefab per digit CalcFigureNum needs beyond Sprites.Count. Existing
	/// digit objects are kept, never removed.
	/// </summary>
	public override void CalculationFigure()
	{
		int MAXFigure = 0;
		MAXFigure = CalcFigureNum();
		
		if(Sprites.Count < MAXFigure)
		{
			var trans = transform;
			Vector3 pos = trans.position;
			Quaternion rot = trans.rotation;// 0を渡した時にquat::identityが渡されていたので

			for(int i = Sprites.Count; i < MAXFigure; i++)
			{
				GameObject ng = InstantiateNumberPrefab(pos, rot);
				NumberAnimation.Add(ng.GetComponent<UINumberAnimationBase>() );
			}
		}
	}

	protected override void StartCounter()
	{
		StartCounterByType();
	}

	//一定時間経ったらカウンターを削除（最後に消えてくアニメーションも呼ぶ）
	protected override void CheckEndCounter()
	{
		// Runs on every frame once the timer is at or below zero, so a counter without
		// auto-destroy is hidden again each frame. Party-side counters first drop the factory's
		// reference to themselves.
		if(m_timer <= 0)
		{
			if(!m_IsEnemyDamage) UICounterFactory.ClearPartySubDamageReference(this);
			
			Hide();
			
			if( m_AutoDestroy )
			{
				Destroy( gameObject );
			}
		}
	}
	
	//カウンタの種類によって表示の仕方が違う表示用のモード切り替えするとこ
	
	//------------------
	// カウンタモード
	//------------------
	
	void StartCounterByType()
	{
		switch(m_Type)
		{
		case UIDamageCounterBase.CounterType.Normal:
			UpdateInternal_Normal();
			break;
		case UIDamageCounterBase.CounterType.MultiDamage:
			UpdateInternal_MultiDamage();
			break;
		}
	}
	
	//通常
	void UpdateInternal_Normal()
	{
		if(m_IsEnemyDamage)
		{
			UICounterFactory.UpdateTotalCounter(Counter);
		}

		// While vibrating, the digit animation is not started here.
		if( ! mb_Vibration )
		{
			StartNumberAnimation();
		}
	}
	
	//マルチダメージ
	void UpdateInternal_MultiDamage()
	{
		if( ! mb_Vibration )
		{
			StartNumberAnimation();//揺れ無しの場合は直接
		}
	}
}
