/*
 * Shows the "other" help topics. The state machine matches the help menu's: setup, wait for other
 * menus to close, open, then watch clicks. A clicked object name is mapped by substring to a text
 * key, and a one-button dialog with that text opens. The controller waits in DIALOG until OK is
 * pressed and in DIALOG_WAIT until the dialog has finished closing, then returns to CHECK. A close
 * request leaves through Close(true) back to the help menu.
 */
using UnityEngine;

public class MMHelpOther : UIMenuCtrl
{
    private enum STEP
    {
        SETUP,
        FADE_WAIT,
        OPEN_WAIT,
        /// <summary>
        /// DIALOG and DIALOG_WAIT follow CHECK, so they are 101 and 102.
        /// </summary>
        CHECK = 100, 

        DIALOG,
        DIALOG_WAIT,
    }

    [SerializeField] private Dialog m_Dialog;

    /// <summary>
    /// When false, setup disables dragging and deactivates the whole list hierarchy.
    /// </summary>
    [SerializeField] private bool mb_ActiveList;
    [SerializeField] private UIDraggablePanel m_DragList;
    [SerializeField] private GameObject m_ListObjRoot;



    protected override void Start()
    {
        base.Start();
    }

    //----------------------------------------------------------------//
    /// <summary>
    /// 初期化
    /// </summary>
    //----------------------------------------------------------------//
    public override void Reset()
    {
        base.Reset();

        m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_OTHER;
        // Going back returns to the help menu rather than to the top menu.
        m_BackMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        m_TitleKey = "MT_HELP_OTHER";
        m_UnderMessageKey = "MS_HELP_OTHER";

        m_HelpKey = "MH_HELP_OTHER";
    }

    //----------------------------------------------------------------//
    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    //----------------------------------------------------------------//
    void Update()
    {
        // When BaseUpdate returns false, no step runs this frame.
        if (BaseUpdate() == false)
        {
            return;
        }

        switch (m_Mode)
        {
            case (int)STEP.SETUP:
                {
                    m_Mode++;

                    if (!mb_ActiveList)
                    {
                        m_DragList.enabled = false;
                        m_ListObjRoot.SetActiveRecursively(false);
                    }
                }
                break;

            case (int)STEP.FADE_WAIT:
                {
                    // Opens only after the close counter reaches 0, once all other menus have
                    // finished closing.
                    if (m_CloseMenuCount == 0)
                    {   // メニューが全部閉じたらオープン
                        Open();
                        m_Mode++;
                    }
                }
                break;

            case (int)STEP.OPEN_WAIT: // 復帰待ち
                {
                    // openRequest going false means the open has finished, so clicks start to
                    // count.
                    if (openRequest == false)
                    {
                        menuActive = true;

                        m_Mode = (int)STEP.CHECK;
                    }
                }
                break;

            case (int)STEP.CHECK:
                {
                    if (isClick)
                    { // 押された場合
                        string tHelpKey = string.Empty;
                        // The first matching substring wins, so the order matters.
                        // "05_friend_point" fails the user_rank, stamina and "03_friend" checks,
                        // then matches friend_point and gives HELP_MSG_FRIEND_POINT. "03_friend"
                        // is tested before the other friend entries.
                        if (lastHitObjName.Contains("user_rank"))
                        {
                            tHelpKey = "HELP_MSG_USER_RANK";
                        }
                        else if (lastHitObjName.Contains("stamina"))
                        {
                            tHelpKey = "HELP_MSG_STAMINA";
                        }
                        else if (lastHitObjName.Contains("03_friend"))
                        {
                            tHelpKey = "HELP_MSG_FRIEND";
                        }
                        else if (lastHitObjName.Contains("friend_point"))
                        {
                            tHelpKey = "HELP_MSG_FRIEND_POINT";
                        }
                        else if (lastHitObjName.Contains("friend_invite"))
                        {
                            tHelpKey = "HELP_MSG_FRIEND_INVITE";
                        }
                        else if (lastHitObjName.Contains("friend_post"))
                        {
                            tHelpKey = "HELP_MSG_FRIEND_POST";
                        }
                        else if (lastHitObjName.Contains("friend_serch"))
                        {
                            tHelpKey = "HELP_MSG_FRIEND_SERCH";
                        }
                        else if (lastHitObjName.Contains("delete"))
                        {
                            tHelpKey = "HELP_MSG_DELETE";
                        }
                        else if (lastHitObjName.Contains("dataTrans"))
                        {
                            tHelpKey = "HELP_MSG_DATA_TRANS";
                        }

                        // A name that matches no topic leaves the key empty, so no sound or dialog
                        // is triggered and the state stays at CHECK.
                        if (tHelpKey != string.Empty)
                        {
                            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                            // The returned dialog is kept so that the next two states can poll its
                            // mode and button.
                            m_Dialog = Dialog.Open1B(tHelpKey, "BTN_OK", true);
                            m_Mode = (int)STEP.DIALOG;
                        }
                        // Runs after the state change, so the click is cleared even when a dialog
                        // opened.
                        ResetButton();
                    }
                    else if (closeRequest)
                    { // 閉じる
                        Close(true);
                    }
                }
                break;

            case (int)STEP.DIALOG:
                {
                    // Waits until the dialog is idle and OK is pressed; until then the state stays
                    // at DIALOG.
                    if (m_Dialog.dmode == Dialog.Mode.Stay)
                    {
                        if (m_Dialog.button == DlgButton.Ok)
                        {
                            m_Dialog.Close();
                            m_Mode = (int)STEP.DIALOG_WAIT;
                        }
                    }
                }
                break;

            case (int)STEP.DIALOG_WAIT:
                {
                    // Clicks are accepted again only after the closing has finished, which stops a
                    // click during the close animation from opening another dialog.
                    if (m_Dialog.dmode == Dialog.Mode.ClosingFinished)
                    {
                        m_Mode = (int)STEP.CHECK;
                    }
                }
                break;
        }
    }
}
