/*
 * Fills a quest information panel with the distance to the boss, the selected quest's name and
 * three challenge rows read from the battle manager, and plays named clips on its Animation
 * component. Init reads the game state, PlayAnimation and IsPlayingRootAnim drive the clip, and
 * UnLoad drops the label and object references.
 */
using UnityEngine;

public class UIQuestInformation : MonoBehaviour {
	
	public UILabel DistanceNum;
	public UILabel QuestName;
	public UILabel[] ChallengeText;
	public UISprite[] ChallengeSprite;
	public GameObject[] ChallengeClear;

	private Animation m_Animation;

	void Awake(){
		m_Animation = GetComponent<Animation>();
	}
	
	void OnDestroy(){		
		m_Animation = null;
	}

	public void PlayAnimation(string animName)
	{
		if(m_Animation != null)
		{
			m_Animation.clip = m_Animation.GetClip(animName);
			m_Animation.Play();
		}
	}

	public bool IsPlayingRootAnim ()
	{
		if (m_Animation != null && m_Animation.isPlaying)
			return true;
		return false;
	}

	public void UnLoad()
	{
		// Fixed at three rows, so each challenge array needs at least three entries.
		for (int i = 0; i < 3; i++)
		{
			ChallengeText[i] = null;
			ChallengeSprite[i] = null;
			ChallengeClear[i] = null;
		}
		QuestName = null;
		DistanceNum = null;
	}

	public void Init()
	{
		// クエストまでの距離
		DistanceNum.text = LevelPanelManager.Instance.GetDistanceToBoss().ToString();

		// クエスト名
		QuestName.text = ClientData.m_SelectedQuest.name;

		// チャレンジ条件
		for (int i = 0; i < 3; i++)
		{
			// A null challenge entry shows the COMING_SOON text; the clear marker follows m_State
			// for that row.
			if (BattleManager.Instance.m_BattleChallengeData.m_ChallengeMaster[i] != null)
			{
				ChallengeText[i].text = BattleManager.Instance.m_BattleChallengeData.m_ChallengeMaster[i].text;
			}
			else
			{
				ChallengeText[i].text = GameText.Get("COMING_SOON");
			}

			if (BattleManager.Instance.m_BattleChallengeData.m_State[i])
			{
				ChallengeClear[i].active = true;
			}
			else
			{
				ChallengeClear[i].active = false;
			}
		}
	}
}
