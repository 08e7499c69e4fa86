/*
 * Dialog button identifiers: Ok, Cancel, four numbered buttons and None.
 */
using UnityEngine;

public enum DlgButton{
	None,
	Ok,
	Cancel,
	Button1,
	Button2,
	Button3,
	Button4,
};
