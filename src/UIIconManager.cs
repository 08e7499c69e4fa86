/// <summary>
/// The battle screen's party icons, one per party position.
/// </summary>
public class UIIconManager : Singleton<UIIconManager>
{
}
