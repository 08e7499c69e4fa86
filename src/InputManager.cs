/*
 * Component that tracks touch and click state in static fields, so every reader shares one set of
 * values. PushButton handles a press reported by UICamera: it raycasts from the touch point,
 * records what was hit and forwards "PushButton" messages. Update runs long-press detection each
 * frame while mouse button 0 is held, resetting when the pointer moves or the object under it
 * changes, and sends "LongPressed" once the hold lasts long enough. Both paths write the same
 * static RaycastHit.
 */
using UnityEngine;

// タッチなど入力関係を管理
public class InputManager : Singleton<InputManager>
{
	// ボタンのレイヤー
	public LayerMask	m_ButtonLayerMask	= -1;

	// 開始
	public void Start()
	{
		// 初期化
		Reset();
	}


	// 初期化
	public virtual void Reset()
	{
		// 最終ヒット情報初期化
		ResetButton();

		// 長押し初期化
		ResetLongPress();
	}
	
	public static RaycastHit m_RaycastHit					= new RaycastHit();		// スクリーンからレイを飛ばして取得できるヒット情報
	
	// 最後に触った情報
	public static string		lastHitObjName		= null;						// オブジェクト名
	public static string		lastHitParentObjName= null;						// 親オブジェクト名
	public static GameObject	lastHitGO			= null;						// オブジェクト
	public static GameObject	lastHitParentGO		= null;						// 親オブジェクト

	/// <summary>
	/// Cleared only by ResetButton, so it stays true after a press until something resets it.
	/// </summary>
	public static bool			isClick				= false;					// UpdateButton後入る判定
	public static bool			isTouch				= false;					// 画面で指が触れている間trueになる

	//長押し
	public static bool			isLongPress			= false;					// 指押し続けているかどうか

	private	static float	m_FingerOverTime		= 0f;						// 指を押し続けている時間
	
	public static string		longPressedObjName		= null;					// オブジェクト名

	public static string		longPressedObjParentName= null;					// オブジェクト親名
	public static GameObject	longPressedGO			= null;					// オブジェクト
	public static GameObject	longPressedParentGO		= null;					// オブジェクト親
	public static LongPressButton longPressButton		= null;					// 長押し
	public static Vector3		longPressedPosition		= Vector3.zero;		// 長押し判定位置

	// 更新(レイヤー判定)
	public void Update()
	{
		// 指が触れている & 長押し前
		if( !isLongPress && Input.GetMouseButton(0) ){
			// 判定オブジェクト情報なし
			if( null == longPressedObjName ){
				ResetLongPress();
				longPressedObjName = GetLongPressedObjName();
			}else{
				string tmpName = GetLongPressedObjName();
				
				// ある程度移動していたら外れたことにする
				Vector3 mousePos = Input.mousePosition;
				// Squared distance against 8*8 avoids a square root: a move of (6,6) gives 72 and
				// resets, (5,5) gives 50 and keeps counting. ResetLongPress does not clear
				// longPressedPosition, so a new press is compared with the last stored position.
				float	offset = (mousePos - longPressedPosition).sqrMagnitude;
				if( offset > 8f*8f ){
					longPressedPosition = mousePos; // 新しく現在地登録
					//ハッチ外れ
					ResetLongPress();
				}else if( tmpName != longPressedObjName ){
					//ハッチ外れ
					ResetLongPress();
				}else if( !isLongPress ){
					m_FingerOverTime += Time.deltaTime;
					// Hold threshold in seconds; at 60 frames per second it is passed after about
					// 37 frames on the same object.
					if( m_FingerOverTime > 0.6f ){
						// The collider is present here because a matching non-null name means the
						// raycast just above hit something.
						longPressedGO		= m_RaycastHit.collider.gameObject;
						Transform parentTrans = m_RaycastHit.collider.gameObject.transform.parent;
						longPressedParentGO = ( null != parentTrans ) ? parentTrans.gameObject : null;
						longPressButton		= longPressedGO.GetComponent<LongPressButton>();
						if( null != longPressButton && longPressButton.longPressEnable && null != longPressButton.longPressedCallbackObj ){
							longPressButton.longPressedCallbackObj.SendMessage ( "LongPressed", longPressedGO);
						}
						if( null == longPressedParentGO ){
							longPressedObjParentName = null;
						}else{
							longPressedObjParentName = m_RaycastHit.collider.gameObject.transform.parent.name;
						}
						// Once this is true the outer condition fails even while the button is
						// still held, so the else branch clears the long-press state on the next
						// frame and timing starts over.
						isLongPress = true;
					}
				}
			}
		}else{
			// 指が離れている
			if( null != longPressedObjName  ){
				//ハッチ外れ
				ResetLongPress();
			}
		}
	}
	
	// ボタンが押された
	public void PushButton( GameObject go )
	{
		isClick = true;

		// isClick is already set, so a press with no current camera still counts as a click but
		// records no hit.
		Camera c = UICamera.currentCamera;							// カレントカメラ
		if( null == c ){
			return;
		}
	
		Ray ray 		= c.ScreenPointToRay( UICamera.currentTouch.pos );	// タッチ座標からのレイ
		float rayRange	= c.farClipPlane - c.nearClipPlane;
		
		// Ray length is the camera's clip-plane span; with the default mask of -1 every layer can
		// be hit.
		if( Physics.Raycast( ray, out m_RaycastHit, rayRange, m_ButtonLayerMask ) ){
			// ヒットしている
			lastHitObjName		= m_RaycastHit.collider.name;								// ヒットオブジェクト名
			lastHitGO 			= m_RaycastHit.collider.gameObject;
			// このボタンレイヤー以外もヒットしてしまうので対処
			// ボタンレイヤー以外は判定しない
			if( m_RaycastHit.collider.gameObject.layer == GlobalDefines.LAYER_GUI_BUTTON ){
				//=== ボタン切り分け ===
				longPressButton = lastHitGO.GetComponent<LongPressButton>();
				// Callback objects get the message only when the button has touch enabled; hits on
				// other layers skip this block and keep the previous parent info.
				if( longPressButton && longPressButton.touchEnable && null != longPressButton.touchCallbackObj ){
					longPressButton.touchCallbackObj.SendMessage( "PushButton", lastHitGO );
				}
				
				if( null == m_RaycastHit.collider.gameObject.transform.parent ){
					lastHitParentObjName	= null;
					lastHitParentGO			= null;
				}else{
					lastHitParentObjName	= m_RaycastHit.collider.gameObject.transform.parent.name;	// ヒット親オブジェクト名
					// This stores the parent of the hit object, matching
					// lastHitParentObjName.
					lastHitParentGO			= m_RaycastHit.collider.gameObject.transform.parent.gameObject;	// ヒット親オブジェクト
				}
			}
			// The pressed object receives the hit object on any layer, and nothing when the ray
			// misses.
			go.SendMessage( "PushButton", lastHitGO );
		}
	}
	
	public string GetLongPressedObjName()
	{
		Camera c = UICamera.currentCamera;							// カレントカメラ
		if( null == c ){
			return null;
		}
	
		Ray ray 		= c.ScreenPointToRay( Input.mousePosition );	//タッチ座標からのレイ
		float rayRange	= c.farClipPlane - c.nearClipPlane;
		
		if( Physics.Raycast( ray, out m_RaycastHit, rayRange, m_ButtonLayerMask ) ){
			// ヒットしている
			return m_RaycastHit.collider.name; // 長押しヒットオブジェクト名
		}
		return null;
	}
	
	// ボタンの状態を初期化
	public void ResetButton()
	{
		//== 外部ヒット情報 ==
		// 最後に触った情報
		lastHitObjName			= null;	// オブジェクト
		lastHitParentObjName	= null;	// 親オブジェクト

		lastHitGO				= null;	// オブジェクト
		lastHitParentGO			= null;	// 親オブジェクト

		// クリック
		isClick					= false;
		// タッチ
		isTouch					= false;
		
		ResetLongPress();
	}


	// ボタンの状態を初期化
	public void ResetLongPress()
	{
		//== 長押し ==
		// 2.指で押し続けている場合
		isLongPress					= false;
		longPressedGO				= null;
		longPressedParentGO			= null;
		longPressedObjName			= null;
		longPressedObjParentName	= null;
		longPressButton				= null;
		m_FingerOverTime			= 0.0f;
	}
	
	// 子供オブジェクトすべてのコライダー切断
	public static void SetChildColliderEnable( GameObject go, bool sw )
	{
		// GetComponentsInChildren without arguments covers go itself and its active descendants,
		// so colliders under inactive children keep their state.
		BoxCollider[] boxCollider_arr	= go.GetComponentsInChildren<BoxCollider>();
		if( null != boxCollider_arr && 0 < boxCollider_arr.Length ){
			for( int i = 0; i < boxCollider_arr.Length; ++i ){
				boxCollider_arr[i].enabled	= sw;
			}
		}
	}
}
