/*
 * Shows a running chain count and a soul count on digit sprites, moving the display 30 units
 * sideways per chain step and playing enter, attack or exit animations. CountUp and CountDown
 * change the chain, FadeOut picks the closing animation and zeros both counts, and Update then
 * hides the object once the chain is zero and no animation is playing, re-enabling the player UI.
 */
using UnityEngine;

public class Chain : MonoBehaviour
{
	public enum AnimKind
    {
        ChainIn,    // c’Êß”»’èƒŒƒ[ƒVƒ‡ƒ“
        ChainAtk,   // c’ÊUŒ‚ƒ‚[ƒVƒ‡ƒ“
        ChainOut,  // c’ÊƒŒƒ“ƒWƒQ[ƒW‚ÌUŒ‚ƒ‚[ƒVƒ‡ƒ“
    };

    /// <summary>
    /// Indexed by the AnimKind value, so entries must stay in the same order as the enum.
    /// </summary>
    private static readonly string[] ANIM_NAME =
    {
        "chain_in",         // c’Êß”»’èƒŒƒ[ƒVƒ‡ƒ“
        "chain_atk",        // c’ÊUŒ‚ƒ‚[ƒVƒ‡ƒ“
        "chain_out",         // c’ÊƒŒƒ“ƒWƒQ[ƒW‚ÌUŒ‚ƒ‚[ƒVƒ‡ƒ“
    };
	
	public UIAlignedSprite m_Number;
	public UIAlignedSprite m_Soul;
	public int m_CurrentChain = 0;
	public int m_CurrentSoul = 0;
	public ParticleSystem m_Effect;
	private Animation m_Anim ;
	
	void Awake()
	{
		m_Anim = GetComponent<Animation>();	
	}
	
	void OnDestroy()
	{
		m_Anim = null;
	}
	
	/// <summary>
	/// Fetches the Animation again if Awake has not run yet, since PlayAnimation and Update use it
	/// without a null check.
	/// </summary>
	public void Init()
	{		
		if(m_Anim == null)
		{
			m_Anim = GetComponent<Animation>();	
		}
		
		m_CurrentChain = 0;
		m_CurrentSoul = 0;
	}
	
	public void PlayAnimation(AnimKind kind)
	{
		m_Anim.Play(ANIM_NAME[(int)kind]);
	}
	
	public void CountUp()
	{
		// The first step shows the whole object with its intro and hides the particle effect until
		// a successful FadeOut; each later step shifts the display right by 30 instead.
		if(m_CurrentChain == 0)
		{
			gameObject.SetActiveRecursively(true);
			PlayAnimation(AnimKind.ChainIn);
			m_Effect.gameObject.SetActiveRecursively(false);
		}
		else
		{
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + 30.0f, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);//ƒYƒŒ”»’è‚ðC³
		}
		
		m_CurrentChain ++;
		UpdateNumber(m_Number, m_CurrentChain);
	}

	public void SetSoul(int num)
	{
		m_CurrentSoul = num;
		UpdateNumber(m_Soul, m_CurrentSoul);
	}

	public void CountDown()
	{
		m_CurrentChain -= 1;
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x - 30.0f, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);//ƒYƒŒ”»’è‚ðC³
		UpdateNumber(m_Number, m_CurrentChain);
	}

	public void UpdateNumber(UIAlignedSprite sprite, int number)
	{

		int temp = number;
		// ‚‚Ì•û
		Vector2 new_offset = new Vector2(0, 0);
		// Only the ones digit is shown: the sprite offset is 10 minus the digit, so 7 gives 3 and
		// 0 gives 10.
		new_offset.y = 10 - temp % 10;
		sprite.Offset = new_offset;

		temp /= 10;
	}
	
	public void FadeOut(bool success)
	{
		if(success)
		{
			PlayAnimation(AnimKind.ChainAtk);
			if(m_CurrentChain >= 1)
			{
				m_Effect.gameObject.SetActiveRecursively(true);
				m_Effect.Play();
			}
		}
		else
		{
			PlayAnimation(AnimKind.ChainOut);
			if( m_CurrentChain < 1)
			{
				Singleton<UIStatusManager>.Instance.SetPlayerUIEnable(true);
			}
		}
		m_CurrentChain = 0;
		m_CurrentSoul = 0;
	}
	
	public void Update()
	{
		// UIƒAƒjƒ[ƒVƒ‡ƒ“‚ªI—¹‚µ‚½‚ç
		if(m_CurrentChain == 0 &&  !m_Anim.isPlaying)
		{
			gameObject.SetActiveRecursively(false);
			Singleton<UIStatusManager>.Instance.SetPlayerUIEnable(true);
		}
	}	
	
}
