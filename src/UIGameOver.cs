using UnityEngine;

/// <summary>The quest failed banner; Setup picks the animation of the quest system (RTD or DvG).</summary>
public class UIGameOver : QuestUISimple
{
	/// <summary>Game over animation per quest system, indexed by GlobalDefines.E_QUEST_SYSTEM_TYPE.</summary>
	private static readonly string[] GAMEOVER_ANIMATION = { "quest_gameover", "quest_gameover_dvg" };

	private string m_GameOverAnimation = GAMEOVER_ANIMATION[0];

	public void Setup( GlobalDefines.E_QUEST_SYSTEM_TYPE type )
	{
		int index = Mathf.Clamp( (int)type, 0, GAMEOVER_ANIMATION.Length - 1 );
		m_GameOverAnimation = GAMEOVER_ANIMATION[index];
	}

	public override void Play()
	{
		if( m_AnimRoot != null && m_AnimRoot.GetClip( m_GameOverAnimation ) != null )
		{
			Play( m_GameOverAnimation );
		}
		else
		{
			base.Play();
		}
	}
}
