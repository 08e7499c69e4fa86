/*
 * Turns left-mouse input into messages on scene objects. Each frame it casts a ray from ViewCamera
 * through the cursor. On press, hold or release it sends OnButtonDown, OnButtonHold or OnButtonUp
 * to the hit collider's GameObject, and the Dragging variants to the registered drag object.
 * Press, hold and release times and positions are recorded, and the last RaycastHit stays readable
 * through the Get methods. A single static instance is kept: the first Awake registers it and that
 * instance's OnDestroy clears it.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour {
	public Camera ViewCamera;
	public LayerMask HitLayer;

	public int DraggingCount;
	public GameObject DraggingObject;
	
	public bool IsRayHit;
	RaycastHit RayHit;
	public Ray CameraRay;

	// ボタンイベント用
	public float LastButtonDownTime;	// ボタンを押した時
	public float LastButtonUpTime;	// ボタンを離した時
	public float LastButtonTime;		// ボタンが押されているとき
	
	public Vector3 LastButtonDownPosition = Vector3.zero;	// ボタンを押した位置
	public Vector3 LastButtonUpPosition = Vector3.zero;	// ボタンを離した位置
	public Vector3 LastButtonPosition = Vector3.zero;		// ボタンが押されている位置
	public Vector3 LastPosition = Vector3.zero;			// 最後に操作された位置

	// =====
	// リモート通知かフラグ。リモートで起動したとき、送信をしません。
	public bool mb_Remote;

	// =====
	private static CursorManager m_Instance;

	public static CursorManager Instance
	{
		get{return m_Instance;} 
	}
	
	void Awake()
	{
		if(m_Instance == null)
		{
			m_Instance = this;
		}
	}

	void OnDestroy()
	{
		if(m_Instance == this)
		{
			m_Instance = null;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(ViewCamera == null)
		{
			return;
		}

		// Reset every frame, so it is true only in a frame where a button cast hit something.
		IsRayHit = false;
		LastPosition = Input.mousePosition;
		
		CameraRay = ViewCamera.ScreenPointToRay (Input.mousePosition);
		
		//Mouseを押す
		if (Input.GetMouseButtonDown (0)) {
			LastButtonDownPosition = Input.mousePosition;
			LastButtonDownTime = Time.time;

			IsRayHit = Physics.Raycast (CameraRay, out RayHit);
			if (IsRayHit)
			{
				RayHit.collider.gameObject.SendMessage ("OnButtonDown", this, SendMessageOptions.DontRequireReceiver);
			}
		} else if (Input.GetMouseButton (0)) {
			LastButtonPosition = Input.mousePosition;
			LastButtonTime = Time.time;

			IsRayHit = Physics.Raycast (CameraRay, out RayHit);

			//Dragしてるかどうかで分ける
			if(DraggingObject != null)
			{
				// The drag target is told before the object under the cursor, and both may receive
				// messages in the same frame.
				DraggingObject.SendMessage ("OnButtonHoldDragging", this, SendMessageOptions.DontRequireReceiver);
			}
			
			if(IsRayHit)
			{
				RayHit.collider.gameObject.SendMessage ("OnButtonHold", this, SendMessageOptions.DontRequireReceiver);
			}

		} else if (Input.GetMouseButtonUp (0)) {
			LastButtonUpPosition = Input.mousePosition;
			LastButtonUpTime = Time.time;

			IsRayHit = Physics.Raycast (CameraRay, out RayHit);

			if(DraggingObject)
			{
				DraggingObject.SendMessage ("OnButtonUpDragging", this, SendMessageOptions.DontRequireReceiver);
			}

			if (IsRayHit)
			{
				RayHit.collider.gameObject.SendMessage ("OnButtonUp", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void AddDragObject()
	{
		DraggingCount++;
	}
	
	public void RemoveDragObject()
	{
		DraggingCount--;
	}

	/// <summary>
	/// Replaces any previous drag object yet still increments the count, while the parameterless
	/// overloads change only the count.
	/// </summary>
	public void AddDragObject(GameObject obj)
	{
		DraggingObject = obj;
		DraggingCount++;
	}
	
	public void RemoveDragObject(GameObject obj)
	{
		// Only the current drag object can clear itself and decrement the count.
		if(DraggingObject == obj)
		{
			DraggingObject = null;
			DraggingCount--;
		}
	}

	public void ResetDrag()
	{
		DraggingObject = null;
		DraggingCount = 0;
	}

	public SelectPanel GetHitPanel()
	{
		// Reads the last cast's hit; after a missed cast its collider is null, so check IsRayHit
		// first.
		return RayHit.collider.gameObject.GetComponent<SelectPanel>();
	}
	
	public bool IsHitToSelectPanelOrManager()
	{
		GameObject obj = RayHit.collider.gameObject;
		
		if(obj.GetComponent<SelectPanel>() != null || obj.GetComponent<SelectPanelManager>() != null)
		{
			return true;
		}
		
		return false;
	}

	public Vector3 GetHitPoint()
	{
		return RayHit.point;
	}
}
