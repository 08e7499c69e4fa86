using UnityEngine;

/// <summary>
/// GPS位置情報取得管理クラス
/// </summary>
public class GpsManager : Singleton<GpsManager>
{
	private LocationService m_GpsService = null;
	/// <summary>
	/// These values are read only when Start is called, so SetDesired and SetDistance take effect
	/// at the next Init or Calibration.
	/// </summary>
	private float m_Desired = 10.0f;			// 位置情報更新間隔
	private float m_Distance = 10.0f;			// 移動距離による情報更新距離

	#region MonoBehaviour method
	public GpsManager()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		m_GpsService = new LocationService();
		// The service is created in Awake, so calling IsEnable or state before Awake would throw
		// on null.
		enabled = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void Start()
	{
	}

	void Update()
	{

	}
	#endregion
	#region public method

	/// <summary>
	/// GPS利用可能か
	/// </summary>
	public bool IsEnable()
	{
		return m_GpsService.isEnabledByUser;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// 位置情報取得開始
		m_GpsService.Start( m_Desired, m_Distance );
	}

	/// <summary>
	/// 位置情報の取得停止
	/// </summary>
	public void Stop()
	{
		m_GpsService.Stop();
	}

	/// <summary>
	/// 位置情報取得
	/// </summary>
	public LocationInfo GetLocationInfo()
	{
		LocationInfo info = new LocationInfo();
		// Until the service is Running this returns a default LocationInfo with zero fields, which
		// the caller cannot tell from a real fix at 0,0.
		if( m_GpsService.status == LocationServiceStatus.Running )
		{
			info = m_GpsService.lastData;
		}

		return info;
	}

	/// <summary>
	/// ステータス取得
	/// </summary>
	public LocationServiceStatus state
	{
		get{ return m_GpsService.status; }
	}

	/// <summary>
	/// 位置情報取得期間
	/// </summary>
	public void SetDesired( float desire )
	{
		m_Desired = desire;
	}

	/// <summary>
	/// 情報更新距離
	/// </summary>
	public void SetDistance( float distance )
	{
		m_Distance = distance;
	}

	/// <summary>
	/// キャリブレーション( 情報更新前に呼び出す )<BR>
	/// 
	/// 更新条件を満たさない限り情報は更新されない
	/// </summary>
	public void Calibration()
	{
		// Restarts the service with the current values; updates arrive only after the accuracy and
		// distance thresholds are met.
		m_GpsService.Start( m_Desired, m_Distance );
	}

	/// <summary>
	/// キャリブレーション
	/// </summary>
	/// <param name="desire">情報更新期間</param>
	/// <param name="distance">情報更新距離</param>
	public void Calibration( float desire, float distance )
	{
		m_Desired = desire;
		m_Distance = distance;
		m_GpsService.Start( m_Desired, m_Distance );	// 位置情報取得開始
	}
	#endregion
}
