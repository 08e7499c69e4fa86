using UnityEngine;

/// <summary>The quest start banner: shows the quest's name and plays its animation.</summary>
public class UIStageStart : QuestUISimple
{
	[SerializeField]
	private UILabel m_QuestName = null;

	protected override void OnDestroy()
	{
		m_QuestName = null;
		base.OnDestroy();
	}

	public override void Play()
	{
		if( m_QuestName != null && ClientData.m_SelectedQuest != null )
		{
			m_QuestName.text = ClientData.m_SelectedQuest.name;
		}
		base.Play();
	}
}
