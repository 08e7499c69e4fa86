/*
 * Holds an array of unit panels and a pushed flag for other components.
 */
using UnityEngine;

public class EvoPanel : MonoBehaviour {

	public UnitPanel[] units;
	public bool isPushed;
}
