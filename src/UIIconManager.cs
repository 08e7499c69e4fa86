using UnityEngine;

/// <summary>
/// The battle screen's party icons, one per party position.
/// </summary>
public class UIIconManager : Singleton<UIIconManager>
{
	public UICharacterIcon[] charaIcon;

	protected override void Awake()
	{
		base.Awake();
		if( charaIcon == null || charaIcon.Length == 0 )
		{
			charaIcon = GetComponentsInChildren<UICharacterIcon>( true );
		}
	}
}
