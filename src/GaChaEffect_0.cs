/*
 * On the tall display, moves this object and the gacha button to fixed Y positions when the
 * component wakes, then disables itself so it does no further work.
 */
using UnityEngine;

public class GaChaEffect_0 : MonoBehaviour 
{

	// ================================================================ //
	//!	プライベート変数
	// ================================================================ //

	//-----------------------------------------------------
    [SerializeField] private Transform 		m_GachaBtn;

	// ================================================================ //
	//!	パブリック関数
	// ================================================================ //

	//---------------------------------------
	//!
	//---------------------------------------
	void Awake() 
	{
		//- iphone5対応 -//
        if(SystemUtility.is_iPhone5_Display())
        {
			SystemUtility.SetPos_Y( this.gameObject.transform, -24.0f );
			SystemUtility.SetPos_Y( m_GachaBtn, -318.0f );
        }
		
        this.enabled = false;
	}
}
