/*
 * Drives the help menu through a per-frame state machine on top of UIMenuCtrl. Reset sets the
 * menu's own mode, its back target and its text keys. Each Update first lets BaseUpdate decide
 * whether to continue, then steps through setup, waiting for other menus to close, waiting for the
 * open to finish, and finally watching clicks. A click is routed to a help sub-menu chosen by a
 * substring of the clicked object's name, and a close request closes the menu.
 */
using UnityEngine;

public class MMHelpMenu : UIMenuCtrl
{
    /// <summary>
    /// The Update switch uses the literals 0, 1 and 2, which match SETUP, FADE_WAIT and OPEN_WAIT;
    /// CHECK sits apart at 100.
    /// </summary>
    private enum STEP
    {
        SETUP,
        FADE_WAIT,
        OPEN_WAIT,

        CHECK = 100,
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

        m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        // ETC_MENU is the mode this menu returns to when it is left.
        m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
        m_TitleKey = "MT_HELP_MENU";
        m_UnderMessageKey = "MS_HELP_MENU";

        m_HelpKey = "MH_HELP_MENU";
    }

    //----------------------------------------------------------------//
    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    //----------------------------------------------------------------//
    void Update()
    {
        // When BaseUpdate returns false, the whole state machine skips this frame.
        if (BaseUpdate() == false)
        {
            return;
        }

        switch (m_Mode)
        {
            case 0:
                {
                    // The mode advances before the work, so setup runs only once.
                    m_Mode++;

                    if (!mb_ActiveList)
                    {
                        m_DragList.enabled = false;
                        m_ListObjRoot.SetActiveRecursively(false);
                    }
                }
                break;

            case 1:
                {
                    // Opens only after the close counter reaches 0, that is, after every other
                    // menu has finished closing.
                    if (m_CloseMenuCount == 0)
                    {   // メニューが全部閉じたらオープン
                        Open();
                        m_Mode++;
                    }
                }
                break;

            case 2: // 復帰待ち
                {
                    // openRequest going false marks the end of the opening, so input is accepted
                    // only from this point.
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
                        // The first matching substring wins, so the order matters: a name
                        // containing both "unit" and "rule" goes to the rule help. A name that
                        // matches none changes nothing, but still resets the button.
                        if (lastHitObjName.Contains("rule"))
                        {
                            MainMenu.Instance.ChangeMenu(
                            UIMainMenu.MENU_MODE.ETC_HELP_RULE, false);
                        }
                        else if (lastHitObjName.Contains("unit"))
                        {
                            MainMenu.Instance.ChangeMenu(
                            UIMainMenu.MENU_MODE.ETC_HELP_UNIT, false);
                        }
                        else if (lastHitObjName.Contains("quest"))
                        {
                            MainMenu.Instance.ChangeMenu(
                            UIMainMenu.MENU_MODE.ETC_HELP_QUEST, false);
                        }
                        else if (lastHitObjName.Contains("union"))
                        {
                            MainMenu.Instance.ChangeMenu(
                            UIMainMenu.MENU_MODE.ETC_HELP_UNION, false);
                        }
                        else if (lastHitObjName.Contains("other"))
                        {
                            MainMenu.Instance.ChangeMenu(
                            UIMainMenu.MENU_MODE.ETC_HELP_OTHER, false);
                        }
                        // Clearing the button state keeps the same click from being handled again
                        // on the next frame.
                        ResetButton();
                    }
                    else if (closeRequest)
                    { // 閉じる
                        Close(true);
                    }
                }
                break;
        }
    }
}
