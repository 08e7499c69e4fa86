/*
 * One selectable chat stamp. Setup points its sprite at the stamp's sprite name and remembers the
 * id. SendStamp plays a confirm sound, asks QuestChatManager to send the stamp to the other
 * players, and shows the same stamp over the local player, because the send reaches others only.
 */
using UnityEngine;

public class UIChatStamp : MonoBehaviour
{
    [SerializeField] private UISprite m_Sprite;
    public UISprite sprite
    {
        get { return m_Sprite; }
    }
    private int m_StampId;
    public int stampId
    {
        get { return m_StampId; }
    }

    void OnDestroy()
    {
        Release();
    }

    /// <summary>
    /// 破棄時後始末
    /// </summary>
    public void Release()
    {
        m_Sprite = null;
    }

    /// <summary>
    /// スタンプ情報をセットアップ
    /// </summary>
    public void Setup(int stampId, Vector3 localScale)
    {
        string name = QuestChatManager.MakeStampSpriteName( stampId );
        if ( m_Sprite != null ) {
            m_Sprite.spriteName = name;
            // MakePixelPerfect resizes the sprite for the new image, and the given scale is
            // applied after it.
            m_Sprite.MakePixelPerfect();

            this.name = name;

            m_Sprite.transform.localScale = localScale;
        }
        // The id is stored even when no sprite is assigned.
        this.m_StampId = stampId;
    }

    private void SendStamp()
    {
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        var chatManager = Singleton<QuestChatManager>.Instance;
        if( chatManager != null )
        {
            chatManager.Request_SendChatStamp( stampId );

            // 送信スタンプを自分にも表示する
            if( Singleton<UIMultiplayRoomMemberStatus>.Instance != null )
            {
                Singleton<UIMultiplayRoomMemberStatus>.Instance.ShowMyStampBalloon( stampId );
            }
        }
    }
}
