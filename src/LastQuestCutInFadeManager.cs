/*
 * Fans one alpha value out to a group of UI elements: Start gathers every UIColorFade under the
 * configured roots, including inactive ones, and Update pushes m_Alpha to each active fade, the
 * label and the icon whenever the value changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LastQuestCutInFadeManager : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelObj;

	[SerializeField]
	private UISprite m_IconObj;
	
	[SerializeField]
	private GameObject[] m_UIColorFadeObj;
	private UIColorFade[] m_FadeObjs;
	
	[SerializeField]
	private float m_Alpha = 1.0f;
	private float m_CurrentAlpha = 1.0f;
	
	void Start()
	{
		List<UIColorFade> tmpFadeList = new List<UIColorFade>( 100 );
		{
			UIColorFade[] tmpFade;
			for( int i = 0; i < (m_UIColorFadeObj.Length); ++i )
			{
				tmpFade	= m_UIColorFadeObj[i].GetComponentsInChildren<UIColorFade>( true );
				for( int j = 0; j < tmpFade.Length; ++j ){
					tmpFadeList.Add( tmpFade[j] );
				}
			}
		}
		m_FadeObjs = tmpFadeList.ToArray();
	}
	
	void Update()
	{
		// Applied only on change, so elements inactive at that moment keep their old alpha until
		// m_Alpha changes again.
		if( m_Alpha != m_CurrentAlpha )
		{
			m_CurrentAlpha = m_Alpha;			
			
			int charaColorNum = 0;
			for( int i = 0; i < m_FadeObjs.Length; ++i )
			{
				if( m_FadeObjs[i].isActiveAndEnabled ){
					m_FadeObjs[i].SetAlphaScale( m_Alpha );				
					charaColorNum++;
				}
			}

			if( ( m_LabelObj != null ) && ( m_LabelObj.isActiveAndEnabled ) ){
				m_LabelObj.alpha = m_Alpha;
				charaColorNum++;
			}
			if( ( m_IconObj != null ) && ( m_IconObj.isActiveAndEnabled ) ){
				m_IconObj.alpha = m_Alpha;
				charaColorNum++;
			}
		}
	}
}
