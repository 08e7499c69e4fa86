/*
 * Holds one public color, m_MenuTileColor, editable in the Inspector.
 */
using UnityEngine;

public class UISpriteColor : MonoBehaviour
{
	public Color m_MenuTileColor;
}
