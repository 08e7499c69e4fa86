/// <summary>
/// Indexes of a unit's motions in Character.AnimationName.
/// </summary>
public enum E_AnimationName
{
	Idle = 0,	// 待機
}
