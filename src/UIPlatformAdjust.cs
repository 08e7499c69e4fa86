/*
 * Moves this object once in Awake to one of two serialized local positions, chosen by whether
 * SystemUtility reports the iPhone 5 display, then disables itself.
 */
using UnityEngine;

public class UIPlatformAdjust : MonoBehaviour {

	[System.Serializable]
	private class AdjustParam {
		public Vector3	pos;
	}


	[SerializeField]
	private AdjustParam	m_Default	= new AdjustParam();

	[SerializeField]
	private AdjustParam	m_iPhone5	= new AdjustParam();




	void Awake() {
		if ( SystemUtility.is_iPhone5_Display() == true ) {
			// ４インチ.
			transform.localPosition	= m_iPhone5.pos;
		} else {
			// ３.５インチ.
			transform.localPosition	= m_Default.pos;
		}
		// このスクリプト自体は二度と処理を行わない.
		enabled	= false;
	}
}
