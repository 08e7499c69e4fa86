/*
 * Shows the player's sorted units as a grid of UnitPanel buttons, one page at a time, and lets the
 * player mark favorites or open a unit's detail. Update runs a state machine kept in m_Mode. It
 * fetches units from the server when the cache is not current, requests icons, and builds the
 * current page with SetUnitList. It then handles taps, long presses, sort changes and close
 * requests. MMUnitList's page buttons call ClickBackPage and ClickNextPage by name, and these
 * rebuild the grid through SetUnitPageList. The page index is copied into
 * UIMenuCtrl.m_UnitListPage, so SetUnitList can return to the same page when the menu opens again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MMUnitView : UIMenuCtrl
{
    private UIDraggablePanel m_DragPanel;
    private UIGrid m_Grid;
    /// <summary>
    /// Template button taken from the active MMUnitList view. It serves as the first panel of each
    /// page and is never destroyed; every other panel in m_List is a clone of it.
    /// </summary>
    private Transform m_OriginalButton;
    public Transform m_InfoBar;
    public UILabel m_InfoBar_unitNum;
    /// <summary>
    /// Unit of the panel last tapped; the favorite and detail buttons of the unit dialog act on it
    /// in state 101.
    /// </summary>
    private MasterDataRTD.UnitData m_SelectUnit;
    public UnitPanel m_SelectUnitPanel;
    /// <summary>
    /// Panels of the page now shown, in the same order as their units in
    /// ClientData.m_PlayerUnitsSort starting at the page's first index. ResetUnitList relies on
    /// this order to refill them in place.
    /// </summary>
    private List<UnitPanel> m_List;
    public MMUnitList m_UnitList;
    /// <summary>
    /// Zero-based page index. A page covers sort indexes from m_NowPage * UnitList_UsePagingCount
    /// up to, but not including, the start of the next page.
    /// </summary>
    private int m_NowPage;

    protected override void Start()
    {
        base.Start();
        // Pending favorite changes start out empty. The favorite toggle fills this list with
        // exactly one entry before each request.
        ClientData.m_DiffUnitFavorite.Clear();
    }

    public override void Reset()
    {
        base.Reset();

        m_MyMode    = UIMainMenu.MENU_MODE.UNIT_VIEW;
        m_BackMode  = UIMainMenu.MENU_MODE.UNIT_MENU;
        m_TitleKey  = "MT_UNIT_LIST";
        m_UnderMessageKey   = "MS_UNIT_LIST";
        m_HelpKey   = "MH_UNIT_LIST";

        // Destroys the clones from the previous visit but keeps the template, which belongs to
        // MMUnitList and is reused when the list is built again.
        if (m_List != null && m_List.Count > 0)
        {
            for (int i = 0; i < m_List.Count; ++i)
            {
                if (m_OriginalButton != m_List[i].transform)
                {
                    Destroy(m_List[i].transform.gameObject);
                }
            }
            m_List.Clear();
            Util.GcCollect();
        }

        // Clears the page callbacks. State 3 registers them again once the menu has opened, but
        // only if paging is in use.
        m_UnitList.SetPagingCallback(null, null, null, false);
    }

    protected void Update()
    {
        if (!BaseUpdate())
        {
            return;
        }

        // States run 0 → (50) → 1 → 2 → 3 → 100. State 100 waits for input, 101 waits on the unit
        // dialog, 102 follows a long press, 300 waits for the favorite request, and 1000 waits for
        // a list animation to end.
        switch (m_Mode)
        {
            case 0:
                // Waits while another menu is still closing.
                if (UIMenuCtrl.m_CloseMenuCount > 0) break;

                // When QUEST_CONFIRM_MODE_6 is set, both party list flags are cleared and
                // ClientData.UnitSortCurType is called before the list is built.
                if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
                {
                    MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
                    MMUnitPartyList.mb_SelectEmptyMember = false;
                    ClientData.UnitSortCurType();
                }

                // When the cached units are current, the server fetch is skipped. Otherwise
                // GetUnits runs as a coroutine, and state 50 polls ComManager.IsEnd before moving
                // on to the icon requests.
                if (ClientData.IsNewestUnits())
                    ++m_Mode;
                else
                {
                    StartCoroutine(ComManager.Instance.GetUnits());
                    m_Mode = 50;
                }
                break;

            case 50:
                if (ComManager.IsEnd())
                {
                    m_Mode = 1;
                }
                break;

            case 1:
                // Icons for all player units and accessories are requested here. State 2 builds
                // the panels only after IconAssetBundleManager reports that loading has ended.
                IconAssetBundleManager.Instance.SetRequestUnitIconByPlayerUnits(true);
                IconAssetBundleManager.Instance.SetRequestAcceIconByPlayerAcces();
                ++m_Mode;
                break;

            case 2:
                if (!IconAssetBundleManager.Instance.IsLoading())
                {
                    SetUnitList();
                    Open();
                    ++m_Mode;
                }
                break;

            case 3:
                // Input is accepted only after openRequest has cleared. The page callbacks are
                // registered by method name, with this object as their target.
                if (!openRequest)
                {
                    m_Mode = 100;
                    menuActive = true;

                    if (m_UnitList.GetUsePaging())
                    {
                        m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
                    }
                }
                break;

            case 100:
                // While the list is animating, input is ignored and state 1000 waits for the
                // animation to finish.
                if (m_UnitList.NowAnimation())
                {
                    m_Mode = 1000;
                    break;
                }

                // When another menu sets m_UnitSortSw, the panels of the current page are refilled
                // in place by ResetUnitList instead of being rebuilt.
                if (MainMenu.m_UnitSortSw)
                {
                    MainMenu.m_UnitSortSw = false;
                    ResetUnitList();
                    ResetButton();
                    break;
                }
                else if (isClick)
                {
                    // A tap on a UnitPanel opens the unit dialog for that unit. The dialog's
                    // favorite label depends on the unit's value: 1 offers removal, and any other
                    // value offers sign-up.
                    UnitPanel unitPanel = lastHitGO.GetComponent<UnitPanel>();

                    if (null != unitPanel)
                    {
                        m_SelectUnitPanel = unitPanel;
                        m_SelectUnit = unitPanel.unit;

                        // NEWフラグを削除する
                        m_SelectUnitPanel.ClearNewFlag();

                        MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
                        MainMenu.Instance.m_DialogUnitMenu.Open(m_SelectUnit);

                        if (m_SelectUnit.favorite == 1)
                        {
                            MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_FAVO_REMOVE");
                        }
                        else
                        {
                            MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_FAVO_SIGNUP");
                        }

                        m_Mode = 101;
                    }

                    // Tap state is reset whether or not the hit object had a UnitPanel.
                    ResetButton();
                    break;
                }
                else if (isLongPress)
                {
                    // A long press is dropped while the dialog collider is enabled.
                    if (ResidentManager.Instance.m_DialogCollider.enabled)
                    {
                        ResetButton();
                        break;
                    }

                    if (null != longPressButton)
                    {
                        UnitPanel unitPanel = longPressedGO.GetComponent<UnitPanel>();

                        if (null != unitPanel)
                        {
                            // A long press skips the dialog: it clears the unit's NEW flag in save
                            // data and has the parent UI show the detail screen for that unit.
                            SaveDataManager.DeletePlayerUnitNewFlag( unitPanel.unit.instance_id );

                            MMUnitDetail.SetUnitData(unitPanel.unit);
                            parentUI.SendMessage("UnitDetail");
                        }
                    }

                    ResetButton();
                    // After a long press, state 102 reacts only to a close request.
                    m_Mode = 102;
                    break;
                }
                else if (closeRequest)
                {
                    Close(true);
                    break;
                }
                break;

            case 101:
                // The dialog's buttons are told apart by the name of the hit object.
                if (MainMenu.Instance.m_DialogUnitMenu.isClick)
                {
                    // お気に入り登録が押された
                    if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav")
                    {
                        // Toggles the value: favorite 0 becomes true, and any other value becomes
                        // false.
                        bool toFavorite = (m_SelectUnit.favorite == 0);

                        // 念の為ここでコミット
                        MySharedPreferencesCall.Commit();

                        UIBase.PlaySE_SELECT();

                        // The panel, the unit data and a one-entry diff list are all updated
                        // before DiffFavoriteFlag starts. State 300 waits for the request to end,
                        // then empties the diff list again.
                        m_SelectUnitPanel.SetFavoriteFlag(toFavorite);

                        m_SelectUnit.favorite = toFavorite ? 1 : 0;

                        ClientData.m_DiffUnitFavorite.Clear();
                        ClientData.m_DiffUnitFavorite.Add(new MasterDataRTD.UnitFlag(m_SelectUnit.instance_id, toFavorite));

                        StartCoroutine(ComManager.Instance.DiffFavoriteFlag());

                        m_Mode = 300;
                    }
                    // 詳細が押された
                    else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail")
                    {
                        // Detail clears the NEW flag in save data and passes the unit to
                        // MMUnitDetail. m_Mode stays at 101 here.
                        SaveDataManager.DeletePlayerUnitNewFlag( m_SelectUnit.instance_id );

                        MMUnitDetail.SetUnitData(m_SelectUnit);
                        parentUI.SendMessage("UnitDetail");
                    }
                    // とじるが押された
                    else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close")
                    {
                        m_Mode = 100;
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                    }

                    // The dialog is closed and reset after any button press, including names that
                    // match none of the three above.
                    MainMenu.Instance.m_DialogUnitMenu.Close(true);
                    MainMenu.Instance.m_DialogUnitMenu.Reset();
                }
                else if (closeRequest)
                {
                    Close(true);
                }

                ResetButton();
                break;

            case 102:
                if (closeRequest)
                {
                    Close(true);
                }
                break;

            case 200:
                if (ComManager.IsEnd())
                {
                    ClientData.m_DiffUnitFavorite.Clear();
                    Close(true);
                }
                break;

            case 300:
                if (ComManager.IsEnd())
                {
                    ClientData.m_DiffUnitFavorite.Clear();
                    m_Mode = 100;
                }
                break;

            case 1000:
                // Goes back to 100 once the animation stops. A close request is still handled
                // while the list is animating.
                if (m_UnitList.NowAnimation() == false)
                {
                    m_Mode = 100;
                    ResetButton();
                }

                if (closeRequest)
                {
                    Close(true);
                }

                break;
        }
    }

    private bool SendServer()
    {
        return true;
    }

//-------------------------------------------------------------------
// ユニット一覧設定
//-------------------------------------------------------------------

    private void SetUnitList()
    {
        // The page count rounds up. For example, if the page size were 20, 45 units give 45 / 20 =
        // 2 with remainder 5, so pagingLen is 3.
        int pagingLen = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if ((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0)
        {
            pagingLen += 1;
        }

        m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);

        // Paging is turned on only when the units exceed one page; otherwise the page is forced to
        // 0.
        if (ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount)
        {
            m_UnitList.UsePagingList(true);
        }
        else
        {
            m_UnitList.UsePagingList(false);
            m_NowPage = 0;
        }

        m_SubMenuCtrl.SetActive(true);

        // These are read after UsePagingList, and the later steps use whichever view MMUnitList
        // then reports as active.
        m_DragPanel      = m_UnitList.GetActiveDraggablePanel();
        m_Grid           = m_UnitList.GetActiveGrid();
        m_OriginalButton = m_UnitList.GetActiveOriginalButton();

        // Coming from another unit list group resets the scroll and starts at page 0. Coming back
        // to the VIEW group restores the page saved in m_UnitListPage.
        if( UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.VIEW )
        {
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
            m_NowPage = 0;
        }
        else
        if( UIMenuCtrl.m_UnitListPage != m_NowPage )
        {
            m_NowPage = UIMenuCtrl.m_UnitListPage;
        }
        UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.VIEW;
        
        // Clamps a restored page that lies past the end. For example, page 3 saved when only pages
        // 0 to 2 remain becomes page 2, and the scroll is reset.
        if( m_NowPage >= pagingLen )
        {
            m_NowPage = pagingLen - 1;
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
        }

        // The label shows a one-based page number, for example "1" for m_NowPage 0.
        m_UnitList.SetPageNumber( m_NowPage + 1, pagingLen ); 
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        if (m_List != null)
        {
            m_List.Clear();
        }
        else
        {
            // Initial capacity is one page of panels.
            m_List = new List<UnitPanel>( GlobalDefines.UnitList_UsePagingCount );
        }

        bool isNewButton = false;
        bool flagNew = false;

        Transform button = null;
        UnitPanel unitButton = null;

        int sttIndex = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex = sttIndex + GlobalDefines.UnitList_UsePagingCount;

        int sortName = 0;

        for (int i = sttIndex; i < endIndex; ++i)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }

            // The first unit of a page uses the template itself; each later unit gets a clone.
            if (m_List.Count == 0)
            {
                button = m_OriginalButton;
            }
            else
            {
                button = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;

                // UIGridで認識させるために親を同じにする
                button.parent        = m_OriginalButton.parent;
                // Local position and scale are reset after reparenting; the grid lays out all
                // buttons when repositionNow is set at the end.
                button.localPosition = Vector3.zero;
                button.localScale    = Vector3.one;
            }

            unitButton = button.GetComponentInChildren<UnitPanel>();

            // NEW表示フラグを取得する
            flagNew = SaveDataManager.GetPlayerUnitNewFlag( ClientData.m_PlayerUnitsSort[i].instance_id );
            bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;

            // isNewButton is false for every panel here, and every panel is set up with
            // FUNC.DETAIL.
            unitButton.Setup (
                ClientData.m_PlayerUnitsSort[i],
                -1,
                isNewButton,
                flagNew,
                isFavorite,
                UnitPanel.FUNC.DETAIL
                );

            // Party position and the in-use mark are hidden when GetActivePartyMemberID returns
            // more than 2 for the unit.
            if ( ClientData.m_PartyInfo.GetActivePartyMemberID( unitButton.unit.instance_id ) > 2 )
            {
                unitButton.ShowPartyPos( false );
                unitButton.ShowUse( false, false );
            }

            // ReadyButton receives the slot index on this page, counted from 0, and this object as
            // the target for both "Unit" and "UnitLong".
            unitButton.ReadyButton( sortName, "Unit", this.gameObject, "UnitLong", this.gameObject );

            sortName ++;

            // Buttons are named by slot with three digits, for example 000, 001, 012, so that name
            // order matches slot order up to 999.
            button.name = string.Format("{0:000}", m_List.Count);
            m_List.Add(unitButton);
        }

        // Shows the owned unit count over the player's max_unit, for example "45/100".
        m_InfoBar_unitNum.text = string.Empty + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit;

        // The grid repositions its children only after all panels of the page have been added.
        m_Grid.repositionNow = true;
    }

    private void SetUnitPageList()
    {
        // リストクリア
        if (m_List != null && m_List.Count > 0)
        {
            // Clones are destroyed and also detached right away. Destroy takes effect later in the
            // frame, and detaching removes them from the template's parent at once.
            for (int i = 0; i < m_List.Count; ++i)
            {
                if (m_OriginalButton != m_List[i].transform)
                {
                    Destroy(m_List[i].transform.gameObject);
                    m_List[i].transform.parent = null;
                }
            }
            m_List.Clear();
            Util.GcCollect();
        }

        // Scroll position is reset for the new page.
        m_DragPanel.ResetPosition();

        if (m_List != null)
        {
            // m_List is already empty at this point if it existed; it is created here only when it
            // is still null.
            m_List.Clear();
        }
        else
        {
            m_List = new List<UnitPanel>();
        }

        bool isNewButton = false;
        bool flagNew = false;

        Transform button = null;
        UnitPanel unitButton = null;

        int sttIndex = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex = sttIndex + GlobalDefines.UnitList_UsePagingCount;

        int sortName = 0;

        // Builds the page the same way SetUnitList does. The page label is set by the page-click
        // handlers instead, and the unit count label is not touched.
        for (int i = sttIndex; i < endIndex; ++i)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }

            if (m_List.Count == 0)
            {
                button = m_OriginalButton;
            }
            else
            {
                button = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;

                // UIGridで認識させるために親を同じにする
                button.parent = m_OriginalButton.parent;
                button.localPosition = Vector3.zero;
                button.localScale = Vector3.one;
            }

            unitButton = button.GetComponentInChildren<UnitPanel>();

            // NEW表示フラグを取得する
            flagNew = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
            bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;

            unitButton.Setup (
                ClientData.m_PlayerUnitsSort[i],
                -1,
                isNewButton,
                flagNew,
                isFavorite,
                UnitPanel.FUNC.DETAIL
                );

            if ( ClientData.m_PartyInfo.GetActivePartyMemberID( unitButton.unit.instance_id ) > 2 )
            {
                unitButton.ShowPartyPos( false );
                unitButton.ShowUse( false, false );
            }

            unitButton.ReadyButton(sortName, "Unit", this.gameObject, "UnitLong", this.gameObject);

            sortName ++;

            button.name = string.Format("{0:000}", m_List.Count);
            m_List.Add(unitButton);
        }

        m_Grid.repositionNow = true;

        // The draggable range is set after the grid reposition has been requested.
        m_UnitList.SetDraggablePanelPosAndRange();
    }

    /// <summary>
    /// Refills the panels already on the page without creating or destroying buttons. cnt indexes
    /// m_List and advances only for non-null units, so a null entry lets the next unit take the
    /// same panel. m_List must hold at least as many panels as there are non-null units in the page
    /// range.
    /// </summary>
    private void ResetUnitList()
    {
        bool isNewButton = false;
        bool flagNew = false;
        bool isFavorite = false;

        int sttIndex = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex = sttIndex + GlobalDefines.UnitList_UsePagingCount;

        int cnt = 0;
        for (int i = sttIndex; i < endIndex; ++i)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }

            if (ClientData.m_PlayerUnitsSort[i] != null)
            {
                flagNew = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
                isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
                m_List[cnt].Setup(
                    ClientData.m_PlayerUnitsSort[i],
                    -1,
                    isNewButton,
                    flagNew,
                    isFavorite,
                    UnitPanel.FUNC.DETAIL);
                if ( ClientData.m_PartyInfo.GetActivePartyMemberID( m_List[cnt].unit.instance_id ) > 2 )
                {
                    m_List[cnt].ShowPartyPos( false );
                    m_List[cnt].ShowUse( false, false );
                }

                ++cnt;
            }
        }
    }

//-------------------------------------------------------------------
// ページ移動
//-------------------------------------------------------------------

    private void ClickBackPage()
    {
        // ユニットリストの数
        int pagingLen = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        // Same round-up page count as in SetUnitList.
        if ((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0)
        {
            pagingLen += 1;
        }

        // 前のページへ
        m_NowPage--;
        // Wraps from the first page to the last. For example, page 0 of 3 pages goes to page 2.
        if (m_NowPage < 0)
        {
            m_NowPage = pagingLen - 1;
        }

        m_UnitList.SetPageNumber( m_NowPage + 1, pagingLen ); 
        // Stored in UIMenuCtrl so SetUnitList can restore this page when the menu opens again.
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        SetUnitPageList();
    }

    private void ClickNextPage()
    {
        // ユニットリストの数
        int pagingLen = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if ((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0)
        {
            pagingLen += 1;
        }

        // 次のページへ
        m_NowPage++;
        // Wraps past the last page back to 0. For example, page 2 of 3 pages goes to page 0.
        if (m_NowPage >= pagingLen)
        {
            m_NowPage = 0;
        }

        m_UnitList.SetPageNumber( m_NowPage + 1, pagingLen ); 
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        SetUnitPageList();
    }
}
