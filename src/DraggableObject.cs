using UnityEngine;


/// <summary>
/// Has no behaviour; it only serves as a component marker.
/// </summary>
public class DraggableObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
