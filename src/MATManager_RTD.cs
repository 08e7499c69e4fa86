/// <summary>
/// Declares an empty singleton type; all its behaviour is inherited from Singleton.
/// </summary>
public class MATManager_RTD : Singleton<MATManager_RTD>
{

}
