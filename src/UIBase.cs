/**
 * @file UIBase.cs
 * @brief UIの基底クラス(インプットイベント処理なんかをさばく予定)
 * Date: 2011.10.22
 */

using UnityEngine;

/**
 * @brief UIの基底クラス(インプットイベント処理なんかをさばく予定)
 */
public class UIBase : MonoBehaviour
{
	[HideInInspector] public UIBase parentUI;
	[HideInInspector] public string lastHitObjName;
	[HideInInspector] public string lastHitParentObjName;
	[HideInInspector] public GameObject lastHitGO;
	[HideInInspector] public GameObject lastHitParentGO;
	[HideInInspector] public bool isClick = false;
	[HideInInspector] public bool isTouch = false;
	[HideInInspector] public bool isLongPress = false;
	[HideInInspector] public string longPressedObjName;
	[HideInInspector] public string longPressedObjParentName;
	[HideInInspector] public GameObject longPressedGO;
	[HideInInspector] public GameObject longPressedParentGO;
	[HideInInspector] public LongPressButton longPressButton;
	
	protected int m_Mode;
	protected int m_Seq;
	public bool m_Pause;
	
	/// @brief 初期化的な何かを行う関数
	/// @warning Awakeとかだとロードの関係で破綻するので仕方なくStartに入れる
	protected virtual void Start()
	{
		m_Pause = false;
		// Reset is virtual, so a subclass override already runs here during Start.
		Reset();
	}
	
	/// @brief UIリセット
	public virtual void Reset()
	{
		m_Mode = 0;
		m_Seq = 0;
		isClick = false;
	}
	
	/// 共通動作
	protected virtual bool BaseUpdate()
	{
		// Returns false while paused, while a scene load is still in progress, or while
		// communication has not finished; subclasses are expected to skip their update on false.
		if( m_Pause ||
			!ApplicationRTD.SceneManager.isLoaded ||
			!ComManager.IsEnd() )
		{
			return false;
		}

		return true;
	}
	
	//----------------------------------------------------
	//! 決定音を鳴らす
	//----------------------------------------------------
	public static void PlaySE_OK()
	{
		// Sound is skipped, not an error, when no SoundManager exists.
		if( Singleton<SoundManager>.Instance != null )
		{
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		}
	}
	
	//----------------------------------------------------
	//! 選択音を鳴らす
	//----------------------------------------------------
	public static void PlaySE_SELECT()
	{
		if( Singleton<SoundManager>.Instance != null )
		{
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
		}
	}
	
	/** @brief Called by UI Buttons when they get pushed and released in the window.
	 *  @param go The selected gameobject.
	 */
	virtual public void PushButton( GameObject go )
	{
		// Presses during pause are dropped, not queued.
		if ( m_Pause )	return;
		isClick = true;
		lastHitObjName = go.name;
		// go must have a parent transform; a root object throws NullReferenceException here.
		lastHitParentObjName = go.transform.parent.name;
		lastHitGO = go;
		lastHitParentGO = go.transform.parent.gameObject;
	}
	
	
	/** @brief Called by UI Buttons when they get long pressed in the window.
	 *  @param go The selected gameobject.
	 */
	virtual public void LongPressed( GameObject go )
	{
		if ( m_Pause )	return;
		isLongPress = true;
		longPressedObjName = go.name;
		// Same parent requirement as PushButton.
		longPressedObjParentName = go.transform.parent.name;
		longPressedGO = go;
		longPressedParentGO = go.transform.parent.gameObject;
		// Takes the button that InputManager holds at this moment, so it must be read during the
		// same press.
		longPressButton = InputManager.longPressButton;
	}
	
	/** @brief Called by PushButton,give a push button name string.
	 */
	virtual public void OnButtonClick(string buttonName)
	{
		if ( m_Pause )	return;
	}
	
	/** @brief Set all box collider children's enable.
	 */
	public void SetChildColliderEnable( bool sw )
	{
		// Includes only active children, so colliders on inactive objects keep their old state.
		BoxCollider[] child = GetComponentsInChildren<BoxCollider>();
		if ( child!=null && child.Length>0 ) {
			for ( int i=0; i<child.Length; ++i ) {
				child[i].enabled = sw;
			}
		}
	}
	
	/** @brief Reset button latest state.
	 */
	public void ResetButton()
	{
		lastHitObjName = null;
		lastHitParentObjName = null;
		lastHitGO = null;
		lastHitParentGO = null;
		isClick = false;
		isTouch = false;
		// Clears the long press state too, so one call resets all input from the last press.
		ResetLongPress();
	}

	/** @brief Reset button latest state.
	 */
	public void ResetLongPress()
	{
		isLongPress = false;
		longPressedGO = null;
		longPressedParentGO = null;
		longPressedObjName = null;
		longPressedObjParentName = null;
		longPressButton = null;
	}
}
