using UnityEngine;

/// <summary>
/// The field's cameras and the point over the party where field gains (exp pickups) are announced:
/// m_ExpEveSize follows the party's cell each frame, and a gain is drawn by taking that point
/// through m_CameraMain to the screen and back through m_CameraUI.
/// </summary>
public class FieldObjectManager : Singleton<FieldObjectManager>
{
	/// <summary>Height above a cell at which gains are announced.</summary>
	private static readonly Vector3 EXP_EVENT_OFFSET = new Vector3( 0.0f, 0.5f, 0.0f );

	/// <summary>The camera that draws the field.</summary>
	public Camera m_CameraMain;
	/// <summary>The camera that draws the UI.</summary>
	public Camera m_CameraUI;
	/// <summary>World position at which gains on the field are announced (over the party's cell).</summary>
	public Vector3 m_ExpEveSize = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();
		if( m_CameraMain == null )
		{
			m_CameraMain = Camera.main;
		}
		if( m_CameraUI == null )
		{
			UICamera uiCamera = FindObjectOfType<UICamera>();
			m_CameraUI = ( uiCamera != null ) ? uiCamera.GetComponent<Camera>() : m_CameraMain;
		}
	}

	protected override void OnDestroy()
	{
		m_CameraMain = null;
		m_CameraUI = null;
		base.OnDestroy();
	}

	void LateUpdate()
	{
		LevelCellManager cellManager = Singleton<LevelCellManager>.Instance;
		LevelPanel panel = Singleton<LevelPanelManager>.Instance.GetLevelPanel( cellManager.CurrentX, cellManager.CurrentY, false );
		if( panel != null )
		{
			m_ExpEveSize = panel.GetPosition() + EXP_EVENT_OFFSET;
		}
	}
}
