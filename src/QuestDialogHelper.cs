/*
 * Tracks the quest's dialogs by kind, so callers can ask whether any dialog, or any dialog other
 * than one kind, is open, and can close them in bulk. Start caches the list of DialogKind values,
 * looks each dialog up once, then disables the component because it needs no per-frame work. The
 * bulk queries and closes re-run UpdateDialogReference for each kind first, which only searches
 * while the cached reference is still null, so dialogs that appear later are picked up then. The
 * static helpers go through the singleton instance and return false or do nothing when it does not
 * exist.
 */
using UnityEngine;

public class QuestDialogHelper : Singleton<QuestDialogHelper> {
    public enum DialogKind {
        ActiveSkill,
        LimitSkill,
        QuestMenu,
        MultiChat,
        Continue,
        System,
    }

    UISkillDialog   m_ASDialog;
    UILimitSkillDialog  m_LSDialog;
    BattleMenuManager   m_QuestMenu;
    GameStatus      m_GameStatus;
    UIQuestChat     m_MultiChat;

    /// <summary>
    /// Filled in Start from the enum's values. The loops below iterate it, so they expect Start to
    /// have run.
    /// </summary>
    DialogKind[] m_DialogKinds = null;

    protected override void Awake() {
        base.Awake();
    }

    protected override void OnDestroy() {
        m_ASDialog = null;
        m_LSDialog = null;
        m_QuestMenu = null;
        m_GameStatus = null;
        m_MultiChat = null;

        base.OnDestroy();
    }

    void Start() {
        m_DialogKinds = System.Enum.GetValues (typeof(DialogKind)) as DialogKind[];
        for(int i = m_DialogKinds.Length, j = 0; j < i; j++) {
            UpdateDialogReference(m_DialogKinds[j]);
        }

        enabled = false;
    }

    /// <summary>
    /// Resolves the reference for one kind only while the cached one is null. The two skill dialogs
    /// are found by scene search; the menu, game status and chat UI come through their singletons.
    /// System keeps no reference because its state is read from Dialog directly.
    /// </summary>
    void UpdateDialogReference(DialogKind kind) {
        switch(kind) {
        case DialogKind.ActiveSkill:
            if( m_ASDialog == null ) {
                m_ASDialog = FindObjectOfType<UISkillDialog>();
            }
            break;
        case DialogKind.LimitSkill:
            if( m_LSDialog == null ) {
                m_LSDialog = FindObjectOfType<UILimitSkillDialog>();
            }
            break;
        case DialogKind.QuestMenu:
            if( m_QuestMenu == null ) {
                m_QuestMenu = Singleton<BattleMenuManager>.Instance;
            }
            break;
        case DialogKind.MultiChat:
            if( Singleton<QuestChatManager>.Instance != null && m_MultiChat == null ) {
                m_MultiChat = Singleton<QuestChatManager>.Instance.chatUI;
            }
            break;
        case DialogKind.Continue:
            if( m_GameStatus == null ) {
                m_GameStatus = Singleton<GameStatus>.Instance;
            }
            break;
        case DialogKind.System: // none reference.
            break;
        }
    }

    /// <summary>
    /// Reads only the cached references, so a kind whose reference was never resolved reports
    /// closed. Continue counts as open when GameStatus says its continue dialog is open, and System
    /// when Dialog reports any open dialog.
    /// </summary>
    public bool IsOpen(DialogKind kind) {
        bool b = false;
        switch(kind) {
        case DialogKind.ActiveSkill:
            b = m_ASDialog != null && !m_ASDialog.IsClose();
            break;
        case DialogKind.LimitSkill:
            b = m_LSDialog != null && !m_LSDialog.IsClose();
            break;
        case DialogKind.QuestMenu:
            b = m_QuestMenu != null && !m_QuestMenu.IsCloseAll();
            break;
        case DialogKind.MultiChat:
            b = m_MultiChat != null && !m_MultiChat.IsClose();
            break;
        case DialogKind.Continue:
            b = m_GameStatus != null && m_GameStatus.IsOpenContinueDialog();
            break;
        case DialogKind.System:
            b = Dialog.IsOpenDialog();
            break;
        }

        return b;
    }

    /// <summary>
    /// Checks every kind except excludeDlg, refreshing each reference before checking it, and stops
    /// at the first open one.
    /// </summary>
    public bool IsOpenOthers(DialogKind excludeDlg) {
        bool b = false;
        for(int i = Singleton<QuestDialogHelper>.m_Instance.m_DialogKinds.Length, j = 0; j < i; j++) {
            DialogKind kind = m_DialogKinds[j];
            if( excludeDlg == kind ) {
                continue;
            }
            UpdateDialogReference(kind);
            b |= IsOpen(kind);
            if( b ) {
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// Unlike IsOpenOthers, this checks every kind without stopping early, refreshing each
    /// reference on the way.
    /// </summary>
    bool IsAnyOpen_() {
        bool b = false;
        for(int i = m_DialogKinds.Length, j = 0; j < i; j++) {
            UpdateDialogReference(m_DialogKinds[j]);
            b |= IsOpen(m_DialogKinds[j]);
        }
        return b;
    }

    /// Check if any quest-dialogs open or not.
    static public bool IsAnyOpen() {
        if( Singleton<QuestDialogHelper>.m_Instance == null ) {
            return false;
        }
        return Singleton<QuestDialogHelper>.m_Instance.IsAnyOpen_();
    }

    /// <summary>
    /// Continue and System have no close action here, so closing those kinds does nothing.
    /// </summary>
    public void Close(DialogKind kind) {
        switch(kind) {
        case DialogKind.ActiveSkill:
            if( m_ASDialog != null ) {
                m_ASDialog.Close();
            }
            break;
        case DialogKind.LimitSkill:
            if( m_LSDialog != null ) {
                m_LSDialog.Close();
            }
            break;
        case DialogKind.QuestMenu:
            if( m_QuestMenu != null ) {
                m_QuestMenu.CloseDialog_ForMulti();
            }
            break;
        case DialogKind.MultiChat:
            if( m_MultiChat != null ) {
                m_MultiChat.Close(true);
            }
            break;
        case DialogKind.Continue:
            break;
        case DialogKind.System: // None Close. 2014/11/11. Close Managerからコールされるから、呼ばせてはならぬっ.
            break;
        }
    }

    /// <summary>
    /// Although it loops over every kind, Close skips Continue and System, so only the two skill
    /// dialogs, the quest menu and the chat are closed.
    /// </summary>
    public static void CloseDialogsWithoutSystem() {
        if(Singleton<QuestDialogHelper>.m_Instance == null) {
            return;
        }

        for(int i = Singleton<QuestDialogHelper>.m_Instance.m_DialogKinds.Length, j = 0; j < i; j++) {
            DialogKind dlgKind = Singleton<QuestDialogHelper>.m_Instance.m_DialogKinds[j];
            Singleton<QuestDialogHelper>.m_Instance.UpdateDialogReference(dlgKind);
            Singleton<QuestDialogHelper>.m_Instance.Close(dlgKind);
        }
    }

    /// <summary>
    /// Each bit of excludeDlgBits is indexed by the DialogKind value. For example, passing
    /// (1&lt;&lt;3)|(1&lt;&lt;5) = 40 skips MultiChat (3) and System (5) and closes the rest.
    /// </summary>
    public static void CloseDialogs(int excludeDlgBits) {
        if(Singleton<QuestDialogHelper>.m_Instance == null) {
            return;
        }

        for(int i = Singleton<QuestDialogHelper>.m_Instance.m_DialogKinds.Length, j = 0; j < i; j++) {
            DialogKind dlgKind = Singleton<QuestDialogHelper>.m_Instance.m_DialogKinds[j];
            if( (excludeDlgBits & (1<<((int)dlgKind))) != 0 ) {
                continue;
            }
            Singleton<QuestDialogHelper>.m_Instance.UpdateDialogReference(dlgKind);
            Singleton<QuestDialogHelper>.m_Instance.Close(dlgKind);
        }
    }
}
