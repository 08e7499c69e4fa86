/*
 * Builds a character GameObject at a position from character or unit data. The prefab is looked up
 * in the asset bundle chosen by the data's dicID, and otherwise loaded through AssetLoader. The
 * instance then gets a Character and a Billboard, plus an AnimationController and an Animation on
 * a direct child named "move" if missing, and its root Animation is set to animate off-screen. The
 * first overload guards loading with a catch fallback and adds a fade shader and three delete
 * effects for a leader on the last quest, while the second starts the idle animation. The
 * SetupUnitModelScaleZ pair sets a model's Z scale.
 */
using UnityEngine;

/// <summary>
/// ユニットを作成するファクトリクラス
/// </summary>
public static class UnitFactory
{
	static readonly string mc_LocalDataPath = "UnitPreview/Character/";

	/// <summary>
	/// 指定のキャラクターデータから、キャラクターを1体作る
	/// </summary>
	/// <param name="cData">作りたいユニットの名前と位置とスピード</param>
	/// <returns>作った個体を返します</returns>
	public static Character CreateUnitObject(ref CharacterData cData, Vector3 position)
	{
		// Null data yields no unit and nothing is loaded.
		if(cData == null)
		{
			return null;
		}

		GameObject unitObject = null;

		// Any exception while loading or instantiating, such as calling LoadAsset on a missing
		// bundle, falls to the catch below.
		try
		{
            AssetBundleLoader abLoader = AssetBundleLoader.Instance;
            if (null != abLoader)
            {
                Object uPrefab = null;

                //プレハブはダウンロードしたかを調べてダウンロードしていたら取得
                int dlcId = AssetBundleLoader.GetAssetBundleID(cData.dicID);
                if(null == uPrefab)
                {
                    uPrefab = abLoader.GetAssetBundle((AssetBundleLoader.E_DLC_ID)dlcId).LoadAsset(cData.PrefabName, typeof(GameObject));
                }
               
                if (null != uPrefab)
				{
					unitObject = Object.Instantiate(uPrefab, position, Quaternion.identity) as GameObject;
					// Only bundle-loaded models get the flattened Z scale; the fallback prefabs
					// keep their own scale.
					unitObject.transform.localScale = new Vector3(1f, 1f, 0.01f);
				}
                else
                {
                    // When the bundle lacks the named asset, this overload uses a fixed default
                    // prefab rather than the unit's own name.
                    unitObject = Object.Instantiate(AssetLoader.Load("Prefab/Character/" + "g01_kn_grt_holy_01"), position, Quaternion.identity) as GameObject;
                }
            }
            else
            {
                unitObject = Object.Instantiate(AssetLoader.Load("Prefab/Character/" + "g01_kn_grt_holy_01"), position, Quaternion.identity) as GameObject;
            }
		}
		catch
		{
			if (ResidentManager.IsMultiplay() == true)
			{
				// In multiplay the placeholder model and motion are both indexed by ActClass, and
				// category is overwritten on the caller's data to match the placeholder.
				string ResourcePath = MultiDefines.MultiDummyResources.UNIT_MODEL_PATH[(int)cData.ActClass];

				Object Resource = AssetLoader.Load(ResourcePath);

				if (Resource != null)
				{
					unitObject = Object.Instantiate(Resource, position, Quaternion.identity) as GameObject;
				}

				cData.category = (int)MultiDefines.MultiDummyResources.UNIT_MOTION[(int)cData.ActClass];
			}
			else
			{
				// 存在しない！
				Debug.LogError("Character Model Prefab not found : " + cData.PrefabName);
				unitObject = Object.Instantiate(AssetLoader.Load("Prefab/Character/" + "g01_kn_grt_holy_01"), position, Quaternion.identity) as GameObject;
			}
		}

		// キャラクター本体の情報取得
		Character character = unitObject.GetComponent<Character>();

		//Character以下の階層下の"move"にAnimationCotrollerを付ける
		Transform moveTransform = unitObject.transform.FindChild("move");
		// FindChild searches direct children only, so a deeper "move" gets no controller.
		GameObject move = (moveTransform != null) ? moveTransform.gameObject : null;

		if(move != null)
		{
			if(move.GetComponent<AnimationController>() == null)
			{
				move.AddComponent<AnimationController>();
			}
			
			if(move.GetComponent<Animation>() == null)
			{
				move.AddComponent<Animation>();
			}
        }

		if (character == null)
		{
			// A prefab without a Character gets one, so the data assignment below has a target.
			unitObject.AddComponent<Character>();
			character = unitObject.GetComponent<Character>();
		}

		if(unitObject.GetComponent<Billboard> () == null)
		{
			unitObject.AddComponent<Billboard> ();
		}

		Animation anmation = unitObject.GetComponent<Animation>();

		if(anmation != null)
		{
			//アニメーション表示範囲外でもアニメーションが表示される（MEMO：デフォルトはBasedOnRenderers）
			anmation.cullingType = AnimationCullingType.AlwaysAnimate;
		}

		// Assigned before the leader check, which reads CharaData.m_UnitData.
		character.CharaData = cData;

        if ((character.CharaData.m_UnitData.IsLeader()) && (ClientData.IsLastQuest()))
        {
            SkinnedMeshRenderer renderer = unitObject.GetComponentInChildren<SkinnedMeshRenderer>();
            if (null != renderer)
            {
                // renderer.materials returns per-renderer material instances, so the shader swap
                // affects only this unit; the main texture is read before the shader change and
                // reassigned after it, so the new shader shows the same texture.
                Material[] materials = renderer.materials;

                for (int i = 0; i < materials.Length; i++)
                {
                    Texture tex = materials[i].GetTexture("_MainTex");
                    Shader newShader = Resources.Load("Shaders/DeleteCharacterModel") as Shader;
                    materials[i].shader = newShader;
                    materials[i].SetTexture("_MainTex", tex);
                }

                renderer.gameObject.AddComponent<UIColorFade>();

                // Three delete effects are parented to the unit and stored on the character; an
                // effect prefab without a root ParticleSystem leaves its field null.
                GameObject effectObject = GameObject.Instantiate(AssetLoader.Load("Prefab/ParticleEffects/ef_unit_delete_01")) as GameObject;
                effectObject.transform.parent = unitObject.transform;
                character.m_DeleteEffect_01 = effectObject.GetComponent<ParticleSystem>();

                effectObject = GameObject.Instantiate(AssetLoader.Load("Prefab/ParticleEffects/ef_unit_delete_02")) as GameObject;
                effectObject.transform.parent = unitObject.transform;
                character.m_DeleteEffect_02 = effectObject.GetComponent<ParticleSystem>();

                effectObject = GameObject.Instantiate(AssetLoader.Load("Prefab/ParticleEffects/ef_unit_delete_03")) as GameObject;
                effectObject.transform.parent = unitObject.transform;
                character.m_DeleteEffect_03 = effectObject.GetComponent<ParticleSystem>();
            }
        }

		unitObject = null;

		return character;
	}


	/// <summary>
	/// ユニット召喚画面用
	/// 指定のキャラクターデータから、キャラクターを1体作る
	/// </summary>
	/// <param name="unitData">作りたいユニットのデータ</param>
	/// <returns>作った個体を返します</returns>
	public static Character CreateUnitObject(MasterDataRTD.UnitData unitData, Vector3 position)
	{
		// A fresh CharacterData is built from the unit data. Unlike the first overload there is no
		// catch, so loading exceptions reach the caller, and the fallback uses the unit's own
		// prefab name.
		CharacterData charaData = new CharacterData();
		charaData.Init(unitData);

		GameObject unitObject = null;
		// キャラクターモデルの読み込み
        AssetBundleLoader abLoader = AssetBundleLoader.Instance;
        if (null != abLoader)
        {
            Object uPrefab = null;

            //プレハブはダウンロードしたかを調べてダウンロードしていたら取得
            int dlcId = AssetBundleLoader.GetAssetBundleID(charaData.dicID);
            if(null == uPrefab)
            {
                uPrefab = abLoader.GetAssetBundle((AssetBundleLoader.E_DLC_ID)dlcId).LoadAsset(charaData.PrefabName, typeof(GameObject));
            }
           
            if (null != uPrefab)
			{
				unitObject = Object.Instantiate(uPrefab, position, Quaternion.identity) as GameObject;
				unitObject.transform.localScale = new Vector3(1f, 1f, 0.01f);
			}
            else
            {
                unitObject = Object.Instantiate(AssetLoader.Load("Prefab/Character/" + charaData.PrefabName), position, Quaternion.identity) as GameObject;
            }
        }
        else
        {
            unitObject = Object.Instantiate(AssetLoader.Load("Prefab/Character/" + charaData.PrefabName), position, Quaternion.identity) as GameObject;
        }

		// キャラクター本体の情報取得
		Character character = unitObject.GetComponent<Character>();

		//Character以下の階層下の"move"にAnimationCotrollerを付ける
		Transform moveTransform = unitObject.transform.FindChild("move");
		GameObject move = (moveTransform != null) ? moveTransform.gameObject : null;

		if(move != null)
		{
			if(move.GetComponent<AnimationController>() == null)
			{
				move.AddComponent<AnimationController>();
			}
			
			if(move.GetComponent<Animation>() == null)
			{
				move.AddComponent<Animation>();
			}
		}

		if (character == null)
		{
			unitObject.AddComponent<Character>();
			character = unitObject.GetComponent<Character>();
		}

		if(unitObject.GetComponent<Billboard> () == null)
		{
			unitObject.AddComponent<Billboard> ();
		}

		Animation anmation = unitObject.GetComponent<Animation>();

		if(anmation != null)
		{
			//アニメーション表示範囲外でもアニメーションが表示される（MEMO：デフォルトはBasedOnRenderers）
			anmation.cullingType = AnimationCullingType.AlwaysAnimate;
		}

		character.CharaData = charaData;
		// Motions are initialized before the idle animation is played, so the unit appears idle.
		character.InitMotion(); //モーション取得

		character.AnimeControl.PlayAnimation(Character.AnimationName[(int)E_AnimationName.Idle]);//待機状態でスタートする

		charaData = null;
		unitObject = null;

		return character;
	}


	/// <summary>
	/// ユニットのスケールのZ値をセットアップする(キャラクターをスライドさせるとトゥーン時のフチ取りようのアウトライン表示が変になる問題の対処。トゥーンシェーダー継続使用した際に使用イメージ)
	/// ※ リギングの状態によって動作させるバージョンが変わるようなので要注意！
	/// </summary>
	public static void SetupUnitModelScaleZ(GameObject unitObject, float z)
	{
		// GetComponentInChildren also checks unitObject itself and returns the first match, so
		// only one mesh is scaled; with no mesh nothing changes.
		SkinnedMeshRenderer mesh = unitObject.GetComponentInChildren<SkinnedMeshRenderer>();
		
		if (null == mesh)
		{
			return;
		}

		// X and Y are reset to 1, overwriting any earlier scale; e.g. z 0.01 yields (1, 1, 0.01).
		Vector3 scale = new Vector3(1, 1, z);

		// Scales the root bone when the mesh has one, otherwise the renderer's own transform.
		if(null != mesh.rootBone)
		{
			mesh.rootBone.localScale = scale;
		}
		else
		{
			mesh.transform.localScale = scale;
		}
	}

	/// <summary>
	/// ユニットのスケールのZ値をセットアップする(キャラクターをスライドさせるとトゥーン時のフチ取りようのアウトライン表示が変になる問題の対処。トゥーンシェーダー継続使用した際に使用イメージ)
	/// ※ リギングの状態によって動作させるバージョンが変わるようなので要注意！
	/// </summary>
	public static void SetupUnitModelScaleZ(SkinnedMeshRenderer mesh, float z)
	{
		// Same as the GameObject overload but for a mesh already found; a null mesh is ignored.
		if (null == mesh)
		{
			return;
		}

		Vector3 scale = new Vector3(1, 1, z);

		if (null != mesh.rootBone)
		{
			mesh.rootBone.localScale = scale;
		}
		else
		{
			mesh.transform.localScale = scale;
		}
	}
}
