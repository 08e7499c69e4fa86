/*
 * Backs the camera off so a plane two units tall at the parent's origin exactly fills the vertical
 * view.
 */
using UnityEngine;

public class CameraAlignScreen : MonoBehaviour {
	
	void Start () {
		float half_angle = GetComponent<Camera>().fieldOfView / 2.0f;
		float z_pos = -1.0f / Mathf.Tan(half_angle * Mathf.Deg2Rad);
		transform.localPosition = new Vector3(0, 0, z_pos);
	}
}
