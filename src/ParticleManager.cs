/*
 * Instantiates particle prefabs loaded by path and replays a pool of inspector-assigned particle
 * systems for panel, attribute-step, unit-generation and heal effects, all from one singleton. The
 * pooled arrays are used as rings: each Play method picks a system by its counter, moves it to the
 * requested position, plays it and advances the counter, which wraps back to zero once it passes
 * its limit. Damage, unit attack and enemy attack effects are loaded through the LoadPrefab
 * overloads and cached in m_DamageEffects, on each Character, or in the enemy lists keyed by
 * effect id. Later lookups such as GetDamageEffect and GetEnemyEffectData only read those caches,
 * so SetUpDamageEffect and LoadEnemyAtkEffect must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParticleManager : Singleton<ParticleManager>
{
    /// <summary>
    /// エフェクトディレクトリパス
    /// </summary>
    private readonly string EFFECT_DIR_PATH = "Prefab/ParticleEffects/";

    /// <summary>
    /// ダメージエフェクトデータ
    /// </summary>
    private ParticleSystem[] m_DamageEffects = null;
    /// <summary>
    /// Order matters: entry i is loaded into m_DamageEffects[i], and GetDamageEffect picks index 0,
    /// 1 or 2 as damage rises, so the last id is the heaviest tier.
    /// </summary>
    private EffectData.EffectID[] m_DamageEffectIndex = {
        EffectData.EffectID.DAMAGE1,
        EffectData.EffectID.DAMAGE2,
        EffectData.EffectID.DAMAGE3 };

    //---- 発動スキルエフェクト用 ----
    /// <summary>
    /// 発動スキルエフェクト
    /// </summary>
    public ParticleSystem m_EffectSkill;
    //---- 発動スキルエフェクト用 ----

	// サポートスキル回復用
	// ====================================
	//
	// 回復エフェクト
	// 自分側
    [SerializeField]
	ParticleSystem	m_EffectHealParty;
	// 敵側
    [SerializeField]
	ParticleSystem	m_EffectHealEnemy;

	/// <summary>
	/// Read-only access to the serialized heal effects, which are assigned in the inspector and
	/// never reassigned here.
	/// </summary>
	public ParticleSystem healEffectParty{
		get{
			return m_EffectHealParty;
		}
	}

	public ParticleSystem healEffectEnemy{
		get{
			return m_EffectHealEnemy;
		}
	}

	//
	// ====================================

	//------------------↓ パネルを置く際のエフェクト用------------------
    public ParticleSystem[] m_EffectPut;
    /// <summary>
    /// Ring index into m_EffectPut; PlayEffectPut wraps it after 7, so the array needs at least
    /// eight entries.
    /// </summary>
    private int PutCount;															//パーティクルを何回鳴らしたかのカウント用

	//------------------↑ パネルを置く際のエフェクト用------------------

	//------------------↓ パネルを接続する際のエフェクト用------------------

    public ParticleSystem[] m_EffectDiv1;		//パネルが火属性の時に使うエフェクト
    /// <summary>
    /// Ring index into m_EffectDiv1, shared by PlayEffectDiv1 and PlayEffectMovePanelSelect; both
    /// wrap it after 7, so the array needs at least eight entries.
    /// </summary>
    private int Div1Count;

    public ParticleSystem[] m_EffectDiv2;		//パネルがダークネス属性の時に使うエフェクト
    /// <summary>
    /// Ring indices for m_EffectDiv2 and m_EffectDiv3, also wrapped after 7 by PlayEffectDiv1, so
    /// each of those arrays needs eight entries as well.
    /// </summary>
    private int Div2Count;

	public ParticleSystem[] m_EffectDiv3;		//パネルがライト属性の時に使うエフェクト
    private int Div3Count;

	//------------------↑ パネルを接続する際のエフェクト用------------------

	//------------------↓ パネルを移動,スライドさせる際のエフェクト用------------------

    public ParticleSystem m_EffectTrack;

	//------------------↑ パネルを移動,スライドさせる際のエフェクト用------------------

	//------------------↓ 属性ステップ用------------------------
	/// <summary>
	/// 属性ステップを達成したときパネルの色によって色が変わるエフェクト
	/// </summary>
    public ParticleSystem[] m_EffectAttributeStep;

	/// <summary>
	/// 属性ステップエフェクトを再生する回数
	/// </summary>
	private int AttributeStepCount;

	//------------------↑ 属性ステップ用------------------------

    /// <summary>
    /// ユニット生成エフェクト
    /// </summary>
    public ParticleSystem m_EffectGenerateUnit;

	//------------------↓ 放置対応------------------------

	/// <summary>
	/// 敵攻撃エフェクトデータ
	/// </summary>
	public  List<EnemyAtkEffect> m_EnemyAtkEffectList = new List<EnemyAtkEffect>(32);

	/// <summary>
	/// 敵メイン攻撃エフェクトデータリスト
	/// </summary>
	public List<ParticleSystem> m_EffectEnemyAtk_Main = new List<ParticleSystem>(32);
	/// <summary>
	/// 敵サブ攻撃エフェクトデータリスト
	/// </summary>
	public List<ParticleSystem> m_EffectEnemyAtk_Sub  = new List<ParticleSystem>(32);

	/// <summary>
	/// Cache entry that pairs an enemy effect id with its main and sub particle systems; either may
	/// be null when the assignment names no effect. Because it is a struct, reading an entry from
	/// the list gives a copy.
	/// </summary>
	[System.Serializable]
	public struct EnemyAtkEffect{
		public Int16 m_Id;
		public ParticleSystem 	m_Main;
		public ParticleSystem 	m_Sub;

		public EnemyAtkEffect(Int16 id, ParticleSystem main, ParticleSystem sub){
			m_Id = id;
			m_Main = main;
			m_Sub = sub;
		}
	}
	//------------------↑ 放置対応用------------------------

    protected override void OnDestroy()
    {
        // Damage effects are instantiated without a parent, so they are not destroyed along with
        // this object and are destroyed here instead; null slots are skipped.
        if (m_DamageEffects != null)
        {
            foreach (ParticleSystem effect in m_DamageEffects)
            {
                if (effect != null)
                {
                    GameObject.Destroy(effect.gameObject);
                }
            }
            m_DamageEffects = null;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// パーティクルロード
    /// </summary>
    /// <param name="id">データID</param>
    /// <param name="position">座標(ローカル)</param>
    private Effect LoadEffect(EffectData.EffectID id, Vector3 position)
    {
        // The prefab is placed at position in world space, and assigning transform.parent
        // afterwards keeps that world position. The result is null if the prefab has no Effect
        // component.
        string path = EFFECT_DIR_PATH + EffectData.GetEffectFileName((int)id);
        GameObject obj = Instantiate(AssetLoader.Load(path), position, Quaternion.identity) as GameObject;
        obj.transform.parent = this.transform;

        return obj.GetComponent<Effect>();
    }

    /// <summary>
    /// Prefabロード
    /// </summary>
    /// <param name="id">データID</param>
    /// <param name="putUnder">パーティクルマネージャーに置くかどうか</param>
    private GameObject LoadPrefab(EffectData.EffectID id, bool putUnder)
    {
        // Resolves the id to a file name and defers to the string overload, which parents the
        // instance under this manager only when putUnder is true.
        string fileName = EffectData.GetEffectFileName((int)id);
        return LoadPrefab(fileName, putUnder);
    }

    private GameObject LoadPrefab(string fileName, bool putUnder)
    {
        string path = EFFECT_DIR_PATH + fileName;
        GameObject obj = Instantiate(AssetLoader.Load(path)) as GameObject;
        // Without parenting, the instance stays at the scene root and is not destroyed together
        // with this manager.
        if (putUnder)
        {
            obj.transform.parent = this.transform;
        }
        return obj;
    }

    /// <summary>
    /// Prefabロード
    /// </summary>
    /// <param name="id">データID</param>
    /// <param name="position">座標(ローカル)</param>
    /// <param name="rotation">角度</param>
    /// <param name="putUnder">パーティクルマネージャーに置くかどうか</param>
    private GameObject LoadPrefab(EffectData.EffectID id, Vector3 position, Quaternion rotation, bool putUnder)
    {
        string fileName = EffectData.GetEffectFileName((int)id);
        return LoadPrefab(fileName, position, rotation, putUnder);
    }

    private GameObject LoadPrefab(string fileName, Vector3 position, Quaternion rotation, bool putUnder)
    {
        GameObject retObj = null;
        // A null or empty name loads nothing, and the method returns null.
        if (false == string.IsNullOrEmpty(fileName))
        {
            string path = EFFECT_DIR_PATH + fileName;
            retObj = Instantiate(AssetLoader.Load(path), position, rotation) as GameObject;
            if (putUnder)
            {
                retObj.transform.parent = this.transform;
            }
        }
        return retObj;
    }

    /// <summary>
    /// パネルを置く際のエフェクト再生
    /// </summary>
    public void PlayEffectPut(Vector3 pos)
    {
		// The connect sound plays on every call, before a ring slot is chosen.
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnect);

        // Ring over slots 0 to 7: after the eighth call PutCount is 8, so the ninth call resets it
        // and reuses slot 0 at the new position.
        if (PutCount > 7)
        {
            PutCount = 0;
        }

        m_EffectPut[PutCount].gameObject.transform.position = pos;
        m_EffectPut[PutCount].Play();
        PutCount++;
    }

    /// <summary>
    /// パネルを接続する際のエフェクト再生
    /// </summary>
    public void PlayEffectDiv1(SelectPanel panel, bool isPanelSkill)
    {
        // All three counters are wrapped up front, although each call advances only one of them.
        if (Div1Count > 7)
        {
            Div1Count = 0;
        }
        if (Div2Count > 7)
        {
            Div2Count = 0;
        }
        if (Div3Count > 7)
        {
            Div3Count = 0;
        }

        //パネルがスキルだったらライトで光らせる
		if(isPanelSkill){
			//Vector3を前に持ってくることによりBGより手前のパーティクルとなる
			m_EffectDiv1[Div1Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
			// Skill panels use the Div1 ring and return early, so the sp-panel, class and heal
			// checks below are skipped for them.
			m_EffectDiv1[Div1Count].Play();
			Div1Count++;
			return;
		}

		// Order for non-skill panels: isSpPanel uses Div3; otherwise a party member of the panel's
		// CharacterClass, or BattleManager.HealFlg, uses Div1; anything else uses Div2. Each
		// position is moved 0.1 toward negative z.
		if( panel.isSpPanel ){
			//Vector3を前に持ってくることによりBGより手前のパーティクルとなる
			m_EffectDiv3[Div3Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
			m_EffectDiv3[Div3Count].Play();
			Div3Count++;

		}else if (Party.GetClassMember((PlayerUnitData.Class)panel.PanelData.CharacterClass) > 0)
        {
            //Vector3を前に持ってくることによりBGより手前のパーティクルとなる
            m_EffectDiv1[Div1Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
            m_EffectDiv1[Div1Count].Play();
            Div1Count++;
        }else if(Singleton<BattleManager>.Instance.HealFlg){
			//Vector3を前に持ってくることによりBGより手前のパーティクルとなる
			m_EffectDiv1[Div1Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
			m_EffectDiv1[Div1Count].Play();
			Div1Count++;
        }else
        {
            //Vector3を前に持ってくることによりBGより手前のパーティクルとなる
            m_EffectDiv2[Div2Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
            m_EffectDiv2[Div2Count].Play();
            Div2Count++;
        }
    }

    /// <summary>
    /// パネルを移動させる際のエフェクト再生
    /// </summary>
    public void PlayEffectMovePanelSelect(Vector3 pos)
    {
        // Shares Div1Count with PlayEffectDiv1, so both methods draw from the same eight-slot
        // ring.
        if(Div1Count > 7)
        {
            Div1Count = 0;
        }

        m_EffectDiv1[Div1Count].transform.position = pos;
        m_EffectDiv1[Div1Count].Play();
        Div1Count++;

        //Vector3を手前に持ってくることによりBGより手前のパーティクルとなる
        m_EffectTrack.transform.position = pos + Vector3.forward * -0.1f;
        m_EffectTrack.Play();

        // The track's Animation is played alongside its particles; GetComponentInChildren also
        // searches the track object itself.
        m_EffectTrack.GetComponentInChildren<Animation>().Play();

        // マーカーの角度
        Vector3 dir = new Vector3(-0.36f,
                                  0.45f,
                                  pos.z);
        Quaternion rot = new Quaternion();

        // The target point takes pos.z, so dir has zero z and the marker turns only in the XY
        // plane, with its up axis pointing from pos toward (-0.36, 0.45). For pos (0.64, 0.45, z),
        // dir is (-1, 0, 0), so up is turned to face negative x.
        dir = dir - pos;
        rot.SetFromToRotation(Vector3.up, dir.normalized);

        // Applied as localRotation, so it equals the world rotation only while the track's parent
        // is unrotated.
        m_EffectTrack.transform.localRotation = rot;

        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelPlace);
    }

	/// <summary>
	/// 属性ステップを達成したときのエフェクト再生
	/// </summary>
    public void PlayEffectAttributeStep(Vector3 pos)
	{

        // Ring over slots 0 to 2, so m_EffectAttributeStep needs at least three entries.
        if (AttributeStepCount > 2)
        {
            AttributeStepCount = 0;
        }

        m_EffectAttributeStep[AttributeStepCount].transform.position = pos;
		// The system is reparented under LevelOrigin after it is positioned; setting
		// transform.parent keeps the world position just assigned.
		m_EffectAttributeStep[AttributeStepCount].transform.parent = Singleton<LevelPanelManager>.Instance.LevelOrigin.transform;

		//再生するエフェクトを通知
		m_EffectAttributeStep[AttributeStepCount].Play();

		ParticleSystem[] PS_ES;
		// The colour goes to every ParticleSystem in the hierarchy, the root included, and is set
		// after Play has been called.
		PS_ES = m_EffectAttributeStep[AttributeStepCount].GetComponentsInChildren<ParticleSystem>();

		// Stays fully transparent black for any attribute the switch does not list; slot 0 of
		// EffectAttributeColor is not used here.
		Color setColor = new Color(0,0,0,0);	//色をセットするのに使う変数

		//今現在のコマの属性を取ってきて、その属性によってエフェクトの色を変える
		switch( Singleton<LevelCellManager>.Instance.CurrentLevelCell.CellData.Attribute ){
		case LevelCellData.AttributeType.AttributeTypeLight:
			setColor = GlobalDefines.EffectAttributeColor[1];
			break;
		case LevelCellData.AttributeType.AttributeTypeDark:
			setColor = GlobalDefines.EffectAttributeColor[2];
			break;
		case LevelCellData.AttributeType.AttributeTypeFire:
			setColor = GlobalDefines.EffectAttributeColor[3];
			break;
		case LevelCellData.AttributeType.AttributeTypeWater:
			setColor = GlobalDefines.EffectAttributeColor[4];
			break;
		}

		foreach( ParticleSystem p_s in PS_ES ){
			p_s.startColor = setColor;
		}

		AttributeStepCount++;

	}

	/// <summary>
	/// ユニット攻撃エフェクトの初期化
	/// </summary>
	public void InitUnitAttackEffect()
	{
		// Each party unit is passed on; the ref applies only to the lambda's own parameter.
		Party.ForEachUnit((Character unit) =>
		{
			// パーティー内で１回読むと、データーエフェクトに保存されるので、それをそのままつかう
			LoadUnitAttackEffect(ref unit);
		});
	}
	/// <summary>
	/// パーティ内のキャラクター表示が変更された時のエフェクトの切り替え
	/// </summary>
	public void LoadUnitAttackEffect(ref Character unit)
	{
		// Each attack effect is loaded only while its field is null, so repeated calls keep the
		// existing instance, while AttackColor is reassigned on every call.
		GameObject obj = null;

		// 無効に対してエフェクト参照しようとするのを防止
		if (unit.m_AttackEffect_1 == null)
		{
            string path = EffectAssignUtil.GetUnitMainEffect(unit.CharaData.category);
            if (path != null)
            {
                // Loaded at this manager's position with putUnder false, so the instance is not a
                // child of the manager.
                obj = LoadPrefab(path, base.transform.position, Quaternion.identity, false);
                unit.m_AttackEffect_1 = obj.GetComponent<ParticleSystem>();
            }
		}

        // The colour table is indexed by the integer value of the main attribute.
        unit.AttackColor = GlobalDefines.EffectAttributeColor[(int)unit.CharaData.GetMainAttribute(false, false)];

		// 無効に対してエフェクト参照しようとするのを防止
		if (unit.m_AttackEffect_2 == null)
		{
            string path = EffectAssignUtil.GetUnitSubEffect(unit.CharaData.category);
            if (path != null)
            {
                obj = LoadPrefab(path, base.transform.position, Quaternion.identity, false);
                unit.m_AttackEffect_2 = obj.GetComponent<ParticleSystem>();
            }
		}
	}


    /// <summary>
    /// 光量を自動で更新しないパーティクルエフェクト生成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="position"></param>
    public Effect CreateAutoDestroyParticle(EffectData.EffectID id, Vector3 position, bool single = false)
    {
        // Both short overloads forward SEIDMax as the sound id; this one also passes a start delay
        // of 0.
        return CreateAutoDestroyParticle(id, position, 0, single, SoundManager.SEID.SEIDMax);
    }


    public Effect CreateAutoDestroyParticle(EffectData.EffectID id, Vector3 position, float time, bool single = false)
    {
        return CreateAutoDestroyParticle(id, position, time, single, SoundManager.SEID.SEIDMax);
    }

    public Effect CreateAutoDestroyParticle(EffectData.EffectID id, Vector3 position, float time, bool single, SoundManager.SEID playSE = SoundManager.SEID.SEIDMax)
    {
        // When single is set, nothing is created while EffectData still counts an effect with this
        // id, and null is returned, so callers must check for null.
        if (single && 0 < EffectData.GetEffectCount(id))
        {
            return null;
        }

        //生成して
        Effect effect = LoadEffect(id, position);
        //初期化して
        effect.Init(null, id);
        // Init runs first, then the start delay from time and the sound to play on start are
        // applied.
        effect.SetStartDelay(time);

        effect.SetSeOnPlay(playSE);

        //虚空に返す
        return effect;
    }

    /// <summary>
    /// 光量を自動で更新しないパーティクルエフェクト生成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="position"></param>
    public Effect CreateAutoDestroyParticle
                    (EffectData.EffectID id
                    , Vector3 position
                    , float time
                    , bool single
                    , Color startColor
                    , SoundManager.SEID playSE = SoundManager.SEID.SEIDMax)
    {
        if (single && 0 < EffectData.GetEffectCount(id))
        {
            return null;
        }

        //生成して
        Effect effect = LoadEffect(id, position);
        //初期化して
        effect.Init(null, id);
        effect.SetStartDelay(time);

        effect.SetSeOnPlay(playSE);

        // Same steps as the overload above, plus the given start colour.
        effect.SetStartColor(startColor);

        //虚空に返す
        return effect;
    }

    /// <summary>
    /// 光量を自動で更新しないパーティクルエフェクト生成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="position"></param>
    public Effect CreateParticle(EffectData.EffectID id, Vector3 position, bool single)
    {
        // Unlike CreateAutoDestroyParticle, the Effect is returned without Init, delay or sound
        // setup.
        if (single && 0 < EffectData.GetEffectCount(id))
        {
            return null;
        }

        //生成して
        Effect effect = LoadEffect(id, position);

        return effect;
    }

    /// <summary>
    /// ユニット生成エフェクト
    /// </summary>
    public Transform PlayEffect_GeneUnit(Vector3 world_pos)
    {
        // A single shared system: each call moves and replays it, and the returned transform
        // belongs to that same object.
        Transform transform = m_EffectGenerateUnit.transform;
        transform.position = world_pos;
        //再生開始してあげる
        m_EffectGenerateUnit.Play();
        return transform;
    }

    /// <summary>
    /// Effectのデータ生成処理
    /// </summary>
    public void SetUpDamageEffect()
    {
        if (m_DamageEffects != null)
        {
            m_DamageEffects = null;
        }

        GameObject effectObj = null;
        // Sized to three to match m_DamageEffectIndex; every prefab is loaded without a parent,
        // which is why OnDestroy destroys them itself.
        m_DamageEffects = new ParticleSystem[3];

        for (int i = 0; i < m_DamageEffects.Length; ++i)
        {
            effectObj = LoadPrefab(m_DamageEffectIndex[i], false);
            m_DamageEffects[i] = effectObj.GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// 敵攻撃のためのエフェクトロード
    /// </summary>
    /// <param name="effectID"></param>
    public void LoadEnemyAtkEffect(int effectID)
    {
        // Loads the main and sub effects named by the assignment for effectID, reusing any
        // instance already in the cache lists by GameObject name, then registers the pair under
        // the assignment's index.
        EffectData.EnemyEffectAssign assignEffect = EffectAssignUtil.GetEnemyAttackEffect(effectID);
        GameObject effectObj = null;
        bool isResist = false;
        ParticleSystem particle_Main = null;
        ParticleSystem particle_Sub = null;

        if (!string.IsNullOrEmpty(assignEffect.m_MainAtkEffectName))
        {
            // 既に読み込んであるかどうか確認
            foreach (ParticleSystem effect in this.m_EffectEnemyAtk_Main)
            {
                // Cached instances have "(Clone)" removed from their names when loaded, so they
                // match the bare file name here.
                if (effect.name == assignEffect.m_MainAtkEffectName)
                {
                    particle_Main = effect;
                    isResist = true;
                    break;
                }
            }
            // A main name containing "ef_damage" counts as registered and is never loaded here, so
            // particle_Main stays null for it unless the search above found a cached instance.
            if( assignEffect.m_MainAtkEffectName.Contains("ef_damage") )
            {
            	isResist = true;
        	}
            if (!isResist && assignEffect.m_MainAtkEffectName.Length > 0)
            {
                effectObj = LoadPrefab(assignEffect.m_MainAtkEffectName, false);
                // 「Clone」といれた文字列を検索・置換する
                effectObj.name = effectObj.name.Replace("(Clone)", string.Empty);

                particle_Main = effectObj.GetComponent<ParticleSystem>();
                this.m_EffectEnemyAtk_Main.Add(particle_Main);
            }
        }
        // Cleared so the sub lookup starts unmarked.
        isResist = false;
        if (!string.IsNullOrEmpty(assignEffect.m_SubAtkEffectName))
        {
            // 既に読み込んであるかどうか確認
            foreach (ParticleSystem effect in this.m_EffectEnemyAtk_Sub)
            {
                if (effect.name == assignEffect.m_SubAtkEffectName)
                {
                    particle_Sub = effect;
                    isResist = true;
                    break;
                }
            }
            if (!isResist)
            {
                effectObj = LoadPrefab(assignEffect.m_SubAtkEffectName, false);
                // 「Clone」といれた文字列を検索・置換する
                effectObj.name = effectObj.name.Replace("(Clone)", string.Empty);

                particle_Sub = effectObj.GetComponent<ParticleSystem>();
                this.m_EffectEnemyAtk_Sub.Add(particle_Sub);
            }
        }

        // An effect found as already loaded is reused for a new id entry; only the first
        // registration of an id is kept.
        isResist = false;

        // エフェクトIDチェック
        if (this.m_EnemyAtkEffectList.Count == 0)
        {
            // 新規として先頭に登録
            EnemyAtkEffect effectData = new EnemyAtkEffect(assignEffect.m_EffectIndex, particle_Main, particle_Sub);
            this.m_EnemyAtkEffectList.Add(effectData);
        }
        else
        {
            // 同じものがあったら登録しない
            for (int i = 0; i < this.m_EnemyAtkEffectList.Count; i++)
            {
                // Ids are compared as Int16; a match stops the search, and the new pair is
                // discarded.
                if (this.m_EnemyAtkEffectList[i].m_Id == assignEffect.m_EffectIndex)
                {
                    isResist = true;
                    break;
                }
            }
            // 新規として登録
            if (!isResist)
            {
                EnemyAtkEffect effectData = new EnemyAtkEffect(assignEffect.m_EffectIndex, particle_Main, particle_Sub);
                this.m_EnemyAtkEffectList.Add(effectData);
            }
        }
    }

    /// <summary>
    /// 指定したIDの敵攻撃エフェクト情報セットアップ
    /// </summary>
    /// <param name="id"></param>
    /// <param name="effectData"></param>
    public void GetEnemyEffectData(Int16 id, ref EnemyAtkEffect effectData)
    {
        // Linear search; when no entry matches, effectData keeps whatever the caller passed in.
        for (int i = 0; i < this.m_EnemyAtkEffectList.Count; i++)
        {
            if (this.m_EnemyAtkEffectList[i].m_Id == id)
            {
                effectData = this.m_EnemyAtkEffectList[i];
                break;
            }
        }
    }

    /// <summary>
    /// ダメージ数値によって使い分けるエフェクトを外部から提供
    /// </summary>
    public ParticleSystem GetDamageEffect(float damage)
    {
        ParticleSystem returnEffect = null;

        // The thresholds scale with party max life. With maxHp 1000, damage 400 exceeds 300 and
        // picks index 2, damage 200 exceeds 170 and picks 1, and exactly 170 stays at 0 because
        // the comparisons are strict.
        float maxHp = Party.GetMaxLife();
        // Returns null until SetUpDamageEffect has filled the array.
        if (m_DamageEffects != null)
        {
            int index = 0;
            //ダメージの食らい具合によって色を変える
            if (maxHp * 0.3f < damage)
            {
                index = 2;
            }
            else if (maxHp * 0.17f < damage)
            {
                index = 1;
            }
            //判定から
            returnEffect = m_DamageEffects[index];
        }

        return returnEffect;
    }
}
