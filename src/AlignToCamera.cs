/*
 * Sets local z to 1/tan(half FOV), where half-height 1 spans the view.
 */
using UnityEngine;

public class AlignToCamera : MonoBehaviour
{
	void Start()
	{
		float halfFovRad = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
		float dist = -1.0f/Mathf.Tan(halfFovRad);
		transform.localPosition = new Vector3(0,0,-dist);
	}
}
