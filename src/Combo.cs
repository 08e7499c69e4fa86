/*
 * Counts a combo up to 99 on two digit sprites, with the ones digit in slot 0 and the tens digit
 * in slot 1, and plays emphasis animations at 4, 8, 12 and 16. A static flag shared by all
 * instances decides whether CountUp plays the intro. End plays the outro, and Update deactivates
 * the object and zeros the count once that animation has finished.
 */
using UnityEngine;


public sealed class Combo : MonoBehaviour
{
	public UIAlignedSprite[] m_NumberSprite;
	public Animation[] m_NumberSprtAnim;
	public int m_CurrentCombo = 0;
	public bool m_Active = false;
    private static bool m_IsActive = false;
    public static bool isActive { get { return m_IsActive; } }

	private Animation m_Anim ;

    void Awake()
    {
        m_Anim = GetComponent<Animation>();
        if (m_NumberSprite != null)
        {
            // Rebuilds the per-digit Animation array from the sprites, replacing any serialized
            // contents, so its indices match m_NumberSprite.
            m_NumberSprtAnim = new Animation[m_NumberSprite.Length];
            for (int i = 0; i < m_NumberSprtAnim.Length; ++i)
            {
                m_NumberSprtAnim[i] = m_NumberSprite[i].GetComponent<Animation>();
            }
        }
    }

    void OnDestroy()
    {
        m_Anim = null;

        Util.Release(m_NumberSprtAnim);
        m_IsActive = false;
        Util.Release(m_NumberSprite);
    }

    public void End()
    {
        // Does nothing unless a combo is running and the object is active, and it clears the flag,
        // so repeated calls play the outro only once.
        if (!isActive || !gameObject.activeInHierarchy)
        {
            return;
        }

        UpdateNumber();

        m_Active = false;
        m_IsActive = false;
        m_Anim.Play("combo_out", PlayMode.StopAll);
    }

	public void Init()
	{
		m_CurrentCombo = 0;
		UpdateNumber();
	}
	
	public void UnLoad()
	{
		m_NumberSprite[0] = null;
		m_NumberSprite[1] = null;
	}

	public void CountUp()
	{
		if( m_IsActive == false )
		{
			m_Active = true;
			m_IsActive = true;
			gameObject.SetActive(true);
			m_Anim.Play("combo_in",PlayMode.StopAll);
			m_NumberSprite[0].transform.localScale = new Vector3(48.7f,57.3f,m_NumberSprite[0].transform.localScale.z);
			m_NumberSprite[1].transform.localScale = new Vector3(48.7f,57.3f,m_NumberSprite[0].transform.localScale.z);

		}
		
		m_CurrentCombo ++;
		
		// Clamped so the count never needs more than the two digit sprites.
		if (m_CurrentCombo >= 99)
		{
			m_CurrentCombo = 99;
		}
	
		// Š¨‚Ì‚ ‚é‚µ‚Ö‚ñ
		if( m_CurrentCombo == 4)
		{
			m_NumberSprtAnim[0].Play("combo_countup01");
			m_NumberSprtAnim[1].Play("combo_countup01");

		}
		if( m_CurrentCombo == 8)
		{
			m_NumberSprtAnim[0].Play("combo_countup02");
			m_NumberSprtAnim[1].Play("combo_countup02");
		}
		if( m_CurrentCombo == 12)
		{
			m_NumberSprtAnim[0].Play("combo_countup03");
			m_NumberSprtAnim[1].Play("combo_countup03");
		}
		if( m_CurrentCombo == 16)
		{
			m_NumberSprtAnim[0].Play("combo_countup04");
			m_NumberSprtAnim[1].Play("combo_countup04");
		}
		UpdateNumber();
	}
	
	public void Update()
	{
		// UIƒAƒjƒ[ƒVƒ‡ƒ“‚ªI—¹‚µ‚½‚ç
		if(m_Active == false && !m_Anim.isPlaying)
		{
			gameObject.SetActive(false);
			m_CurrentCombo = 0;
		}
	}
	
	public void UpdateNumber()
	{
		int loop = m_NumberSprite.Length;
		int temp = m_CurrentCombo;
		// ‚‚Ì•û
		Vector2 new_offset = new Vector2(0,0);
		for(int i = 0; i < loop; i++)
		{
			// Slot i takes the digit at place i; for 23, slot 0 gets offset 7 and slot 1 gets
			// offset 8.
			new_offset.y = 10 - temp % 10;
			m_NumberSprite[i].Offset = new_offset;
			temp /= 10;
		}
		// The tens sprite is hidden below 10 and turned back on when the count reaches exactly 10.
		if(m_CurrentCombo < 10)
		{
			m_NumberSprite[1].enabled = false;
		}
		else if(m_CurrentCombo == 10)
		{
			m_NumberSprite[1].enabled = true;
		}
	}	
}
