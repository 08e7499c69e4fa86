/*
 * Each frame nudges the camera by how far the panel manager's center offset moved since the last
 * frame, capped at SpeedMax, then eases it back toward zero, giving a depth sway while levels
 * scroll.
 */
using UnityEngine;

/// <summary>
/// クエスト移動時の奥行き演出
/// </summary>
public class CameraScrollAnimation : MonoBehaviour {
	
	private Vector3 lastLevelOffset = Vector3.zero;

	private bool isFirst = true;
	
	public float InterSpeed = 5.0f;		// 演出の速さ
	
	public float SpeedMax = 0.04f;		// 演出の振れ幅
	
	
	// Use this for initialization
	void Start () {
		isFirst = true;
	}
	
	// Update is called once per frame
	void Update () {
		// The first frame only records the offset, so there is no jump from a zero baseline.
		if(isFirst) {
			lastLevelOffset = Singleton<LevelPanelManager>.Instance.GetCenterOffset();
			isFirst = false;
		}
		
		var velocity = Vector3.ClampMagnitude(Singleton<LevelPanelManager>.Instance.GetCenterOffset() - lastLevelOffset, SpeedMax);
		velocity.z = 0.0f;
		
		var targetLocalPosition = transform.localPosition + velocity;
		transform.localPosition = Vector3.Lerp(targetLocalPosition, Vector3.zero, Mathf.Clamp01(InterSpeed * Time.deltaTime));
		
		lastLevelOffset = Singleton<LevelPanelManager>.Instance.GetCenterOffset();
	}
}
