/// <summary>
/// One object of type T for the whole run of the application, made the first time it is asked for.
/// </summary>
public class AppSingleton<T> where T : class, new()
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if( m_Instance == null )
			{
				m_Instance = new T();
			}
			return m_Instance;
		}
	}
}
