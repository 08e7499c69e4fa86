/*
 * Displays one day of a monthly login bonus. Init sets the day label, shows the sprite for the
 * present type and scatters an existing stamp. PlayStump animates a new stamp, and Update plays a
 * sound halfway through it, then disables itself. All icons share one static random generator
 * seeded from the user id and month, so the scatter repeats until ClearRandom.
 */
using UnityEngine;
using System;

public class LoginBonusIcon : MonoBehaviour
{
	private static System.Random m_cRand;
	
	[SerializeField]
	public UISprite m_IconBG;
	[SerializeField]
	public UILabel m_LabelDays;
	[SerializeField]
	public UISprite[] m_IconArray;
	
	[HideInInspector]
	public int m_PresentType;
	[HideInInspector]
	public int m_PresentParam;
	
	[HideInInspector]
	private bool m_bIsPlayStump;
	
	public static void InitRandom( int nMonth )
	{
		if( LoginBonusIcon.m_cRand == null )
		{
			// Seeded only when unset: user id 1234 and month 5 give seed 1239.
			LoginBonusIcon.m_cRand = new System.Random((int)ClientData.m_ComPlayerData.user_id + nMonth);
		}
	}
	
	public static void ClearRandom()
	{
		LoginBonusIcon.m_cRand = null;
	}
	
	public bool Init( MasterDataRTD.MonthlyLoginBonusMaster BonusParam, int nMonth, int nDay, bool isStump, bool isPlayTodayStump )
	{
		LoginBonusIcon.InitRandom(nMonth);
		
		m_PresentType = BonusParam.present_type;
		m_PresentParam = BonusParam.present_param;
		
		m_LabelDays.text = nDay.ToString();
		
		// Only the sprite whose index equals the present type stays active; index 4 shows the unit
		// and index 5 is the stamp.
		for( int i = 0; i < m_IconArray.Length; ++i )
		{
			if( m_IconArray[i] )
				m_IconArray[i].gameObject.SetActiveRecursively( i == m_PresentType );
		}
		
		if( m_PresentType == 4 )
		{
			// ユニットアイコン設定
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_IconArray[4], ClientData.GetUnitMasterRecord( m_PresentParam ).icon_name, PlayerUnitData.UnitAttribute.FIRE, false, null);
		}
		
		// Shown only for stamped days other than the one stamped today, which PlayStump reveals.
		m_IconArray[5].gameObject.SetActiveRecursively( isStump && !isPlayTodayStump );
		if( isStump )
		{
			// スタンプ位置と角度ランダムに
			Vector3 vPos = m_IconArray[5].transform.localPosition;
			// Next(-1000,1000) returns -1000 to 999, so offsets and rotation range from -10.00 to
			// 9.99.
			vPos.x += m_cRand.Next(-1000,1000) * 0.01f;
			vPos.y += m_cRand.Next(-1000,1000) * 0.01f;
			m_IconArray[5].transform.localPosition = vPos;
			m_IconArray[5].transform.localRotation = Quaternion.Euler( 0, 0, m_cRand.Next(-1000,1000) * 0.01f );
		}
		
		enabled = isStump;
		
		return true;
	}
	
	void Awake ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( m_bIsPlayStump )
		{
			AnimationState state = m_IconArray[5].GetComponent<Animation>()["Stump_in"];
			// At half the clip length the sound plays once, and the flag and the component are
			// both turned off.
			if( state.time >= state.length * 0.5f )
			{
				if( SoundManager.Instance != null )
				{
					SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
				}
				m_bIsPlayStump = false;
				enabled = false;
			}
		}
	}
	
	public string GetPresentText()
	{
		string strText = string.Empty;
		// Types 1 to 4 are formatted with their parameter; any other type returns an empty string.
		switch( m_PresentType )
		{
		case 1:		// スマプ
			strText = string.Format( GameText.Get("LOGINBONUS_1_1"), m_PresentParam );
			break;
		case 2:		// エナジー
			strText = string.Format( GameText.Get("LOGINBONUS_1_2"), m_PresentParam );
			break;
		case 3:		// ガチャコイン
			strText = string.Format( GameText.Get("LOGINBONUS_1_3"), m_PresentParam );
			break;
		case 4:		// ユニット
			strText = string.Format( GameText.Get("LOGINBONUS_1_4"), ClientData.GetUnitMasterRecord(m_PresentParam).name );
			break;
		}
		return strText;
	}
	
	public void PlayStump()
	{
		if( m_IconArray[5] )
		{
			m_IconArray[5].gameObject.SetActiveRecursively( true );
			m_IconArray[5].GetComponent<Animation>().Play( "Stump_in" );
			
			m_bIsPlayStump = true;
			enabled = true;
		}
	}
}
