/*
 * Adjusts the gacha background once on the tall display. The sprite's Y scale becomes 1000 and
 * each texture's Y scale grows by 88, then the component disables itself.
 */
using UnityEngine;

public class GaChaEffect : MonoBehaviour {

    [SerializeField] private UISprite m_BgSprite;
    [SerializeField] private UITexture[] m_BgTextures;

	// Use this for initialization
	void Awake () 
    {
        if (SystemUtility.is_iPhone5_Display())
        {
            Vector3 bgScale = m_BgSprite.transform.localScale; 
            bgScale.y = 1000;
            m_BgSprite.transform.localScale = bgScale;

            Vector3 scale = Vector3.zero;
            for (int i = 0; i < m_BgTextures.Length; ++i)
            {
                scale = m_BgTextures[i].transform.localScale;
                scale.y += 88;
                m_BgTextures[i].transform.localScale = scale;
            }
        }
        this.enabled = false;
	}
}
