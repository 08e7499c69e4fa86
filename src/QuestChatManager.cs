/*
 * Runs the in-quest chat stamps for multiplayer. It builds a fixed table of eight stamp entries
 * and shows or hides the chat UI depending on whether the session is multiplayer. It sends a
 * chosen stamp to the other players and counts how often each stamp was sent. Received stamps are
 * shown as balloons over the sender's status. Awake prepares the table and the statistics, Start
 * registers the network receive callback, and OnDestroy removes it, so incoming stamps are handled
 * between Start and OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestChatManager : Singleton<QuestChatManager> {

    /// <summary>
    /// Stamp entry whose id and itemId both take the constructor argument, so for every entry built
    /// here the two are equal.
    /// </summary>
    public class ChatItemMaster {
        public int id;
        public int itemId;
        public ChatItemMaster(int sid) {
            id = sid;
            itemId = sid;
        }
    };
    private const int CHAT_ITEM_MAX = 8;
    private ChatItemMaster[] m_TempChatItemMaster = null;
    public int GetChatItemMax()
    {
        return CHAT_ITEM_MAX;
    }
    /// <summary>
    /// Linear search over the stamp table. It returns null if the table has not been built yet or
    /// if no entry has the id. With the table from CreateStampList, that means any id outside 1 to
    /// 8.
    /// </summary>
    public ChatItemMaster GetChatItemMaster(int id) {
        if (m_TempChatItemMaster == null) {
            return null;
        }
        for(int i = m_TempChatItemMaster.Length, j = 0; j < i; j++) {
            if (m_TempChatItemMaster[j].id == id) {
                return m_TempChatItemMaster[j];
            }
        }
        return null;
    }

    [SerializeField] private UIQuestChat m_ChatUI;
    public UIQuestChat chatUI {
        get { return m_ChatUI; }
    }

    enum State
    {
        DISABLE = 0,
        WAIT,
    };

    private State m_State = State.DISABLE;                // 進行状態.
    private Dictionary<int, int> m_ChatStats;
    public Dictionary<int, int> chatStats
    {
        get
        {
            return m_ChatStats;
        }
    }


    /// <summary>
    /// Builds the table only once. Entry i gets id i + 1, so slot 0 holds stamp 1 and slot 7 holds
    /// stamp 8.
    /// </summary>
    void CreateStampList()
    {
        if(null == this.m_TempChatItemMaster)
        {
            this.m_TempChatItemMaster = new ChatItemMaster[CHAT_ITEM_MAX];
            for (int i = 0; i < CHAT_ITEM_MAX; i++)
            {
                this.m_TempChatItemMaster[i] = new ChatItemMaster(i + 1);
            }
        }
    }

    protected override void Awake() {
        base.Awake();
        CreateStampList();

        // Outside multiplayer the component disables itself and hides the chat UI. The statistics
        // dictionary is only created on the multiplayer path, so Request_SendChatStamp expects
        // that path to have run.
        bool isMulti = ResidentManager.IsMultiplay();
        if( isMulti == false )
        {
            enabled = false;
            SetEnableChatUI( false );
        }
        else
        {
            Init();
            ChangeState( State.WAIT );
        }
    }

	protected override void OnDestroy () {
        // Unregisters the receive callback that Start registered, so the network event manager no
        // longer calls into this destroyed manager.
        RemoveCallback();
        Util.Release(ref m_TempChatItemMaster);

		base.OnDestroy ();
    }

    void Start() {
        // Applies the multiplayer check to the chat UI again and registers MultiEvCB_ReceiveChat
        // for stamp events. Registration is skipped when no network event manager exists.
        bool isMulti = ResidentManager.IsMultiplay();
        SetEnableChatUI( isMulti );
        InitCallback();
    }

    void Init() {
        m_ChatStats = new Dictionary<int, int>(10);
    }

    void InitCallback() {
        if( PhotonSingleton<NetworkLib.NetEventManagerBase>.Instance != null ) {
            PhotonSingleton<NetworkLib.NetEventManagerBase>.Instance.SetCallback(
                                                    NetworkLib.NetEventID.Type.CHAT_STAMP_SEND, MultiEvCB_ReceiveChat);
        }
    }

    void RemoveCallback() {
        if( PhotonSingleton<NetworkLib.NetEventManagerBase>.Instance != null ) {
            PhotonSingleton<NetworkLib.NetEventManagerBase>.Instance.RemoveCallback(
                                                    NetworkLib.NetEventID.Type.CHAT_STAMP_SEND, MultiEvCB_ReceiveChat);
        }
    }

    void SetEnableChatUI( bool isEnable ) {
        if( m_ChatUI != null ) {
            m_ChatUI.gameObject.SetActive( isEnable );
            m_ChatUI.Setup( isEnable );
        }
    }

    // multi and quest end.
    public void CloseUI() {
        if( m_ChatUI != null ) {
            m_ChatUI.Close( false );
        }
    }

    //=========================================================================================
    // Stetemanager.
    //=========================================================================================

    void ChangeState(State state) {
        m_State = state;
    }

    void Update() {
        switch( m_State ) {
        case State.DISABLE:
        case State.WAIT:
            break;
        }
    }


    /// <summary>
    /// Sends the stamp to the other players only, closes the chat UI and increments the per-stamp
    /// send count. For example, the first send of stamp 3 stores 3 → 1, and a second send makes it
    /// 3 → 2. The sender's own balloon is shown by UIChatStamp, not here.
    /// </summary>
    public void Request_SendChatStamp(int stampId) {
        var multiEventMgr = MultiEventManager.GetInstance();
        if( multiEventMgr != null ) {
            var event_command = new MultiEvCmdSendChatData();
            event_command.Setup( stampId );
            multiEventMgr.RequestEvent(NetworkLib.SendTarget.Others, event_command);
        }
        if( m_ChatUI != null ) {
            m_ChatUI.Close( false );
        }

        if (!m_ChatStats.ContainsKey(stampId))
        {
            m_ChatStats.Add(stampId, 1);
        }
        else
        {
            m_ChatStats[stampId] = m_ChatStats[stampId] + 1;
        }
    }

    /// <summary>
    /// Ignores commands that are not stamp data. Otherwise it shows the stamp balloon next to the
    /// player whose actor id sent it.
    /// </summary>
    void MultiEvCB_ReceiveChat( NetworkLib.NetEventCommandBase command) {
        var chat_command = command as MultiEvCmdSendChatData;
        if( chat_command != null ) {
            // 受信スタンプをプレイヤーに表示する
            if( Singleton<UIMultiplayRoomMemberStatus>.Instance != null )
            {
                Singleton<UIMultiplayRoomMemberStatus>.Instance.ShowStampBalloon( chat_command.senderActorId, chat_command.GetStampId() );
            }
        }
    }

    /// <summary>
    /// The sprite name is CS followed by the id, e.g. stamp 3 → CS3.
    /// </summary>
    public static string MakeStampSpriteName(int stampId) {
        return "CS"+stampId;
    }
}
