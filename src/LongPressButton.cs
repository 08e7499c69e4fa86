using UnityEngine;

/// <summary>
/// Marks a button collider for InputManager: after a steady press of more than 0.6 seconds it sends
/// "LongPressed" to longPressedCallbackObj (when longPressEnable), and on a plain press it sends
/// "PushButton" to touchCallbackObj (when touchEnable); both messages carry the pressed object.
/// With no callback object set, nothing is sent.
/// </summary>
public class LongPressButton : MonoBehaviour
{
	public bool			longPressEnable			= true;		// 長押し有効
	public GameObject	longPressedCallbackObj	= null;		// 長押し通知先
	public bool			touchEnable				= true;		// タッチ有効
	public GameObject	touchCallbackObj		= null;		// タッチ通知先
}
