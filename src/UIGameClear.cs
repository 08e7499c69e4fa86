using UnityEngine;

/// <summary>
/// The quest clear banner. Setup picks the clear animation of the quest system (RTD or DvG); in
/// multiplay a second animation shows the time that was left.
/// </summary>
public class UIGameClear : QuestUISimple
{
	/// <summary>Clear animation per quest system, indexed by GlobalDefines.E_QUEST_SYSTEM_TYPE.</summary>
	private static readonly string[] CLEAR_ANIMATION = { "quest_clear", "quest_clear_dvg" };
	private const string MULTI_REST_TIME_ANIMATION = "quest_clear_resttime";

	private string m_ClearAnimation = CLEAR_ANIMATION[0];

	public void Setup( GlobalDefines.E_QUEST_SYSTEM_TYPE type )
	{
		int index = Mathf.Clamp( (int)type, 0, CLEAR_ANIMATION.Length - 1 );
		m_ClearAnimation = CLEAR_ANIMATION[index];
	}

	public void PlayClearAnimation()
	{
		PlayClip( m_ClearAnimation );
	}

	public void PlayMultiRestTimeAnimation()
	{
		PlayClip( MULTI_REST_TIME_ANIMATION );
	}

	/// <summary>Plays the clip when the object has it, else its default animation.</summary>
	private void PlayClip( string clipName )
	{
		if( m_AnimRoot != null && m_AnimRoot.GetClip( clipName ) != null )
		{
			Play( clipName );
		}
		else
		{
			Play();
		}
	}
}
