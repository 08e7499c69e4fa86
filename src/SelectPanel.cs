/*
 * Drives one selectable panel in a linked row of panels, in two input modes that
 * SelectPanelManager chooses. In field mode the player drags a panel and releases it on itself to
 * move the party one step. That step pays or gains soul, runs move skills, advances turns and
 * draws the next panel. In battle mode the player drags across panels that SelectPanelManager
 * accepts as similar, and releasing over a panel or the manager sends the chain. Panel data comes
 * from NextPanelData or PanelDeck through PopPanel, which also moves this panel to the left end of
 * the row. Init caches the scale and collider size that dragging and the isConnected setter later
 * restore from.
 */
using UnityEngine;

/// <summary>
/// セレクトパネル.
/// </summary>
public class SelectPanel : MonoBehaviour
{
    /// <summary>パネルのロック解除ターン.</summary>
    public int CheckNum = -1;

    /// <summary>パネルのデータ.</summary>
    public Panel PanelData;

    /// <summary>次のパネル情報.</summary>
    public Panel NextPanelData;

    /// <summary>クラスのスプライト.</summary>
    public UISprite ClassObject;

    /// <summary>パネルのスプライト.</summary>
    public UISprite PanelObject;

    // ReSharper disable once InconsistentNaming
    /// <summary>ドラッグ開始時に指した位置のパネルに類似しているか.</summary>
    private bool mb_Connected;

    /// <summary>ドラッグ中か.</summary>
    private bool mb_Dragging;

    /// <summary>初期位置.</summary>
    private Vector3 homePosition = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>初期拡大率.</summary>
    private Vector3 homeScale = new Vector3(1.0f, 1.0f, 1.0f);

    /// <summary>類似前の当たり判定のサイズ.</summary>
    private Vector3 collScale = new Vector3(1.0f, 1.0f, 1.0f);

    /// <summary>クラスオブジェクトの拡大率.</summary>
    private Vector3 classObjectBaseScale = new Vector3(1.0f, 1.0f, 1.0f);

    /// <summary>左に繋がれている選択パネル.</summary>
    public SelectPanel LeftPanel;

    /// <summary>右に繋がれている選択パネル.</summary>
    public SelectPanel RightPanel;

    /// <summary>上に隣接されてるパネル.</summary>
    public SelectPanel UpPanel;

    /// <summary>下に隣接されてるパネル.</summary>
    public SelectPanel DownPanel;

    /// <summary>SPパネルか.</summary>
    public bool isSpPanel = false;

    /// <summary>SPパネルエフェクト.</summary>
    public ParticleSystem m_SpParticle;

    /// <summary>移動済みか.</summary>
    public bool mb_Used = false;

    /// <summary>ランダムで繋がってるかの判定.</summary>
    public bool mb_MoveRandom = false;

    /// <summary>ギミック(パネルカウンター)使用の判定.</summary>
    private bool m_EnablePanelDifferCounter = false;

    /// <summary>当たり判定.</summary>
    private BoxCollider m_PanelCollider;

    #region クラス別画像.

    /// <summary>
    /// Indexed by PanelData.WayIndex, with 11 entries for indexes 0 to 10. The four class tables
    /// below are indexed by the PANEL_ACTION_CLASS value cast to int, with five entries each in the
    /// same order: sword, lance, bow, magic, recover. Nothing checks the bounds, so an index
    /// outside these ranges throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] panelSpriteName =
    {
        "panel_two",
        "panel_three_a",
        "panel_three_b_01",
        "panel_three_b_02",
        "panel_four_a",
        "panel_four_c_01",
        "panel_four_c_02",
        "panel_four_b_01",
        "panel_four_d_01",
        "panel_four_b_02",
        "panel_four_d_02"
    };

    /// <summary>通常時のクラスパネル画像.</summary>
    private static readonly string[] classSpriteName = 
    {
        "panel_sword", 
        "panel_lance",
        "panel_bow",
        "panel_magic",
        "panel_recover"
    };

    /// <summary>選択中のクラスパネル画像.</summary>
    private static readonly string[] classSpriteNameSelected = 
    {
        "panel_sword_select", 
        "panel_lance_select",
        "panel_bow_select",
        "panel_magic_select",
        "panel_recover_select"
    };

    /// <summary>カウンターのクラスパネル画像.</summary>
    private static readonly string[] classSpriteNameDiffer =
    { 
        "panel_sword_counter", 
        "panel_lance_counter",
        "panel_bow_counter",
        "panel_magic_counter",     
        "panel_recover_counter"
    };

    /// <summary>クラスカラー.</summary>
    private static readonly Color[] classColor = {
        Color.red,
        Color.yellow,
        Color.cyan,
        Color.magenta,
        Color.green
    };

    #endregion クラス別画像.

    /// <summary>初期化時に呼ばれる.</summary>
    private void Awake()
    {
        // Cached once here; Init fetches it again if the reference is still null, such as when
        // Init runs before Awake.
        this.m_PanelCollider = this.GetComponent<BoxCollider>();
    }

    /// <summary>削除されたときに呼ばれる.</summary>
    private void OnDestroy()
    {
        this.m_PanelCollider = null;
    }

    /// <summary>リソースをアンロードする際に呼び出される</summary>
    public void UnLoad()
    {
        // Drops the neighbour links and sprite references. Any later call to PopPanel,
        // UpdatePanel, GetClassColor() or the isConnected setter dereferences these fields and
        // would throw.
        this.LeftPanel = null;
        this.RightPanel = null;
        this.UpPanel = null;
        this.DownPanel = null;
        this.PanelData = null;
        this.ClassObject = null;
        this.PanelObject = null;
    }

    /// <summary>ドラッグ中かの判定変更用getter.</summary>
    /// <return>mb_Dragging 現在ドラッグ中かの判定結果</return>
    public bool isDragging
    {
        get
        {
            return this.mb_Dragging;
        }

        set
        {
            this.mb_Dragging = value;
        }
    }

    /// <summary>ドラッグ開始時に指した選択パネルと類似しているかどうかを判定する.</summary>
    /// <return>
    /// mb_Connected .... 判定結果
    /// collScale　 .... 当たり判定(類似前)
    /// </return>
    public bool isConnected
    {
        // Plain read of the flag; only the setter below has side effects.
        get
        {
            return this.mb_Connected;
        }

        // The setter repaints the sprite and resizes the collider on every assignment, even when
        // the value does not change. UpdateClassPanel relies on this by assigning the property to
        // itself.
        set
        {
            this.mb_Connected = value;

            float collScaleDiv;

            if (value == true)
            {
                // ドラッグ開始の類似しているパネルが選択されているとき、当たり判定、クラスの表示を規定の値にする.
                collScaleDiv = GlobalDefines.SelectPanelBattleSelectedCollisionScale;

                // パネルカウンター使用時はカウンター用の画像にする.
                if (m_EnablePanelDifferCounter == true)
                {
                    // m_EnablePanelDifferCounter is only refreshed in AddSelectedPanel and
                    // UpdateClassPanel. A panel set connected through another path keeps whatever
                    // counter state it last read.
                    this.ClassObject.spriteName = this.GetClassSpriteNameDiffer(this.PanelData.CharacterClass);
                }
                else
                {
                    this.ClassObject.spriteName = this.GetClassSpriteNameSelected(this.PanelData.CharacterClass);
                }
            }
            else
            {
                // ドラッグ開始の類似しているパネルが選択されていないとき、当たり判定、クラスの表示を1にする.
                collScaleDiv = 1.0f;
                // Disconnecting always returns to the plain class sprite, whatever sprite
                // connecting had chosen.
                this.ClassObject.spriteName = this.GetClassSpriteName(this.PanelData.CharacterClass);
            }

            if (this.m_PanelCollider != null)
            {
                // The size is derived from collScale, the size cached in Init, so it never
                // compounds. For example, a cached size of (1,1,1) with a selected scale of 1.5
                // gives (1.5,1.5,1.5), and false gives back (1,1,1).
                this.m_PanelCollider.size = this.collScale * collScaleDiv;
            }
            else
            {
                // The sprite has already been changed by this point; only the collider resize is
                // skipped.
                Debug.LogError(">>>> isConnected error.");
            }
        }
    }

    /// <summary>SE.</summary>
    public void PlaySelectEffect()
    {
        SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnect);
    }

    /// <summary>初期化処理.Awake()ではなくパネル削除後に生成する場合に呼ぶ.</summary>
    public void Init()
    {
        // Captures the current scale as the rest scale and the unscaled collider size. Call this
        // before the panel is connected, or the enlarged size would become the base.
        this.homeScale = this.transform.localScale;
        
        if (this.m_PanelCollider == null)
        {
            this.m_PanelCollider = this.GetComponent<BoxCollider>();
        }

        if (this.m_PanelCollider != null)
        {
            // Left at (1,1,1) when there is no BoxCollider.
            this.collScale = this.m_PanelCollider.size;
        }

        // パネルの向きを設定する.
        this.transform.LookAt(this.transform.position - Vector3.forward, -Vector3.up);

        // Draws this panel's first data and puts the panel at the left end of the row.
        this.PopPanel();
    }

    /// <summary>チュートリアル中のロックの状態を更新する.</summary>
    private void LateUpdate()
    {
        // Runs every frame, but only acts in a tutorial quest whose clear flag is not set.
        if (null == this.PanelData)
        {
            return;
        }

        if (null == SelectPanelManager.Instance)
        {
            return;
        }
        if (!ClientData.GetQuestClearFlag(ClientData.m_SelectedQuest.flag_no) && ClientData.IsTutorialQuest())
        {
            // パネルのロック表示.
            if (this.PanelData.LockCancelTurn > SelectPanelManager.Instance.turnCount)
            {
                // 解除前.
                if (SelectPanelManager.Instance.CanSelect())
                {
                    // Locked while LockCancelTurn is above turnCount. For example, with
                    // LockCancelTurn 3 and turnCount 1 the panel is locked and loses its collider.
                    // turnCount grows through AddTurnCount after each tutorial field move or
                    // battle send, and at 3 the unlock branch takes over.
                    this.PanelData.Lock = true;

                    if ((this.m_PanelCollider != null) && (this.m_PanelCollider.enabled))
                    {
                        this.m_PanelCollider.enabled = false;
                    }
                }
            }
            else
            {
                // 解除後.
                if ((this.PanelData.LockCancelTurn <= SelectPanelManager.Instance.turnCount) &&
                    (this.PanelData.Lock) &&
                    SelectPanelManager.Instance.CanSelect())
                {
                    // Fires only for a panel still flagged Lock, so unlocking and re-enabling the
                    // collider happen once rather than every frame.
                    this.PanelData.Lock = false;

                    if ((this.m_PanelCollider != null) && (!this.m_PanelCollider.enabled))
                    {
                        this.m_PanelCollider.enabled = true;
                    }
                }
            }

            // 選択可能な時.
            if (SelectPanelManager.Instance.CanSelect())
            {
                // While selection is allowed these colours are written every frame, so during a
                // tutorial they replace colours set elsewhere, such as the selected colours from
                // OnButtonDownField.
                if (this.PanelData.Lock)
                {
                    // パネルのロック状態のとき、色変更.
                    if (this.IsFieldMode())
                    {
                        this.ClassObject.color = GlobalDefines.SelectPanelFieldClassDisableColor;
                        this.PanelObject.color = GlobalDefines.SelectPanelFieldWayDisableColor;
                    }
                    else
                    {
                        this.ClassObject.color = GlobalDefines.SelectPanelBattleClassDisableColor;
                        this.PanelObject.color = GlobalDefines.SelectPanelBattleWayDisableColor;
                    }
                }
                else
                {
                    // パネルのロック解除状態のとき、色変更.
                    if (this.IsFieldMode())
                    {
                        this.ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;
                        this.PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;
                    }
                    else
                    {
                        this.ClassObject.color = GlobalDefines.SelectPanelBattleClassNormalColor;
                        this.PanelObject.color = GlobalDefines.SelectPanelBattleWayNormalColor;
                    }
                }
            }
        }
    }

    /// <summary>選択パネルのパネルのスキル情報,クラス情報,パネル特殊使用状態を設定する.</summary>
    public void PopPanel()
    {
        // A queued NextPanelData wins and is cleared so it is used once. Without one, a new panel
        // is drawn from the deck unless PanelCopyFlg is set, in which case PanelData is left as it
        // was.
        if (this.NextPanelData != null)
        {
            // 次のパネルを設定.
            this.PanelData = this.NextPanelData;

            this.NextPanelData = null;
        }
        else if (BattleManager.Instance.PanelCopyFlg == false)
        {
            this.PanelData = PanelDeck.Instance.PopPanel();
        }

        // ロック解除ターンを保持.
        CheckNum = PanelData.LockCancelTurn;

        // スキルでSPパネル化した場合.
        if (PanelSkillManager.Instance.GetSpPanelFlag() == true)
        {
            // The SP state is read again on every pop, so an SP panel turns back into a normal one
            // on its next pop unless the skill flag is still set.
            this.isSpPanel = true;
            this.CreateSpEffect();
        }
        else
        {
            this.isSpPanel = false;

            if (this.m_SpParticle != null)
            {
                // Both calls deactivate the effect object before stopping it; the effect is kept
                // for reuse by CreateSpEffect.
                this.m_SpParticle.gameObject.SetActiveRecursively(false);
                this.m_SpParticle.gameObject.SetActive(false);

                this.m_SpParticle.Stop();
            }
        }

        // Sprites are refreshed before the row is relinked, so the panel shows its new data once
        // it moves to the left end.
        this.UpdatePanel();
        this.MoveToLeftEnd();

        // ロックされたパネルは当たり判定を無効化.
        if (PanelData.Lock)
        {
            // Once disabled here, the collider comes back only through the tutorial unlock in
            // LateUpdate or through ReleaseDragging.
            m_PanelCollider.enabled = false;
        }

        //ﾗｽﾄｸｴｽﾄならﾊﾟﾈﾙを使用予定にする.
        if (ClientData.IsLastQuest())
        {
            // In the last quest every freshly popped panel starts with mb_Used set.
            mb_Used = true;
        }
    }

    /// <summary>SPパネルのエフェクトを生成する.</summary>
    public void CreateSpEffect()
    {
        // The effect is instantiated once, placed on the panel and parented to it. Later calls
        // only reactivate and replay it.
        if (this.m_SpParticle == null)
        {
            GameObject EffectObj = Instantiate(AssetLoader.Load("Prefab/ParticleEffects/ef_shine_03")) as GameObject;
            this.m_SpParticle = EffectObj.GetComponent<ParticleSystem>();
            this.m_SpParticle.transform.position = gameObject.transform.position;

            this.m_SpParticle.gameObject.transform.parent = gameObject.transform;
        }

        // Runs on both paths, so calling this on a panel whose effect exists but is inactive shows
        // it again.
        this.m_SpParticle.gameObject.SetActiveRecursively(true);

        this.m_SpParticle.Play();
    }

    /// <summary>パネルの画像を更新する.</summary>
    public void UpdatePanel()
    {
        // WayIndex and CharacterClass must be within the sprite table ranges noted on the tables.
        this.PanelObject.spriteName = this.GetPanelSpriteName(this.PanelData.WayIndex);
        this.ClassObject.spriteName = this.GetClassSpriteName(this.PanelData.CharacterClass);

        // クラスアイコンを比率に合わせて大きさを整える
        Rect itemImageUvRect = ClassObject.outerUV;
        Texture itemTexture = ClassObject.mainTexture;

        // outerUV is a fraction of the atlas. Multiplying by the texture size gives pixels: a
        // width of 0.25 on a 512-pixel texture gives 128. Without a texture, the raw fractions are
        // used.
        if (itemTexture != null)
        {
            itemImageUvRect.width *= itemTexture.width;
            itemImageUvRect.height *= itemTexture.height;
        }

        // クラスパネルのスケール調整
        Vector3 classScale = GlobalDefines.SelectPanelClassSpriteScale;
        // The icon scale is proportional to the sprite's size, for example
        // SelectPanelClassSpriteScale.x × 128 in the case above.
        classScale.x = classScale.x * itemImageUvRect.width;
        classScale.y = classScale.y * itemImageUvRect.height;

        // クラスオブジェクトの拡大率を再計算.
        classObjectBaseScale = classScale;
        // Stored as the base that SetClassObjectPositionAndScale multiplies every frame it is
        // called.
        this.ClassObject.gameObject.transform.localScale = classScale;
    }

    /// <summary>フィールドモードかどうかを返す.</summary>
    public bool IsFieldMode()
    {
        return SelectPanelManager.Instance.IsFieldMode();
    }

    /// <summary>モード切替.</summary>
    /// <param name="isFieldMode">
    /// true  : フィールドモードに切り替え.
    /// false : バトルモードに切り替え.
    /// </param>
    public void ChangeMode(bool isFieldMode)
    {
        // Only the colours change; input routing reads the mode from SelectPanelManager on each
        // event.
        if (SelectPanelManager.Instance.CanSelect())
        {
            // 可能な場合の色で初期化する.
            this.OnEnableSelect(isFieldMode);
        }
        else
        {
            // 不可能な場合の色で初期化する.
            this.OnDisableSelect(isFieldMode);
        }
    }

    /// <summary>マウスを押した時に呼ばれる関数.</summary>
    private void OnButtonDown(CursorManager cursor)
    {
        // Every input handler first checks CanSelect, so disabled selection ignores presses, holds
        // and releases alike.
        if (SelectPanelManager.Instance.CanSelect())
        {
            if (SelectPanelManager.Instance.IsFieldMode())
            {
                // パネルに触れたら現在位置を中心に移動.
                LevelPanelManager.Instance.MoveCenter(
                    LevelCellManager.Instance.CurrentX,
                    LevelCellManager.Instance.CurrentY,
                    true);
                // The view is recentred even with no soul left, but a drag can only start while
                // Party.Soul is above zero.
                if (Party.Soul > 0)
                {
                    this.OnButtonDownField(cursor);
                }
            }
            else
            {
                this.OnButtonDownBattle(cursor);
            }
        }
    }

    /// <summary>マウスボタンを離した際に呼ばれる関数.</summary>
    private void OnButtonUpDragging(CursorManager cursor)
    {
        if (SelectPanelManager.Instance.CanSelect())
        {
            if (SelectPanelManager.Instance.IsFieldMode())
            {
                this.OnButtonUpDraggingField(cursor);
            }
            else
            {
                this.OnButtonUpDraggingBattle(cursor);
            }
        }
    }

    /// <summary>マウスボタン長押しで呼ばれる関数.</summary>
    private void OnButtonHoldDragging(CursorManager cursor)
    {
        if (SelectPanelManager.Instance.CanSelect())
        {
            if (SelectPanelManager.Instance.IsFieldMode())
            {
                this.OnButtonHoldDraggingField(cursor);
            }
            else
            {
                this.OnButtonHoldDraggingBattle(cursor);
            }
            // Cleared only when the hold was handled, that is, while selection was allowed.
            LevelPanelManager.Instance.RestoreMoveBossFinishMove = false;
        }
    }

    /// <summary>フィールド:マウスボタン押下処理(ドラッグ関連の諸処理).</summary>
    private void OnButtonDownField(CursorManager cursor)
    {
        // The guard stops a second press from overwriting homePosition and homeScale with already
        // enlarged values.
        if (!this.mb_Dragging)
        {
            this.homePosition = this.transform.position;
            this.homeScale = this.transform.localScale;

            cursor.AddDragObject(this.gameObject);   //ドラッグ中のオブジェクトとして登録.
            this.mb_Dragging = true;                 //ドラッグ中に切り替え.

            // Multiplies the current scale, so the saved homeScale is what ReleaseDragging
            // restores.
            this.transform.localScale *= GlobalDefines.SelectPanelFieldSelectedScale;

            this.ClassObject.color = GlobalDefines.SelectPanelFieldClassSelectedColor;
            this.PanelObject.color = GlobalDefines.SelectPanelFieldWaySelectedColor;

            this.CreatePressEffect();
        }       
    }

    /// <summary>ボス戦闘時の強制帰還による初期状態への戻し処理.</summary>
    public void ResetPanelStatus()
    {
        // Does nothing when CursorManager.Instance is null. Unlike ReleaseDragging, it does not
        // move the panel back to homePosition.
        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.RemoveDragObject(this.gameObject);   //ドラッグ中のオブジェクトをリストから除外.
            this.mb_Dragging = false;                                   //ドラッグ中解除.
            // Going through the setter also restores the plain class sprite and the cached
            // collider size.
            this.isConnected = false;                                   //類似解除.

            this.transform.localScale = this.homeScale;  //拡大率をドラッグ前の状態に戻す.

            if (this.IsFieldMode())
            {
                this.ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;
                this.PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;
            }
            else
            {
                this.ClassObject.color = GlobalDefines.SelectPanelBattleClassNormalColor;
                this.PanelObject.color = GlobalDefines.SelectPanelBattleWayNormalColor;
            }
        }
    }

    /// <summary>フィールド:ドラッグの解放時の初期化処理.</summary>
    private void ReleaseDragging(CursorManager cursor)
    {
        // ReleaseDragging is shared by the field release and by switching to another panel during
        // a hold.
        LevelPanelManager.Instance.ResetGuidObject();

        cursor.RemoveDragObject(this.gameObject);   //ドラッグ中のオブジェクトをリストから除外.
        this.mb_Dragging = false;                   //ドラッグ中解除.

        this.transform.position = this.homePosition;  //前の位置に戻す.
        this.transform.localScale = this.homeScale;   //拡大率をドラッグ前の状態に戻す.

        this.ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;
        this.PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;

        // 有効化.
        this.m_PanelCollider.enabled = true;
    }

    /// <summary>押した時のSE.</summary>
    public void CreatePressEffect()
    {
        SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
    }

    /// <summary>フィールド:マウスボタンを離した際に呼ばれる関数.</summary>
    private void OnButtonUpDraggingField(CursorManager cursor)
    {
        // The drag is undone before anything else, so releasing anywhere other than on this same
        // panel simply cancels the move.
        if (this.mb_Dragging)
        {
            this.ReleaseDragging(cursor);   //ドラッグ中の初期化.

            if (cursor.IsRayHit)
            {
                SelectPanel selectedPanel = cursor.GetHitPanel();

                if (selectedPanel == this)
                {                   
                    if (TutorialManager.Instance != null)
                    {
                        TutorialManager.m_TutoDialog.ClickOK();
                    }
                    // selectedPanel is passed by ref, so the isSpPanel read below uses whatever
                    // reference this call leaves in it.
                    PassiveSkillManager.PanelSelect_Field(ref selectedPanel);
                    ParticleManager.Instance.PlayEffectMovePanelSelect(transform.position);
                    LevelPanelManager.Instance.UpdateLevelCellAndSetCurrent(PanelData);

					int soul;
					// Without either soul-step party skill, a move pays one soul unless
					// GetLifeSoulFree exempts it. With either skill nothing is paid, and a
					// positive count is gained instead. For example, 2 becomes
					// FluctuationSoul(-2).
					if(!PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SOUL_STEP)
						&& !PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SOUL_STEP_AND_SOUL_GET))
                    {
						// 魂消費免除でなければ移動で魂を消費する.
						if(!PassiveSkillManager.GetLifeSoulFree())
						{
                        	Party.FluctuationSoul(1);
                        	UICounterFactory.SoulSubCreate(1, false);
						}
                    }
                    else
                    {
                        // PartySkillで、一歩ごとに魂獲得.
                        soul = PassiveSkillManager.GetSoulStepAndSoulGetNum();

                        if (soul > 0)
                        {
                            Party.FluctuationSoul(-soul);
                            UICounterFactory.SoulSubCreate(-soul, false);
                        }
                    }

                    // The SP state goes to the move skills as 1 or 0.
                    int isSp = selectedPanel.isSpPanel ? 1 : 0;
                    PanelSkillManager.Instance.ExecPanelSkill(PanelSkillManager.SkillPhase.MOVE, isSp, 1);
                    
                    // 移動時のHP回復.
                    int recoverNum = (int)PanelSkillManager.Instance.m_LimitLifeRecoverFixNum;
                    // Healing happens only when the fixed recovery amount, truncated to int, is at
                    // least 1.
                    if (recoverNum > 0)
                    {
                        Party.HealLifeSkill(recoverNum, true);
                    }

                    // 次のパネルを設定.
                    this.SetNextPanel();
                    
                    // Both skill managers advance their turns between queuing the next panel and
                    // popping it.
                    ActiveSkillManager.Instance.ProgressTurn(false);
                    PanelSkillManager.Instance.ProgressTurn(false);

                    // Consumes the NextPanelData that SetNextPanel just queued. With the copy flag
                    // set, that is the same data again. The flag is cleared right after, so a copy
                    // lasts one move.
                    this.PopPanel();
                    BattleManager.Instance.PanelCopyFlg = false;

                    LevelPanelManager.Instance.ResetGuidObject();
                    // Cycles through 0 to 6: after 6 the increment gives 7, which wraps to 0.
                    LevelPanelManager.Instance.hitMoveCount += 1;
                    if (LevelPanelManager.Instance.hitMoveCount > 6)
                    {
                        LevelPanelManager.Instance.hitMoveCount = 0;
                    }

                    CommentManager.Instance.Action_MovePhase();

                    PanelSkillManager.Instance.ProgressFieldPhaseLast();

                    this.UnloadUnusedAssets();

                    if (ClientData.IsTutorialQuest())
                    {
                        // This is one of the two places the tutorial turn count grows, which
                        // drives the lock checks in LateUpdate.
                        SelectPanelManager.Instance.AddTurnCount();
                    }

                    if (ClientData.IsLastQuest())
                    {
                        //ﾗｽﾄｸｴｽﾄ
                        LastQuestManager_V990.Instance.UpdatePhase();
                    }
                }
            }
        }
    }

    /// <summary>フィールド:マウスボタン押下中に呼ばれる関数.</summary>
    private void OnButtonHoldDraggingField(CursorManager cursor)
    {
        // While held over this panel, the level cell preview follows it. Moving onto another panel
        // ends this drag and forwards OnButtonDown to that panel, so the drag changes hands
        // without a release.
        if (cursor.IsRayHit)
        {
            SelectPanel selectedPanel = cursor.GetHitPanel();

            if (selectedPanel != null)
            {
                if (selectedPanel == this)
                {
                    LevelPanelManager.Instance.SelectCurrent(this);
                }
                else
                {
                    this.ReleaseDragging(cursor);   //ドラッグ中の初期化.
                    
                    // 別のパネルの押下処理へ切り替え.
                    selectedPanel.gameObject.SendMessage("OnButtonDown", cursor, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>バトル:マウスボタン押下処理.</summary>
    private void OnButtonDownBattle(CursorManager cursor)
    {
        // The manager decides whether this first panel is accepted. The answer goes through the
        // isConnected setter, and the drag starts only when it is true.
        if (!this.mb_Dragging)
        {
            this.isConnected = SelectPanelManager.Instance.AddFirstSelectedPanel(this);   //ドラッグ開始時に指していたパネルの類似しているか.

            if (this.mb_Connected)
            {
                cursor.AddDragObject(this.gameObject);   //ドラッグ中のオブジェクトとして登録.
                this.mb_Dragging = true;                 //ドラッグ中に切り替え.
            }
        }
    }

    /// <summary>マウスボタン離した際に呼ばれる関数.</summary>
    private void OnButtonUpDraggingBattle(CursorManager cursor)
    {
        // In the tutorial the release is rejected when the number of selected panels differs from
        // the active panel count. The chain is then discarded and the error event starts instead
        // of a send.
        if (this.mb_Dragging)
        {
            cursor.RemoveDragObject(this.gameObject);   //ドラッグ中のオブジェクトをリストから除外.
            this.mb_Dragging = false;                   //ドラッグ中解除.

            //チュートリアル戦闘処理.
            if (!ClientData.GetQuestClearFlag(ClientData.m_SelectedQuest.flag_no) && ClientData.IsTutorialQuest() && 
                !SelectPanelManager.Instance.TutorialEnd && 
                SelectPanelManager.Instance.selectedPanelNum != SelectPanelManager.Instance.GetActivePanelNum())
            {
                SelectPanelManager.Instance.ClearSelectedPanels();//類似判定してたパネルをクリア.

                SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);

                BattleManager.Instance.InitPanelData();     //バトルのパネルデータ初期化.
                this.ClearSelectedCurrentPosition();        //マネージャー内で持ってたポジションのクリア.
                BattleManager.Instance.m_Chain.FadeOut(false);   //フェードアウト.
                BattleManager.Instance.ChangeSeqToTutorialEvent_ForTuto(TutorialManager.Instance.TutorialEvent_Error);        //チュートリアルイベントへ.

                return;
            }

            // Releasing over a panel or the manager sends the chain. Releasing anywhere else
            // cancels it.
            if (cursor.IsRayHit && cursor.IsHitToSelectPanelOrManager())
            {
                SelectPanelManager.Instance.SendSelectedPanels();     //選択パネルを送る.
                SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSend);

                if (ClientData.IsTutorialQuest())
                {
                    SelectPanelManager.Instance.AddTurnCount();
                }

                // パネル入力可能状態フラグの全解除
                SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);

                // The stored cursor positions are cleared after the send, as in the tutorial
                // failure path.
                this.ClearSelectedCurrentPosition();        //マネージャー内で持ってたポジションのクリア.

                this.UnloadUnusedAssets();

                // チェインが無い場合はプレイヤーUIを有効化.
                if (BattleManager.Instance.m_Chain.m_CurrentChain < 1)
                {
                    // A chain count below 1 means nothing is pending, so player UI is turned back
                    // on at once.
                    UIStatusManager.Instance.SetPlayerUIEnable(true);
                }
            }
            else
            {
                SelectPanelManager.Instance.ClearSelectedPanels();    //類似判定してたパネルをクリア.

                SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);

                BattleManager.Instance.m_Chain.FadeOut(false);   //フェードアウト.
                // During time stop the selection is cleared but the battle panel data is left
                // alone.
                if (!BattleManager.Instance.TimeStopFlg)
                {
                    BattleManager.Instance.InitPanelData();     //バトルのパネルデータ初期化.
                }
            }
        }
    }

    /// <summary>リソースアンロード</summary>
    public void UnloadUnusedAssets()
    {
    }

    /// <summary>バトル:通常の類似している場合の選択パネルの追加関数.</summary>
    public void AddSelectedPanel()
    {
        // The counter flag is refreshed before the setter runs, so the sprite choice matches the
        // current counter state.
        this.m_EnablePanelDifferCounter = SelectPanelManager.Instance.EnablePanelDifferCounter();
        this.isConnected = SelectPanelManager.Instance.AddSelectedPanel(this);
    }

    public void UpdateClassPanel()
    {
        this.m_EnablePanelDifferCounter = SelectPanelManager.Instance.EnablePanelDifferCounter();
        // The self-assignment re-runs the isConnected setter to repaint with the refreshed counter
        // flag.
        this.isConnected = this.isConnected;
    }

    /// <summary>バトル:選択パネルのmouseのスクリーン座標の追加関数.</summary>
    private void AddSelectedCurrentPosition(Vector3 pos)
    {
        Vector3 _pos = pos;

        // クラスアイコンのZ座標に合わせる.
        _pos.z = this.GetClassIconPosition().z;

        // The z value is taken from the class icon, so stored positions share the icon's depth
        // rather than the ray hit's depth.
        SelectPanelManager.Instance.AddSelectedCurrentPosition(_pos);
    }

    /// <summary>バトル:選択パネルのmouseのスクリーン座標のクリア関数.</summary>
    private void ClearSelectedCurrentPosition()
    {
        SelectPanelManager.Instance.ClearSelectedCurrentPosition();
    }

    /// <summary>バトル:ドラッグ中のマウスボタン押下処理.</summary>
    private void OnButtonHoldDraggingBattle(CursorManager cursor)
    {
        // Runs each frame of a battle drag. The panel under the cursor, not this one, tries to
        // join the chain. The cursor position is kept only over a panel or the manager. The
        // manager is updated every time, whether or not anything hit.
        if (cursor.IsRayHit)
        {
            SelectPanel selectedPanel = cursor.GetHitPanel();
            if (selectedPanel != null)
            {
                selectedPanel.AddSelectedPanel();                 //通常の類似している場合の選択パネルの追加.
            }

            // 選択パネルまたはマネージャー上ならカーソル座標を保存.
            if (cursor.IsHitToSelectPanelOrManager())
            {
                this.AddSelectedCurrentPosition(cursor.GetHitPoint());    //選択パネルの座標保存.
            }
            else
            {
                this.ClearSelectedCurrentPosition();    //選択パネルの座標クリア.
            }
        }
        else
        {
            this.ClearSelectedCurrentPosition();    //選択パネルの座標クリア.
        }

        SelectPanelManager.Instance.SendBattlePanels();
    }

    /// <summary>フィールド、バトルのパネルの左の繋がりを更新させる関数.</summary>
    private void MoveToLeftEnd()
    {
        // A panel with no left neighbour is already at the end and is not relinked. Otherwise it
        // is unlinked and placed before the leftmost panel. For example, A-B-C with this as C
        // gives B.Right = null. The walk from C reaches A, and the result is C-A-B. UpPanel and
        // DownPanel are not touched.
        if (this.LeftPanel != null)
        {
            //このパネルをリンクから外す.
            this.LeftPanel.RightPanel = this.RightPanel;
            if (this.RightPanel != null)
            {
                this.RightPanel.LeftPanel = this.LeftPanel;
            }

            //このパネルを最左翼へ.
            SelectPanel tempLeftPanel = this;
            while (tempLeftPanel.LeftPanel != null)
            {
                tempLeftPanel = tempLeftPanel.LeftPanel;
            }

            if (tempLeftPanel != this)
            {
                tempLeftPanel.LeftPanel = this;

                this.RightPanel = tempLeftPanel;
                this.LeftPanel = null;
            }
        }
        
        // The manager is told even when the links did not change.
        SelectPanelManager.Instance.MoveToLeftEnd(this);
    }

    /// <summary>選択可能状態への切り替え時の処理.</summary>
    public void OnEnableSelect(bool isFieldMode)
    {
        // Same colours as ChangeMode's selectable branch.
        if (isFieldMode)
        {
            this.ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;    //クラスパネルの色.
            this.PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;      //選択パネルの色.
        }
        else
        {
            this.ClassObject.color = GlobalDefines.SelectPanelBattleClassNormalColor;   //クラスパネルの色.
            this.PanelObject.color = GlobalDefines.SelectPanelBattleWayNormalColor;     //選択パネルの色.
        }
    }

    /// <summary>選択不可能状態への切り替え時の処理.</summary>
    public void OnDisableSelect(bool isFieldMode)
    {
        // Same colours as ChangeMode's non-selectable branch.
        if (isFieldMode)
        {
            this.ClassObject.color = GlobalDefines.SelectPanelFieldClassDisableColor;   //クラスパネルの色.
            this.PanelObject.color = GlobalDefines.SelectPanelFieldWayDisableColor;     //選択パネルの色.
        }
        else
        {
            this.ClassObject.color = GlobalDefines.SelectPanelBattleClassDisableColor;  //クラスパネルの色.
            this.PanelObject.color = GlobalDefines.SelectPanelBattleWayDisableColor;    //選択パネルの色.
        }
    }

    /// <summary>パネルのクラスオブジェクトをセットする関数.</summary>
    public void SetClassObjectPositionAndScale(Vector3 pos, float scale)
    {
        // scale blends from the field value at 0 to the battle value at 1. For example, field 1.0,
        // battle 2.0 and scale 0.5 give 1.5.
        this.ClassObject.gameObject.transform.localPosition = pos;

        // スケールを補完.
        scale = (GlobalDefines.SelectPanelFieldClassSpriteScale * (1.0f - scale)) + 
                (GlobalDefines.SelectPanelBattleClassSpriteScale * scale);

        // 選択中は拡大率を揺らす.
        scale *= this.mb_Connected ? GlobalDefines.SelectPanelBattleClassSpriteSelectedScale +
            (GlobalDefines.SelectPanelBattleClassSpriteSelectedScaleAmp * Mathf.Sin(Time.time *
            GlobalDefines.SelectPanelBattleClassSpriteSelectedScaleFreq)) : 1.0f;

        // A connected panel pulses around the selected factor with a sine of time. The result
        // multiplies the base scale from UpdatePanel, so UpdatePanel must have run first.
        this.ClassObject.gameObject.transform.localScale = this.classObjectBaseScale * scale;
    }

    /// <summary>クラスアイコンの座標を返す関数.</summary>
    public Vector3 GetClassIconPosition()
    {
        return this.ClassObject.transform.position;
    }

    #region クラス別画像.

    /// <summary>パネルのSprite名を返す.</summary>
    private string GetPanelSpriteName(int index)
    {
        // WayIndex must be 0 to 10.
        return panelSpriteName[index];
    }

    /// <summary>クラス別のSprite名を返す.</summary>
    private string GetClassSpriteName(GlobalDefines.PANEL_ACTION_CLASS chrClass)
    {
        // The cast assumes the enum values run 0 to 4 in table order.
        return classSpriteName[(int)chrClass];
    }

    /// <summary>選択中のクラス別のSprite名を返す.</summary>
    private string GetClassSpriteNameSelected(GlobalDefines.PANEL_ACTION_CLASS chrClass)
    {
        return classSpriteNameSelected[(int)chrClass];
    }

    /// <summary>カウンターのクラス別のSprite名を返す.</summary>
    private string GetClassSpriteNameDiffer(GlobalDefines.PANEL_ACTION_CLASS chrClass)
    {
        return classSpriteNameDiffer[(int)chrClass];
    }

    /// <summary>クラスに対するカラーを返す.</summary>
    public Color GetClassColor(GlobalDefines.PANEL_ACTION_CLASS chrClass)
    {
        // Same 0 to 4 range as the sprite tables.
        return classColor[(int)chrClass];
    }

    /// <summary>クラスに対するカラーを返す.</summary>
    public Color GetClassColor()
    {
        // Reads the current panel's class, so it throws once PanelData is null.
        return classColor[(int)this.PanelData.CharacterClass];
    }

    #endregion クラス別画像.

    /// <summary>SPパネル化.</summary>
    public void ChangeSpPanel()
    {
        // The SP state set here lasts until the next PopPanel reads the skill flag again.
        this.isSpPanel = true;
        this.CreateSpEffect();
        this.UpdatePanel();
    }

    /// <summary>
    /// With the copy flag set, the current data is queued so PopPanel repeats it. Otherwise a panel
    /// is drawn only when none is already queued, so a queued panel is never replaced.
    /// </summary>
    public void SetNextPanel()
    {
        if (BattleManager.Instance.PanelCopyFlg)
        {
            this.NextPanelData = PanelData;
        }
        else if (this.NextPanelData == null)
        {
            this.NextPanelData = PanelDeck.Instance.PopPanel();
        }
    }

    /// <summary>
    /// Changes the queued data when there is any, otherwise the current data. Sprites are not
    /// refreshed here.
    /// </summary>
    public void ChangeClass(GlobalDefines.PANEL_ACTION_CLASS actClass)
    {
        if (this.NextPanelData != null)
        {
            // The queued panel takes the class on its next PopPanel, so the current panel looks
            // unchanged until then.
            this.NextPanelData.CharacterClass = actClass;
        }
        else if (this.PanelData != null)
        {
            this.PanelData.CharacterClass = actClass;
        }
    }
}
