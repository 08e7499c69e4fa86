/*
 * Creates the quest's floating number displays. Each create method instantiates a prefab at a
 * world position, registers the new object through UIManager.AddDamageCounter, and initialises its
 * component with the value to show. Damage prefabs come from QuestUIManager, while heal,
 * experience and soul prefabs are loaded through AssetLoader paths. Three static references
 * outlive single calls: Total is the total-damage counter that enemy hits feed through
 * UpdateTotalCounter, m_PartySubDamage keeps one party-side damage counter current at a time, and
 * m_CounterExp is one experience counter reused across calls. ReleaseOnEndQuest clears the total
 * and experience references when a quest ends.
 */
using UnityEngine;

class UICounterFactory
{
	/// <summary>
	/// Set by TotalDamageCreate. While it is non-null, UpdateTotalCounter adds each enemy hit to it
	/// and counts the combo; ReleaseTotalDamage clears it.
	/// </summary>
	public static UITotalDamageBase Total { get; set; }
	/// <summary>
	/// The newest party-side damage counter. Creating another one ends this one through RequestEnd.
	/// </summary>
	static UIDamageCounterBase m_PartySubDamage = null;
	/// <summary>
	/// Created on first use, then reactivated and re-initialised instead of instantiated again,
	/// until ReleaseExpCounter destroys it.
	/// </summary>
	static UIExpCounter m_CounterExp = null;

	//ダメージ追加表示
	static Object GetTotalDamageCounter()
	{
		// Both prefab getters return null when no QuestUIManager instance exists.
		QuestUIManager Uiman = QuestUIManager.Instance;
		if(Uiman == null) 
		{
			return null;
		}
		return Uiman.GetTotalDamagePrefab();
	}

	static Object GetDamageCounter(bool isEnemyDamage)
	{
		QuestUIManager Uiman = QuestUIManager.Instance;
		if(Uiman == null)
		{
			return null;
		}
		return Uiman.GetDamageCounterPrefab(isEnemyDamage);
	}
	/// <summary>
	/// isEnemyDamage chooses the prefab and is passed to Init. A Normal enemy-damage counter
	/// forwards its value to UpdateTotalCounter when its delay ends.
	/// </summary>
	public static UIDamageCounterBase DamageCreate( int damage , Vector3 pos , float delay , bool weekness , bool isEnemyDamage)
	{
		UIDamageCounterBase effect = null;
        GameObject count = Object.Instantiate(GetDamageCounter(isEnemyDamage), pos, Quaternion.identity) as GameObject;
        if (count != null)
		{
			UIManager.Instance.AddDamageCounter( count );
			UIDamageCounterBase counter = count.GetComponent<UIDamageCounterBase>();
			counter.Init( damage , delay , weekness , isEnemyDamage ,  UIDamageCounterBase.CounterType.Normal);
			effect = counter;
		}
		return effect;
	}

	/// <summary>
	/// Uses the enemy prefab but with the MultiDamage type, so this counter never feeds the total
	/// counter.
	/// </summary>
	public static UIDamageCounterBase DamageCreate_Multi(int damage, Vector3 pos, float delay, bool weekness)
	{
		UIDamageCounterBase effect = null;
        GameObject count = Object.Instantiate(GetDamageCounter(true), pos, Quaternion.identity) as GameObject;
        if (count != null)
		{
			UIManager.Instance.AddDamageCounter(count);
			UIDamageCounterBase counter = count.GetComponent<UIDamageCounterBase>();
			counter.Init(damage, delay, weekness, true, UIDamageCounterBase.CounterType.MultiDamage);
			effect = counter;
		}
		return effect;
	}
	
	public static UITotalDamageBase TotalDamageCreate( int damage , Vector3 pos , float delay )
	{
        GameObject count = Object.Instantiate(GetTotalDamageCounter(), pos, Quaternion.identity) as GameObject;
        if (count != null)
		{
			UIManager.Instance.AddDamageCounter( count );
			UITotalDamageBase counter = count.GetComponent<UITotalDamageBase>();
			counter.Init(  );
			// Overwrites any earlier Total reference without destroying the earlier counter.
			Total = counter;
			counter.SetStartDelay( delay );
			return counter;
		}
		return null;
	}

	public static UIHealCounter HealCreate(int heal, Vector3 pos)
	{
		GameObject count = Object.Instantiate(AssetLoader.Load("Prefab/UI/HealCounter"), pos, Quaternion.identity) as GameObject;
		if (count != null)
		{
			UIManager.Instance.AddDamageCounter(count);
			UIHealCounter counter = count.GetComponent<UIHealCounter>();
			counter.Init(heal);
			return counter;
		}
		return null;
	}
	public static UIExpCounter ExpCreate(int exp, Vector3 pos, bool fastLife, UIExpCounter.E_TYPE type = UIExpCounter.E_TYPE.MAX, bool single = false)
	{
		var isNew = false;
		if(null == m_CounterExp)
		{
			GameObject count = Object.Instantiate(AssetLoader.Load("Prefab/UI/ExpCounter"), pos, Quaternion.identity) as GameObject;
			if(null == count)
			{
				return null;
			}

			m_CounterExp = count.GetComponent<UIExpCounter>();
			if(null == m_CounterExp)
			{
				Object.Destroy(count);
				count = null;
				return null;
			}

			// Only a newly made counter is registered here; the else branch below registers a
			// reused one again.
			UIManager.Instance.AddDamageCounter(m_CounterExp.gameObject);
			isNew = true;
		}

		// If the counter is still showing and single is true, only its value is reset. Otherwise
		// it is reactivated, registered again when reused, and then initialised.
		if(m_CounterExp.gameObject.activeSelf && false != single)
		{
			m_CounterExp.Init(exp, fastLife, type);
		}
		else
		{
			m_CounterExp.gameObject.SetActive(true);
			if(false == isNew)
			{
				UIManager.Instance.AddDamageCounter(m_CounterExp.gameObject);
			}
			m_CounterExp.Init(exp, fastLife, type);
		}
		// A reused counter is moved here, because pos reaches Instantiate only for the first one.
		m_CounterExp.transform.position = pos;

		return m_CounterExp;
	}
	
	/// <summary>
	/// ソウル減少時のUISoulSubCounterを作成
	/// </summary>
	public static UISoulSubCounter SoulSubCreate(int soulSub, bool dmgEffect = false)
	{
		// The only counter created without a position.
		GameObject count = Object.Instantiate(AssetLoader.Load("Prefab/UI/SoulSubCounter")) as GameObject;
		if(null != count)
		{
			UIManager.Instance.AddDamageCounter(count);
			UISoulSubCounter counter = count.GetComponent<UISoulSubCounter>();
			counter.Init(soulSub);
			if(dmgEffect)
			{
				counter.PlayDamageEffect();
			}
			return counter;
		}
		return null;
	}

	public static UIDamageCounterBase DamageCreate_PartySub( int damage , Vector3 pos , float delay , bool weekness)
	{
		UIDamageCounterBase effect = null;
        GameObject count = Object.Instantiate(GetDamageCounter(false), pos, Quaternion.identity) as GameObject;
        if (count != null)
		{
			// RequestEnd zeroes the earlier counter's delay and timer, so it hides on its next
			// Update.
			if(m_PartySubDamage != null)
			{
				m_PartySubDamage.RequestEnd();
			}
			UIManager.Instance.AddDamageCounter( count );
			effect = count.GetComponent<UIDamageCounterBase>();
			effect.Init( damage , delay , weekness , false ,  UIDamageCounterBase.CounterType.Normal);
			m_PartySubDamage = effect;
		}
		return effect;
	}

	//Partyダメージの参照をクリアします
	public static void ClearPartySubDamageReference( UIDamageCounterBase dmgCounter )
	{
		// Clears only when the ending counter is still the current one. An older counter that ends
		// late therefore keeps the newer reference intact.
		if( dmgCounter == m_PartySubDamage )
		{
			m_PartySubDamage = null;
		}
	}

	//全ダメージカウンター削除
	public static void ReleaseTotalDamage()
	{
		if(null == Total)
		{
			return;
		}
		Total.DestroySelf();
		Total = null;
	}

	//経験値カウンター削除
	public static void ReleaseExpCounter()
	{
		if (m_CounterExp != null)
		{
			Object.Destroy(m_CounterExp.gameObject);
			m_CounterExp = null;
		}
	}	

	public static void ReleaseOnEndQuest()
	{
		ReleaseTotalDamage();
		ReleaseExpCounter();
	}	

	/// <summary>
	/// Called by Normal enemy-damage counters when their delay ends. With a total counter, the hit
	/// is added, the combo is counted and the target's life UI animates with true; the enemy damage
	/// animation plays only while Combo is inactive. Without one, the life UI animates with false.
	/// </summary>
	public static void UpdateTotalCounter( int damage )
	{
		if(Total != null)
		{
			Total.AddDamageAndStartAnimation(damage);

			if( ! Combo.isActive )
			{
				Enemy emy = ( BattleManager.Instance != null ) ? BattleManager.Instance.targetEnemy : null;
				if(emy != null)
				{
					emy.PlayDamageAnim();
				}
			}
			
			BattleManager.Instance.m_Combo.CountUp();
			BattleManager.Instance.GetTargetEnemyLifeUI().StartAnimation( damage , true );
		}
		else
		{
			BattleManager.Instance.GetTargetEnemyLifeUI().StartAnimation( damage , false );
		}
	}
}
