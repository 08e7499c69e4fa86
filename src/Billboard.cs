/*
 * Keeps its object turned toward the camera in LateUpdate. When the viewPoint flag is set, it aims
 * at the camera position; otherwise it faces along the camera's view direction. In a battle scene,
 * which it detects once at Start by whether a GameManager instance exists, it aims again only when
 * GameManager reports camera movement or the object's position has changed, and it caches both
 * positions between frames. Outside battle it aims once on its first LateUpdate and then disables
 * itself.
 */
using UnityEngine;

/// <summary>
/// 対象を毎フレームビルボード化する処理。<br />
/// 自動的にカメラ方向を向くようになる。
/// </summary>
public class Billboard : MonoBehaviour {

	/// <summary>
	/// カメラの視線方向を向くかどうかのフラグ
	/// </summary>
	private bool ViewPoint;
	
	// 以下はスクリーンの更新条件
	// 1.カメラが動いた
	// 2.オブジェクトの座標が動いた
	private bool				mb_BattleScene;
	private Vector3		m_WorldPos 		= Vector3.zero;
	private Vector3		m_CameraPos 	= Vector3.zero;
	private Vector3		m_Focus 		= Vector3.zero;

//-----------------------------------------------
/// <summary>
/// カメラの視線方向を向くかどうかのフラグのセット。
/// </summary>
public bool viewPoint {
	set{
		ViewPoint = value;
	}
}
//-----------------------------------------------
/// <summary>
/// 初期化
/// </summary>
private void Start(){
	// Decided once, so a GameManager that appears or disappears after Start does not switch the
	// mode.
	mb_BattleScene = (Singleton<GameManager>.Instance != null) ? true : false;
}
//-----------------------------------------------
/// <summary>
/// 毎フレーム呼ばれる処理
/// </summary>
private void LateUpdate(){
	Vector3	curPos = transform.position;
	
	bool	isCamMove = false;
	bool	isUnitMove = false;
	
	if( mb_BattleScene ){
		isCamMove = Singleton<GameManager>.Instance.IsCamMove;
		if( isCamMove ){
			// In battle the camera position comes from GameManager, while a frame with only object
			// movement reads Camera.main instead.
			m_CameraPos = Singleton<GameManager>.Instance.CameraPos;
			m_WorldPos = curPos;
		}
		else if( curPos.x != m_WorldPos.x || curPos.y != m_WorldPos.y || curPos.z != m_WorldPos.z ){
			isUnitMove = true;
			m_WorldPos = curPos;
			m_CameraPos = Camera.main.transform.position;
		}
	}
	else {
		isCamMove = true;
		m_CameraPos = Camera.main.transform.position;
		m_WorldPos = curPos;
		
		// Disabling stops later LateUpdate calls, so outside battle the object is aimed only once.
		enabled = false;
	}
	
	if( isCamMove || isUnitMove ){
		if( ViewPoint ){
			m_Focus = m_CameraPos;
		}
		else {
			// Aiming at a point one unit against the camera's forward makes the object's forward
			// equal to the negated camera forward, so it stays parallel to the screen wherever it
			// sits.
			m_Focus = m_WorldPos - Camera.main.transform.forward;
		}
		
		transform.LookAt( m_Focus );
	}
}
//-----------------------------------------------
private void FaceToCamera()
{
    // Same aiming as LateUpdate, but it reads Camera.main directly each time and uses no cached
    // positions.
    if (ViewPoint)
    {
        transform.LookAt(Camera.main.transform.position);
    }
    else
    {
        transform.LookAt(transform.position - Camera.main.transform.forward);
    }
}
//=====================================================================
}
