/// <summary>
/// The motion sets a unit model can be given, one per weapon. MultiDefines.MultiDummyResources
/// pairs them with its dummy models in class order.
/// </summary>
public static class MotionAssign
{
	public enum AssignID
	{
		SWORD,		// 剣
		LANCE,		// 槍
		BOW,		// 弓
		STICK,		// 杖
	}
}
