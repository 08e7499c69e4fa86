/*
 * Tracks every enemy spawned in the level in one list kept in ascending cellPosIdx order. It
 * builds each enemy's GameObject from the GameManager enemy bundle, a DLC bundle, a MapEvent
 * resource, the enemy data's own prefab, or an empty object for exp balls. RefCount is raised by
 * AddEnemy, AddBoss and SetCurrentBattleEnemy and lowered by RemoveEnemy and
 * ClearCurrentBattleEnemy. LateUpdate unloads and destroys any enemy whose CanRelease returns
 * true, while the Immediatly and boss paths destroy an enemy at once. currentEnemy marks the enemy
 * in battle, and boss transformation swaps it for a new enemy in the same cell. Life is
 * synchronised both ways with the cell manager's instance data.
 */
using System.Collections.Generic;
using UnityEngine;
using CommunicationRTD;
using MasterDataRTD;
using CellPanelManager = Singleton<LevelCellManager>;
using GameStatusApp = AppSingleton<GameStatusManager.StatusManager>;


/// <summary>
/// エネミー管理クラス
/// </summary>
public class EnemyManager:Singleton<EnemyManager>
{
	/// <summary>
	/// The enemy in battle; while set, it holds one RefCount that SetCurrentBattleEnemy and
	/// ClearCurrentBattleEnemy balance.
	/// </summary>
	private Enemy currentEnemy = null;
	/// <summary>
	/// Kept in ascending cellPosIdx order by AddEnemyToList; every lookup scans it linearly and
	/// returns the first match.
	/// </summary>
	public	List<Enemy>		enemyList = new List<Enemy>(128);
	[SerializeField]
	private List<GameObject>		m_OriginalObjList		= new List<GameObject>(64);
	[SerializeField]
	private List<Texture>		m_OriginalTexList		= new List<Texture>(64);
	/// <summary>
	/// Searched by name in GetEnemyMaterial; when the enemy data names a texture, ResourceLoad
	/// renames the material to that texture name.
	/// </summary>
	[SerializeField]
	private List<Material>		m_OriginalMatList		= new List<Material>(64);
    /// <summary>
    /// When null, AddDVGSymbol loads the DvG event panel prefab from Resources instead.
    /// </summary>
    private GameObject m_SymbolObjPref = null;
	/// <summary>
	/// Scratch list reused by UpdateEnemyLife so that removals wait until the scan of enemyList
	/// ends, because RemoveEnemyImmediatly shrinks that list.
	/// </summary>
	private List<Enemy> m_RemoveEnmey = new List<Enemy>(10);

	protected override void Awake()
	{
		base.Awake();
		currentEnemy = null;
	}
	
	/// <summary>
	/// Iterates backward so that RemoveAt does not shift entries still to be visited; UnLoad runs
	/// before the GameObject is destroyed.
	/// </summary>
	void LateUpdate() {
		for( int i = enemyList.Count - 1; i >= 0; i-- ) {
			if( enemyList[i].CanRelease() ) {
				enemyList[i].UnLoad();
				GameObject.Destroy( enemyList[i].gameObject );
				enemyList.RemoveAt(i);
			}
		}
    }

    /// <summary>
    /// ユニット管理のエネミーの削除
    /// </summary>
    private void DeleteEnemyUnit(Enemy enemy)
    {
        // Removes the first matching entry. On a match it sets currentEnemy to null even if that
        // field pointed at another enemy, and it does not decrement any RefCount.
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (enemy == enemyList[i])
            {
                currentEnemy = null;

                enemyList[i].UnLoad();
                GameObject.Destroy(enemyList[i].gameObject);
                enemyList.RemoveAt(i);
                break;
            }
        }
    }
	
	/// <summary>
	/// 設置されている敵を取得
	/// </summary>
	public Enemy GetEncountEnemy()
	{
        return currentEnemy;
	}
	
	/// <summary>
	/// 現在戦闘中のエネミーを登録
	/// </summary>
	public void SetCurrentBattleEnemy( Enemy enemy )
	{
		// Releases the reference held on the previous battle enemy before taking one on the new
		// enemy. Passing the same enemy again nets zero: it goes from 1 to 0 and back to 1. enemy
		// must not be null.
		if( currentEnemy != null )
		{
			currentEnemy.RefCount--;
		}
		
		currentEnemy = enemy;
		currentEnemy.RefCount++;
	}

	/// <summary>
	/// 現在戦闘中のエネミーを強制的に倒す
	/// </summary>
	public void KillCurrentBattleEnemy()
	{
		if( currentEnemy != null )
		{
			// The damage equals the current Life, e.g. Life 350 deals 350. The same amount goes to
			// the visible enemy and to the cell manager's stored copy.
			int damage = currentEnemy.Life;
			currentEnemy.AddDamage( damage );
			// メモリ上のエネミーにも反映.
			Singleton<LevelCellManager>.Instance.AddDamageToEnemy( currentEnemy.instanceId, damage );
			if(ResidentManager.IsMultiplay()) {
				// マルチプレイの場合は，他のプレイヤにも反映する.
				Singleton<MultiplayQuestManager>.Instance.RequestEvent_SyncEnemyDamage(
					currentEnemy.instanceId, damage, 0, MultiDefines.DamageType.PartyAttack);
			}
			currentEnemy.m_SurviveEvent = Enemy.SURVIVE_TYPE.NONE;
			
			currentEnemy.Killed();
		}
	}
	
	/// <summary>
    /// 録画時に敵を設定する
    /// </summary>
	public bool SetCurrentBattleEnemy( int cellx, int celly )
	{
		// Returns false and leaves currentEnemy unchanged when no enemy occupies the cell.
		Enemy enemy =  GetEnemy( cellx, celly );
		if( enemy )
		{
			SetCurrentBattleEnemy(enemy);
		}
		
		return enemy != null;
	}
	
	/// <summary>
	/// 現在の戦闘中エネミーを登録削除する
	/// </summary>
	public void ClearCurrentBattleEnemy( Enemy enemy )
	{
		// Passing an enemy other than the registered one changes nothing.
		if( currentEnemy == enemy ) {
			currentEnemy.RefCount--;
			currentEnemy = null;
		}
	}

    /// <summary>
    /// ボスの変身
    /// </summary>
    public Enemy ChangeUnitEnemy(Enemy pre_enemy, Vector3 pos, int bossRushId) {

        //情報の保持
		bool isBoss			= pre_enemy.IsBoss;
		// Flag_No 0 selects the standard bundle path; any other value is mapped to a DLC asset
		// bundle ID.
		int flagNo			= pre_enemy.m_EnemyData.Flag_No;

		GameObject enemyObj	= null;
		Object prefab_Obj		= null;

		// The standard path loads the "ast_"-prefixed prefab from the GameManager bundle, and
		// falls back to the enemy data's own prefab when no bundle exists.
		if	( flagNo == 0 ) {											// 標準
			// 変身後の生成
			AssetBundle assetb = Singleton<GameManager>.Instance.GetEnemyAssetBundle(pre_enemy.m_EnemyData.PrefabName );
			if( assetb != null ) {
				prefab_Obj = assetb.LoadAsset( "ast_" + pre_enemy.m_EnemyData.PrefabName, typeof(GameObject) );
				enemyObj = Instantiate( prefab_Obj, pos , base.transform.rotation) as GameObject;
			}
			else {
				enemyObj = Instantiate( ClientData.GetEnemyData(pre_enemy.m_EnemyData.ID).LoadPrefab() , pos , base.transform.rotation) as GameObject ;
			}
			assetb = null;
		} else {
			// DLC
			int assetID	= AssetBundleLoader.GetAssetBundleID(flagNo);
			if( prefab_Obj == null ){
				AssetBundle assetb = Singleton<AssetBundleLoader>.Instance.GetAssetBundle((AssetBundleLoader.E_DLC_ID)assetID);
				prefab_Obj = assetb.LoadAsset( pre_enemy.m_EnemyData.PrefabName, typeof(GameObject) );
			}
			enemyObj = Instantiate( prefab_Obj , pos , base.transform.rotation) as GameObject ;
		}
		
		// Parented under the manager, with local height fixed at 0.6 whatever pos.y was.
		enemyObj.transform.parent = base.transform;

        Vector3 temppos = enemyObj.transform.localPosition;
        temppos.y = 0.6f;
        enemyObj.transform.localPosition = temppos;

        // Runs before SetupEnemyComponent, which skips Billboard and renderer setup for objects
        // tagged MAP_OBJ.
        SetMapObj(enemyObj, pre_enemy.GetEnemyArrange());

		Enemy newEnemy = null;
		SetupEnemyComponent( enemyObj, ref newEnemy );
		// The replacement takes over the predecessor's enemy ID, arrangement, cell and action
		// count. The boss flag is the one captured before the predecessor is destroyed.
		newEnemy.Init( pre_enemy.EnemyID, isBoss, pre_enemy.GetEnemyArrange(), bossRushId );
        newEnemy.SetCellPosition(pre_enemy.CellIndexX, pre_enemy.CellIndexY, bossRushId);
        newEnemy.SetActionCnt(pre_enemy.currentActionCnt);
        Billboard bb = newEnemy.gameObject.GetComponent<Billboard>();
        if (bb != null)
        {
            bb.viewPoint = true;
        }

        newEnemy.SetupStatusAll(null,false);
        // At this point pre_enemy is still in enemyList, so the list briefly holds both enemies
        // until DeleteEnemyUnit below removes the old one.
        AddEnemyToList(newEnemy);

        //アニメーションのセットする
        string animationPath = "";
        // Picks the to-battle clip for a boss or a regular enemy. With a six-unit party, "_6" is
        // appended, e.g. ROOT_ANIM_BOSS_TOB becomes ROOT_ANIM_BOSS_TOB + "_6".
        if (isBoss)
        {
            animationPath = Enemy.ROOT_ANIM_BOSS_TOB;
        } else {
            animationPath = Enemy.ROOT_ANIM_ZAKO_TOB;
        }
        if (Party.GetUnitMaxNum() == 6)
        {
            animationPath += "_6";
        }
        
        AnimationClip anim = AssetLoader.Load(GlobalDefines.DIR_ANIM_PATH + animationPath) as AnimationClip;

        Animation anime = enemyObj.GetComponent<Animation>();
        // The clip is registered under ANIM_TO_BATTLE and made the default clip; AlwaysAnimate
        // keeps it animating even when off screen.
        anime.AddClip(anim, GlobalDefines.ANIM_TO_BATTLE);
        anime.clip = anim;
        anime.cullingType = AnimationCullingType.AlwaysAnimate;

        enemyObj = null;
		prefab_Obj = null;

        // Deletion comes before registration. DeleteEnemyUnit nulls currentEnemy, so
        // SetCurrentBattleEnemy only increments the new enemy and never decrements the destroyed
        // one.
        DeleteEnemyUnit(pre_enemy);

        SetCurrentBattleEnemy(newEnemy);

        if (isBoss)
        {
            newEnemy.PlayAppearAnimation_ForBoss();
        }

        return newEnemy;
    }

    /// <summary>
    /// Destroys at once, without touching RefCount or the level panel, unlike RemoveEnemy and
    /// RemoveEnemyImmediatly.
    /// </summary>
    public void DeleteBoss(Enemy deleteEnemy)
    {
        DeleteEnemyUnit(deleteEnemy);
    }

	/// <summary>
	/// エネミーの生成
	/// </summary>
	private Enemy CreateEnemy( int enemyID, MasterDataRTD.EnemyArrange enemyArrange, Vector3 pos, bool open = false )
	{
		EnemyData enemyData		= ClientData.GetEnemyData(enemyID);
		string prefabName		= enemyData.PrefabName;
		GameObject enemyObj		= null;
		Object prefab_Obj		= null;
		AssetBundle assetb		= null;
		
		// Non-book unit enemies are instantiated from their DLC bundle right away. Book symbols
		// only switch prefabName to a colour-numbered book prefab and fall through to the bundle
		// lookup below, e.g. colour 3 gives "ms00_book_el_03".
		if( enemyData.IsUnitEnemy() ) {
			if(!enemyData.IsBookSymbol()){
				int id = AssetBundleLoader.GetAssetBundleID(enemyData.Flag_No);
				if( prefab_Obj == null ) {
					assetb = Singleton<AssetBundleLoader>.Instance.GetAssetBundle((AssetBundleLoader.E_DLC_ID)id);
					prefab_Obj = assetb.LoadAsset( enemyData.PrefabName, typeof(GameObject) );
				}
				enemyObj = Instantiate( prefab_Obj, pos, base.transform.rotation) as GameObject ;
			}
			else {
				int color = ConvertServerToClient.UnitEnemySymbolToBookColor(enemyData.Enemy_Symbol);
				prefabName = "ms00_book_el_0" + color.ToString();
			}
		}
		
		// enemyObj is still null here for every enemy except non-book unit enemies.
		if( enemyObj == null ) {
			if( enemyData.IsExpBall() ) {
				// 経験値ボール
				// ユニットに依存しないので新規生成.
				if( enemyData.Type == 53 ) {
					if( open == true ) {
						//開いている経験値ボール
						enemyObj = new GameObject( enemyData.PrefabName );
						GameObject FootEffect = null;
						if( enemyData.PrefabName == "Exp_ball_01" || enemyData.PrefabName == "Exp_Ball_01" || enemyData.PrefabName == "Exp_Ball_L" ) {
							FootEffect = Singleton<MapGimmickManager>.Instance.PopExpBall_L().gameObject;
						} else if( enemyData.PrefabName == "Exp_ball_03" || enemyData.PrefabName == "Exp_Ball_03" || enemyData.PrefabName == "Exp_Ball_S" ) {
							FootEffect = Singleton<MapGimmickManager>.Instance.PopExpBall_S().gameObject;
						}
						if( FootEffect != null ) {
							FootEffect.transform.position		= enemyObj.transform.position;
							FootEffect.transform.parent	= enemyObj.transform;
						}
					} else {
						//閉じている経験値ボール
						enemyObj = new GameObject( enemyData.PrefabName );
					}
					// The MAP_OBJ tag makes SetupEnemyComponent skip adding a Billboard and
					// renderer.
					enemyObj.tag		= "MAP_OBJ";
					enemyObj.transform.position = pos;
					enemyObj.transform.rotation = base.transform.rotation;
				} else {
					//昔の大木ぽんの辺り
					if	( enemyData.PrefabName == "Exp_Ball_01" || enemyData.PrefabName == "Exp_ball_01" ) enemyData.PrefabName = "Exp_Ball_L";
					if	( enemyData.PrefabName == "Exp_Ball_03" || enemyData.PrefabName == "Exp_ball_03" ) enemyData.PrefabName = "Exp_Ball_S";
					
					GameObject eveEnemyPrefab	= AssetLoader.Load<GameObject>( "MapEvent/" + enemyData.PrefabName );
					enemyObj		= Instantiate( eveEnemyPrefab , pos , eveEnemyPrefab.transform.rotation) as GameObject ;
				}
			} else {
				// ユニットに依存するプレハブを生成.
				assetb = Singleton<GameManager>.Instance.GetEnemyAssetBundle(prefabName);
				if( assetb != null ) {
					prefab_Obj	 = assetb.LoadAsset( "ast_" + prefabName, typeof(GameObject) );
					GameObject src = prefab_Obj as GameObject;

					src.name = prefabName;
					enemyObj = Instantiate( prefab_Obj, pos, src.transform.rotation ) as GameObject ;
					assetb = null;
				}
				else {
					GameObject prefab_tmp = enemyData.LoadPrefab();
					enemyObj = Instantiate(prefab_tmp, pos, prefab_tmp.transform.rotation) as GameObject ;
					m_OriginalObjList.Add( prefab_tmp );
				}
				
				assetb = null;
			}
            enemyObj.transform.parent = base.transform;
		}else{
            //リボンを渡されたときの処理
			// 戦闘後の経験値ボール
			enemyObj.transform.parent = base.transform;
			Vector3 tmpPos = enemyObj.transform.localPosition;
			tmpPos.y = 0.6f;
			enemyObj.transform.localPosition = tmpPos;
		}
		
		SetMapObj(enemyObj, enemyArrange);
		
		Enemy spawned_enemy	= null;
		SetupEnemyComponent(enemyObj, ref spawned_enemy);
		// Init is given isBoss false and no boss-rush ID.
		spawned_enemy.Init(enemyID, false, enemyArrange);
		
		// In DvG quests, every enemy spawned through here also gets a symbol panel.
		if (Singleton<GameManager>.Instance.questSytemType == GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG) {
			AddDVGSymbol(spawned_enemy);
		}
		// A closed type 53 enemy is hidden, while an open one stays visible. For all other types,
		// open sets mb_LifeHalf.
		bool isHiddenEnemy = HiddenEnemy(enemyData); 
		if (isHiddenEnemy) {
			if (!open) {
				spawned_enemy.SetHidden();
			}
		} else if (open) {
			// open&そもそも物理攻撃無効なら.
			spawned_enemy.mb_LifeHalf = true;
		}
		
		enemyObj	= null;
		prefab_Obj	= null;
		
		return spawned_enemy;
	}
	
	/// <summary>
	/// Add spawned enemy which is appeared on the field,
	/// to the sequential list of the enemies so that
	/// the cell index is ascending order.
	/// </summary>
	private void AddEnemyToList( Enemy enemy )
	{
		// When the last entry's cellPosIdx is not larger, the enemy is appended. Otherwise the
		// loop scans back to the first slot whose predecessor is less or equal. Example: [2,5,9]
		// with 6 stops at insertIndex 2, because entry 1 is 5, giving [2,5,6,9]. Equal indices go
		// after existing ones.
		int insertCellPosIdx = enemy.cellPosIdx;
		
		int count		= enemyList.Count;	// current count of the numner of the spawned enemies.
		int insertIndex	= count;			// index of the insert position.
		
		if( count > 0 )
		{
			// If the last enemy has the larger cell index than the insert enemy,
			// we search the insertion index backward from the end.
			if( enemyList[count-1].cellPosIdx > insertCellPosIdx )
			{
				for( ; insertIndex > 0; insertIndex-- )
				{
					if( enemyList[insertIndex-1].cellPosIdx <= insertCellPosIdx )
					{
						break;
					}
				}
			}
		}
		
		if( insertIndex < 0 ) {
			enemyList.Insert( 0, enemy );
		}
		else if( insertIndex >= count ) {
			enemyList.Add( enemy );
		}
		else {
			enemyList.Insert( insertIndex, enemy );
		}
		
		// Order check over the whole list on every insert; it logs an error for each adjacent pair
		// out of order.
		for( int j=0; j<enemyList.Count-1; j++ ) {
			if( enemyList[j].cellPosIdx > enemyList[j+1].cellPosIdx ) {
				Debug.LogError( ">>>> enemyList sequence error. [" + j + "]" );
			}
		}
	}

    private void AddDVGSymbol(Enemy enemy)
    {
        GameObject prefab;
        // The prefab is the enemy's existing symbol when it has one, else m_SymbolObjPref, else
        // the DvG event panel from Resources.
        if (enemy.m_SymbolObj == null)
        {
            if (m_SymbolObjPref == null)
            {
                prefab = Resources.Load("Level/DvG/DvG_event_panel", typeof(GameObject)) as GameObject;
            }
            else
            {
                prefab = m_SymbolObjPref;
            }
        }
        else
        {
            prefab = enemy.m_SymbolObj.gameObject;
        }
        if (prefab != null)
        {
            // The prefab must carry EnemySymbolObject. The clone sits at the enemy's local
            // position under the manager with identity rotation and unit scale, and becomes the
            // enemy's m_SymbolObj.
            GameObject symbolObj = GameObject.Instantiate(prefab) as GameObject;
            EnemySymbolObject symbol = symbolObj.GetComponent<EnemySymbolObject>();
            symbol.transform.parent = base.transform;
            symbol.transform.localPosition = enemy.transform.localPosition;
            symbol.transform.rotation = Quaternion.identity;
            symbol.transform.localScale = Vector3.one;
            symbol.SetupByEnemy(enemy);
            enemy.ChangeSymbolObject();
            enemy.m_SymbolObj = symbol;
        }
    }

    /// <summary>
    ///  Add enemy to level.
    /// </summary>
    /// <returns>Spawned enemy.</returns>
    public Enemy AddEnemy(int enemyID, MasterDataRTD.EnemyArrange enemyArrange, int cellx, int celly, Vector3 pos, bool open = false)
    {
		// When the cell already holds an enemy, it only gains a RefCount and moves to pos while
		// keeping its current height; enemyID, enemyArrange and open are then ignored.
		Enemy enemy = GetCellTopEnemy( cellx, celly );
		if( enemy )
		{
			// Enemy is already exist in the table.
			enemy.RefCount++;
			GameObject enemyObj	= enemy.gameObject;
			pos.y = enemyObj.transform.position.y;
			enemyObj.transform.position = pos;
			if (enemy.m_SymbolObj != null)
			{
				enemy.m_SymbolObj.SetPositionByEnemy(enemy);
			}
		}else{
			enemy = CreateEnemy( enemyID, enemyArrange, pos, open );
			
			if( enemy != null ) {
				// SetCellPosition runs before AddEnemyToList, which orders the list by cellPosIdx.
				enemy.SetCellPosition(cellx, celly, 0);
				
				AddEnemyToList(enemy);
				
				// In multiplayer, the level from the cell's instance data is applied. An exp ball
				// spawned during battle without instance data has its colour updates disabled
				// until ShowAlive re-enables them.
				if(ResidentManager.IsMultiplay()) {
					EnemyInstData enemyInst
						= CellPanelManager.Instance.GetEnemyInstData( cellx, celly, 0 );
					if( enemyInst != null ) {
						enemy.LevelUpStatus(enemyInst.m_Level);
					} else if( enemy.IsExpBall() && (GameStatusApp.Instance.CurrentGameState == GameStatusManager.GameState.GameStateBattle) ) {
						// 戦闘中は配信してこないのでレベル補正きかない.
						// ロードしたリソースにあるデフォルト色はレベル:1で固定.
						// 戦闘中に売られたら購入者は全くのゼロからのスタートで補正なしで入ってくる.
						enemy.SetEnableUpdateColor(false);
					}
				}
			}
		}
		
		return enemy;
	}

	/// <summary>
	/// エネミーの生成
	/// </summary>
	public Enemy AddBoss( int enemyID, MasterDataRTD.EnemyArrange enemyArrange, int cellx, int celly, Vector3 pos, int bossRushId)
	{
		// Uses the same reuse rule as AddEnemy, but moves the existing boss to the full pos,
		// height included.
		Enemy enemy = GetEnemy(cellx, celly);
		if( enemy )
		{
			// すでに生成されていたら何もしない
			enemy.RefCount++;
			GameObject enemyObj	= enemy.gameObject;
			enemyObj.transform.position = pos;
		}else{
			EnemyData enemyData		= ClientData.GetEnemyData(enemyID);
			string prefabName		= enemyData.PrefabName;
			bool isBookSymbol		= false;
			AssetBundle assetb		= null;
			GameObject enemyObj		= null;
			Object prefab_Obj		= null;
			
			// Only non-book unit enemies with a nonzero Flag_No get a DLC bundle here. Flag_No 0
			// and book symbols fall back to the "ast_" GameManager bundle, then to the data
			// prefab.
			if( enemyData.IsUnitEnemy() ) {
				if(!enemyData.IsBookSymbol()){
					int id = AssetBundleLoader.GetAssetBundleID(enemyData.Flag_No);
					if( enemyData.Flag_No != 0 ) {
						assetb	= Singleton<AssetBundleLoader>.Instance.GetAssetBundle((AssetBundleLoader.E_DLC_ID)id);
					} else {
						assetb	= null;
					}
				}
				else {
					int color = ConvertServerToClient.UnitEnemySymbolToBookColor(enemyData.Enemy_Symbol);
					prefabName = "ms00_book_el_0" + color.ToString();
					isBookSymbol = true;
				}
			}
			
			// プレハブオブジェクトを生成
			int idx	= -1;
			if( idx >= 0 ) {
				enemyObj = Instantiate( m_OriginalObjList[idx], pos , base.transform.rotation) as GameObject ;
			}
			else
			{
				if( assetb != null )
				{
					Debug.LogWarning(">AssetBundel : " + assetb.name);
					Debug.LogWarning(">PrefabName : " + enemyData.PrefabName);
					prefab_Obj = assetb.LoadAsset( enemyData.PrefabName, typeof(GameObject) );
					enemyObj = Instantiate( prefab_Obj, pos , base.transform.rotation) as GameObject ;
				}
				else
				{
					assetb = Singleton<GameManager>.Instance.GetEnemyAssetBundle(prefabName);
					if( assetb != null )
					{
						prefab_Obj = assetb.LoadAsset( "ast_" + prefabName, typeof(GameObject) );
						enemyObj = Instantiate( prefab_Obj, pos , base.transform.rotation) as GameObject ;
					}
					else
					{
						enemyObj = Instantiate( ClientData.GetEnemyData(enemyID).LoadPrefab() , pos , base.transform.rotation) as GameObject ;
					}
				}

				assetb = null;
			}

			SetMapObj(enemyObj, enemyArrange);

			// SetupEnemyComponent finds or adds the Enemy component, which the GetComponent below
			// returns again.
			SetupEnemyComponent(enemyObj, ref enemy);

			// Setting transform.parent keeps the world position, so the boss stays at pos.
			enemyObj.transform.parent = base.transform;

			enemy = enemyObj.GetComponent<Enemy>();

			enemy.Init(enemyID, true, enemyArrange, bossRushId);

            enemy.SetCellPosition(cellx, celly, bossRushId);
			AddEnemyToList(enemy);

			// Book-symbol bosses are deactivated after registration; they stay in enemyList and
			// are still found by cell lookups.
			if	( isBookSymbol == true ) enemyObj.SetActive( false );	// なんか消す

			enemyObj = null;
			prefab_Obj = null;
		}
		
		return enemy;
	}

    private void SetMapObj(GameObject rootObj, MasterDataRTD.EnemyArrange enemyArrage)
    {
        // Types 20, 21 and 29 are tagged MAP_OBJ; null arguments or other types leave the tag
        // unchanged.
        if (enemyArrage != null && rootObj != null)
        {
            switch (enemyArrage.enemyData.Type)
            {
                case 20:
                case 21:
                case 29:
                    if (rootObj.tag != "MAP_OBJ")
                    {
                        rootObj.tag = "MAP_OBJ";
                    }
                    break;

            }
        }

    }

    private void SetupEnemyComponent(GameObject rootObj, ref Enemy enemy)
    {

        // Reuses an existing Enemy component or adds one.
        enemy = rootObj.GetComponent<Enemy>();
        if (enemy == null)
        {
            enemy = rootObj.AddComponent<Enemy>();
        }


        // Only objects not tagged MAP_OBJ get a Billboard and, if they lack a renderer, a
        // MeshRenderer that neither casts nor receives shadows.
        if (rootObj.tag != "MAP_OBJ")
        {
            Billboard bb = rootObj.GetComponent<Billboard>();
            if (bb == null)
            {
                bb = rootObj.AddComponent<Billboard>();
            }

            Renderer r = rootObj.GetComponent<Renderer>();
            if (r == null)
            {
                r = rootObj.AddComponent<MeshRenderer>();
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                r.receiveShadows = false;
            }
        }

        // The search includes the root and active descendants; only the first transform named
        // "move" gets an AnimationController.
        Transform[] obj = rootObj.GetComponentsInChildren<Transform>();
            
        for(int i = 0; i < obj.Length;i++)
        {
                if (obj[i].name.Equals("move"))
                {
                 obj[i].gameObject.AddComponent<AnimationController>();
                 break;
                }
        }
    }

	/// <summary>
	/// Removes the enemy and destory on next frame.
	/// </summary>
	/// <param name="enemy">Enemy to be removed.</param>
	public void RemoveEnemy( Enemy enemy )
	{
		// Only lowers the count; LateUpdate destroys the enemy once CanRelease returns true.
		enemy.RefCount--;
	}

    /// <summary>
    /// Removes the enemy immediatly
    /// </summary>
    public void RemoveEnemyImmediatly(Enemy enemy)
    {

        // Clears the enemy from its level panel, when the panel manager and panel exist, then
        // unloads and destroys it this frame; RefCount is not changed.
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (enemyList[i] == enemy)
            {
                if (Singleton<LevelPanelManager>.Instance != null)
                {
                    LevelPanel panel = Singleton<LevelPanelManager>.Instance.GetLevelPanel(
                        enemy.CellIndexX, enemy.CellIndexY, false);
                    if (panel != null)
                    {
                        panel.RemoveEnemy();
                    }
                }

                enemyList[i].UnLoad();
                GameObject.Destroy(enemyList[i].gameObject);
                enemyList.RemoveAt(i);
                break;
            }
        }
    }
	
	/// <summary>
	/// セル上のエネミー取得
	/// </summary>
	/// <param name="cellX">セル番地X</param>
	/// <param name="cellY">セル番地Y</param>
	public Enemy GetCellTopEnemy(int cellX, int cellY)
	{
		Enemy topEnemy = null;
		
		// Gives the same result as GetEnemy for the cell.
		topEnemy = GetEnemy(cellX, cellY);
		
		return topEnemy;
	}

	/// <summary>
	/// Gets the enemy by cell index.
	/// </summary>
	public Enemy GetEnemy(int cellx, int celly)
	{
		// Returns the first enemy in list order whose cell matches, or null.
		int length = enemyList.Count;
		for( int i=0; i<length; i++ ) {
			Enemy enemy = enemyList[i];
			if( enemy.CellIndexX == cellx && enemy.CellIndexY == celly ) {
				return enemy;
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the enemy by sequential enemy id of the inst data.
	/// </summary>
	public Enemy GetEnemy(int instanceID)
	{
		Enemy returnObj = null;
		int totalEnemyCount = (enemyList == null)? 0: enemyList.Count;
		// Null entries are skipped; returns null when no instanceId matches.
		for( int i=0; i<totalEnemyCount; i++ ) {
			Enemy enemy = enemyList[i];
			if( enemy == null ) continue;
			if( instanceID == enemy.instanceId ) {
				returnObj = enemy;
				break;
			}
		}
		return returnObj;
	}

	/// <summary>
	/// 移動できるようにする
	/// </summary>
	public void ShowAlive()
	{
		foreach( Enemy enemy in enemyList )
		{
			// Only living enemies are shown; exp balls also get back the colour updates that
			// AddEnemy may have disabled.
			if( enemy.IsAlive() == true )
			{
				enemy.Show();
				if	( enemy.IsExpBall() ) enemy.SetEnableUpdateColor( true );	// updateで処理ストップしてたのでここで戻す
			}
		}
	}

	/// <summary>
	/// 全エネミーを移動不能にする
	/// </summary>
	public void HideAll()
	{
		foreach( Enemy enemy in enemyList )
		{
			enemy.Hide();
		}
	}

	/// <summary>
	/// 現在対象以外を移動不能にする
	/// </summary>
	public void HideAllButCurrent()
	{
		foreach( Enemy enemy in enemyList )
		{
			if( enemy != currentEnemy )
			{
				enemy.Hide();
			}
		}
	}
	
	
	/// <summary>
	/// オーダー情報に基づいて不要なエネミーを削除する
	/// </summary>
	public void DeleteEnemyAfterOrderQuest()
	{
		// For each server entry whose flag is false, the enemy in that cell is killed, made fully
		// transparent, forced to RefCount 0 and flagged, so LateUpdate can release it once
		// CanRelease allows. Cells without an enemy are ignored.
		if( ClientData.m_LastGetEnemyInfo != null ){
			for( int i=0;i<ClientData.m_LastGetEnemyInfo.Length;i++ )
			{
				EnemyInfo enemyinfo = ClientData.m_LastGetEnemyInfo[i];

				Enemy enemy = Singleton<EnemyManager>.Instance.GetEnemy( enemyinfo.x, enemyinfo.y );
				if( enemy != null ){
					if( enemyinfo.flag == false ){
						enemy.Killed();
						enemy.SetAlpha(0.0f , 0.0f);
						enemy.RefCount=0;
						enemy.KillFlg=true;
					}
				}
			}
		}
	}

	
	/// <summary>
	/// マスターデータを解析してエネミーのリソースを用意する
	/// </summary>
	public void ResourceLoad(int[] uniqueEnemyIdArray)
	{
		GameObject originalObj	= null;
		Texture2D originalTex	= null;
		Material originalMat	= null;
		
		bool texAlreadyLoaded	= false;
		
		AssetBundle enemyAssetb	= null;
		string prefabName		= null;
		
		// Unit enemies use the book prefab: colour-numbered for book symbols, "ms00_book_el_00"
		// otherwise. Any other enemy uses its own prefab name.
		for( int i=0; i<uniqueEnemyIdArray.Length; i++ ) {
			originalObj		= null;
			originalTex		= null;
			originalMat		= null;
			texAlreadyLoaded	= false;
			EnemyData ed = ClientData.GetEnemyData( uniqueEnemyIdArray[i] );
			
			if( ed.IsUnitEnemy() ) {
				if(ed.IsBookSymbol()){
					int color = ConvertServerToClient.UnitEnemySymbolToBookColor(ed.Enemy_Symbol);
					prefabName = "ms00_book_el_0" + color.ToString();
				}else{
					prefabName = "ms00_book_el_00";
				}
			}else{
				prefabName = ed.PrefabName;
			}
			enemyAssetb	= Singleton<GameManager>.Instance.GetEnemyAssetBundle(prefabName);
			if( enemyAssetb != null ) {
				originalObj = enemyAssetb.LoadAsset( "ast_" + prefabName, typeof(GameObject) ) as GameObject ;
				originalObj.name = prefabName;
				m_OriginalObjList.Add(originalObj);
				
				// The texture comes from Tex when it is set and not "0", otherwise from the prefab
				// name. When Tex was used, the material is renamed to Tex and given that texture.
				if( ed.Tex != null && "0" != ed.Tex ) {
					originalTex = enemyAssetb.LoadAsset( ed.Tex, typeof(Texture2D) ) as Texture2D ;
					texAlreadyLoaded = true;
				} else {
					originalTex = enemyAssetb.LoadAsset( prefabName, typeof(Texture2D) ) as Texture2D ;
				}
				
				if( originalTex != null ) {
					m_OriginalTexList.Add(originalTex);
				}
				
				originalMat = enemyAssetb.LoadAsset( prefabName, typeof(Material) ) as Material ;
				
				if( originalMat != null ) {
					if( texAlreadyLoaded ) {
						originalMat.name = ed.Tex;
						originalMat.mainTexture = originalTex;
					}
					
					m_OriginalMatList.Add(originalMat);
				}
				
				originalObj = null;
				originalTex = null;
				originalMat = null;
			}
			else {
				// Without a bundle, the data prefab and the texture under EnemyTexturePath are
				// cached; the texture is added even when the load returns null.
				GameObject prefab_tmp = ed.LoadPrefab();
				m_OriginalObjList.Add(prefab_tmp);
				
				originalTex = AssetLoader.Load( EnemyData.EnemyTexturePath + ed.Tex ) as Texture2D ;
				m_OriginalTexList.Add(originalTex);
			}
			
			enemyAssetb = null;
		}
	}

	/// <summary>
	/// 宝箱のマテリアルを渡す
	/// </summary>
	public Material GetEnemyMaterial(string name)
	{
		Material mat = null;
		
		// ここでリストをサーチ
		for( int i = 0; i < m_OriginalMatList.Count; i++ )
		{
			if( m_OriginalMatList[i].name == name )
			{
				mat = m_OriginalMatList[i];
				break;
			}
		}
		return mat;
	}

	/// <summary>
	/// パデュエットパーティを終了した場合に呼ばれる
	/// </summary>
	public void EnemyPauseAll()
	{
		// ここでリストをサーチ
		for( int i = 0; i < enemyList.Count; i++ )
		{
			// Pauses animation on every listed enemy; EnemyAnimRelease replays them.
			enemyList[i].AnimPause();
		}
	}

	/// <summary>
	/// パデュエットパーティを終了した場合に呼ばれる
	/// </summary>
	public void EnemyAnimRelease()
	{
		// ここでリストをサーチ
		for( int i = 0; i < enemyList.Count; i++ )
		{
			enemyList[i].AnimReplay();
		}
	}
	
	/// <summary>
	/// 隠しモンスター判定処理
	/// </summary>
	bool HiddenEnemy( EnemyData ed )
	{
		bool hidden = false;
		
		switch( ed.Type )
		{
		// Type 53 is the only hidden type.
		case 53:
			hidden = true;
			break;
		}
		
		return hidden;
	}

	/// <summary>
	/// 樹木ポンの経験値受け渡し処理
	/// </summary>
	public int GetEnemyExp( Enemy enemy )
	{
		int exp			= 0;
		int attack	= 0;
		int life		= 0;

		// Takes the rewards from the first server entry whose cell matches the enemy; all three
		// stay zero when none matches.
		if (ClientData.m_LastGetEnemyInfo != null)
		{
			for (int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i++)
			{
				EnemyInfo info = ClientData.m_LastGetEnemyInfo[i];
				if (enemy.CellIndexX == info.x && enemy.CellIndexY == info.y)
				{
					exp			= info.unit_exp;
					attack	= info.unit_attack;
					life		= info.unit_life;
					break;
				}
			}
		}
		
		
		// In multiplayer, footprint exp balls ignore the server value and use the quest's
		// footprint_exp, or 1 when no quest is selected.
		if ( Singleton<ResidentManager>.Instance.isMultiplay && enemy.m_EnemyData.IsFootPrintExpBall() )
		{
			if( ClientData.m_SelectedMultiQuest != null ) {
				 exp = ClientData.m_SelectedMultiQuest.footprint_exp;
			} else {
				exp = 1;
			}
		}
		
		// The pickup sound plays when any of the three rewards is positive.
		if ( exp > 0 || attack > 0 || life > 0 ){
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
		}

		// 経験値獲得演出
		if	( exp > 0 )
		{
			// m_ExpEveSize is projected to the screen through the main camera, then back into
			// UI-camera world space with depth 5. Unit exp is added only if the counter was
			// created.
			Vector3 tmpPos = Singleton<FieldObjectManager>.Instance.m_CameraMain.WorldToScreenPoint(Singleton<FieldObjectManager>.Instance.m_ExpEveSize);
			Vector3 tmpPos2 = Singleton<FieldObjectManager>.Instance.m_CameraUI.ScreenToWorldPoint(tmpPos);
			tmpPos2.z = 5.0f;
			
			var expCounter = UICounterFactory.ExpCreate(exp, tmpPos2, true, UIExpCounter.E_TYPE.MAP, true);
			if( expCounter != null ) {
				expCounter.SetColor(GlobalDefines.GetExpColor);
				PlayerData.AddUnitExp(exp);
			}
		}

		if	( attack > 0 )
		{
			// AT Up
			Party.atkUpFix_Ball += attack;
			
			Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
			Singleton<UIStatusManager>.Instance.SetPlayerUIEnable( true );
		}

		if	( life > 0 )
		{
			// HP/MAXHP UP
			Party.AddMaxLife( life );
			// Raises max life and then passes -life to FluctuationLife.
			Party.FluctuationLife(-life, false);
		}

		return exp;
	}
	
	
	public void UpdateEnemyLife()
	{
		// Pulls life from instance data into living enemies that are not exp balls. In
		// multiplayer, it skips the enemy on the current cell while the local player is battling,
		// and enemies left dead are killed and removed after the loop.
		bool isMultiplayBattling = MultiplayQuestManager.IsLocalPlayerBattling();
		int currentCellX = LevelCellManager.Instance.CurrentX;
		int currentCellY = LevelCellManager.Instance.CurrentY;

		m_RemoveEnmey.Clear();
		int enemyCount = enemyList.Count;
		for( int i=0; i<enemyCount; i++ ) {
			Enemy enemy = enemyList[i];
			if	( enemy.IsExpBall()													) continue;	//さくり
			if	( !enemy.IsAlive()													) continue;
			if( isMultiplayBattling
				&& enemy.CellIndexX == currentCellX 
				&& enemy.CellIndexY == currentCellY ) {
				continue;
			}
			EnemyInstData instData
				= CellPanelManager.Instance.GetEnemyInstData(enemy.instanceId);
			if( instData != null ) {
				enemy.Life = instData.m_Life;
				if( !enemy.IsAlive() ) {
					enemy.Killed();
					m_RemoveEnmey.Add(enemy);
				}
			}
		}
		
		foreach( Enemy enemy in m_RemoveEnmey ) {
			RemoveEnemyImmediatly(enemy);
		}
		m_RemoveEnmey.Clear();
	}

	/// <summary>
	/// Writes only the stored instance data; the visible enemy receives it on the next
	/// UpdateEnemyLife.
	/// </summary>
	public void UpdateEnemyInstanceLife(int instId, int life)
	{
		EnemyInstData instData
			= CellPanelManager.Instance.GetEnemyInstData(instId);
		if( instData != null ) {
			instData.m_Life = life;
		}
	}
	
	
	public void UpdateEnemyLifeToHalf(int instId)
	{
		EnemyInstData instData
			= CellPanelManager.Instance.GetEnemyInstData(instId);
		if( instData != null
			 && instData.IsAlive() ) {
			// Integer halving with a floor of 1: life 7 becomes 3, and life 1 becomes 0 and then
			// 1. Only living entries are changed.
			instData.m_Life = instData.m_Life / 2;
			if( instData.m_Life <= 0 ) {
				instData.m_Life = 1;
			}
		}
	}

	/// <summary>
	/// 現在のセルのエネミーを表示する
	/// </summary>
	public void ShowEnemy( int cellX, int cellY)
	{
		// Looks up and shows the enemy at the cell manager's current position.
		Enemy enemy = GetEnemy(CellPanelManager.Instance.CurrentX, CellPanelManager.Instance.CurrentY );
		if( enemy != null )
		{
			enemy.Show(true);
		}
	}

	/// <summary>
	/// 透明度をセットする
	/// </summary>
	public void SetEnemyAlpha( int cellX, int cellY, float alpha, float time)
	{
		// 透明化
		Enemy enemy = Singleton<EnemyManager>.Instance.GetEnemy( cellX, cellY );
		// Does nothing when no enemy occupies the cell.
		if( enemy != null )
		{
			enemy.SetAlpha(alpha, time);
		}
	}
}
