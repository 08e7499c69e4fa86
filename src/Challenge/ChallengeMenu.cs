/*
 * Counts the challenges of the quests in one area and sets up the area's challenge button and
 * reward icons. Init() clears the counters and hides the dialogs. Init(QuestMaster) is then called
 * per quest and adds that quest's non-zero challenge ids to m_TotalNumber, and the cleared ones to
 * m_ClearNumber and m_ClearTotalNumber. SetUpAreaButton uses m_ClearTotalNumber and m_AreaCategory
 * to choose the icons to show: a present box, the next unit or crystal reward with a question
 * mark, or a completion mark.
 */
using UnityEngine;

public class ChallengeMenu : MonoBehaviour {
	[SerializeField] 
	private UISprite					m_SpriteUnit;		// 限界突破素材ユニット

	[SerializeField] 
	private UISprite					m_SpritePresents;	// プレゼントボックス
	
	[SerializeField] 
	private UISprite					m_SpriteCrystal;	// クリスタル
	
	[SerializeField] 
	private UISprite					m_SpriteNext;		// クエッションマーク

	[SerializeField] 
	private UISprite					m_SpriteNextLabel;	// クエッションマークラベル
	
	[SerializeField] 
	private UISprite					m_SpriteComplete;	// 全報酬取得

	// 他クラスから参照されています

	public int							m_ClearTotalNumber;
	
	public MasterDataRTD.QuestChallengeRewardMaster	
		m_ChallengeRewardMaster;						// QuestChallengeRewardMaster

	public Challenge.ChalllengeDialog	
		m_ChallengeDialog;								// 箱が空いた時に表示する WeaponBoxRealWindow or BookBoxRealWindow

	public int							m_AreaCategory;		// クエスト場所を表す

	public DialogChallengeNext			
		m_ChallengeNext;								// 次の報酬
	
	public DialogChallengePresent		
		m_ChallengePresent;								// プレゼント報酬
	
	public DialogChallengeComp			
		m_ChallengeComp;								// 全報酬取得

	public UnityEngine.GameObject		
		m_ButtonChallenge;								// ボタン（中身がゲームオブジェクト）
	
	public UISprite						
		m_ButtonStatus;									// マークライトのオンオフ兼用

	public int[]						
		m_TotalNumber = new int[3];						// ミッション総数（ID３種を表す３つ）

	public int[]						
		m_ClearNumber = new int[3];						// ミッションクリア数（ID３種を表す３つ）

	/// <summary>
	/// Must run before the per-quest Init calls, because those only add to the counters.
	/// </summary>
	public void Init() {
		// 非表示にする
		this.SetActiveAllDialog(false);

		for (int i = 0; i < 3; ++i) {
			// Quest ID件数をクリア
			m_TotalNumber[i]		= 0;
			
			// Quest クリア件数
			m_ClearNumber[i]		= 0;
		}
		
		// Quest 全件数
		m_ClearTotalNumber		= 0;

		m_AreaCategory			= 0;

		m_ChallengeRewardMaster = null;

		m_ChallengeDialog		= null;
	}

	public void Init(MasterDataRTD.QuestMaster questMaster) {
		
		int[] clgNo = { questMaster.challenge_id_0, 
						questMaster.challenge_id_1, 
					   	questMaster.challenge_id_2 };

		// Slot i counts challenge_id_i, and an id of 0 means that slot has no challenge. Example:
		// ids 5, 0, 7 with only 7 cleared add 1 to totals 0 and 2, and 1 to clear count 2 and to
		// the overall count.
		for (int i = 0; i < 3; ++i) {
			if (clgNo[i] != 0) {
				// Quest ID件数が
				++m_TotalNumber[i];

				// チャレンジクリアチェック(boolean)
				if(ClientData.m_PlayerLogin.GetQuesutChallengeFlag(questMaster.id, clgNo[i])) {

					// Quest クリア件数をインクリメント
					++m_ClearNumber[i];

					// Quest 全件数
					++m_ClearTotalNumber;
				}
			}
		}
	}

	public void SetUpAreaButton() {
		// エリアチャレンジ全スチルが見れるが判定
		if (!ClientData.GetCategoryReward(m_AreaCategory)) {
			// Without the category reward the whole button is hidden and no icon is updated.
			m_ButtonChallenge.SetActiveRecursively(false);
			return;
		}
		m_ButtonChallenge.SetActiveRecursively(true);
		
		// もし次の報酬がなければ
		if(null == ClientData.GetNextAreaRewardMaster(m_ClearTotalNumber, m_AreaCategory)) {
			// The status light is on only while a reward is reachable with the current clear
			// count.
			m_ButtonStatus.gameObject.active = false;
		} else {
			m_ButtonStatus.gameObject.active = true;
		}
		
		bool	unitReward		= false;
		bool	crystalReward	= false;
		bool	questionMark	= false;
		bool	presentsMark	= false;
		bool	challengeComp	= false;
		string	spriteUnitStr	= string.Empty;
		
		// エリアチェクをして表示物を示したに表示する報酬集にする決める
		MasterDataRTD.QuestChallengeRewardMaster	RewardMaster = null;
		RewardMaster = ClientData.GetNextAreaRewardMaster(m_ClearTotalNumber, m_AreaCategory);
		
		// まだ開けてない件数があったら
		if(RewardMaster != null) {
			// A reward that is reachable now takes priority and shows only the present box.
			presentsMark = true;
		} else {
			// 全件取得してないなら、次の報酬を確認する
			RewardMaster = ClientData.GetNextAreaRewardMaster(m_AreaCategory);
			
			// With nothing reachable now, the area's next reward decides whether a unit or crystal
			// is previewed.
			if(RewardMaster != null) {
				// 次の報酬判定
				if(RewardMaster.present_type == (int)ItemIcon.ItemKind.UNIT) {
					// 素材ユニットを表示 (プレサントバージョン)
					unitReward 		= true;					
					questionMark	= true;

					// ユニットIDからユニット番号を取得
					spriteUnitStr	= "I";
					spriteUnitStr	+= ClientData.GetUnitMasterRecord(RewardMaster.present_param_0).flag_no.ToString();

				} else if(RewardMaster.present_type == (int)ItemIcon.ItemKind.CRYSTAL) {
					// クリスタルを表示
					crystalReward = 
					questionMark = true;
				}
			} else {
				// 最後まで完了して報酬取得・視聴したかを見る
				// エフェクトを表示
				if(ClientData.GetAreaPresentComplete(m_AreaCategory)) {
					// Completion shows only when there is no next reward and
					// GetAreaPresentComplete is true; otherwise every icon stays hidden.
					challengeComp = true;
				}
			}
		}

		// 欄の表示を更新
		m_SpriteUnit.enabled		 =  unitReward;
		m_SpriteCrystal.enabled		 =  crystalReward;
		m_SpriteNext.enabled		 =  questionMark;
		m_SpriteNextLabel.enabled		 =  questionMark;
		m_SpritePresents.enabled	 =  presentsMark;
		m_SpriteComplete.enabled	 =  challengeComp;

		// ユニットアイコンを事前にセット
		if(unitReward)
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_SpriteUnit, spriteUnitStr, PlayerUnitData.UnitAttribute.FIRE, false, null);
	}

	// すべてのダイアログを表示/非表示
	public void SetActiveAllDialog(bool flag) {
		m_ChallengeNext.gameObject.SetActiveRecursively(flag);
		m_ChallengePresent.gameObject.SetActiveRecursively(flag);
		m_ChallengeComp.gameObject.SetActiveRecursively(flag);
	}
}

namespace Challenge {
	// 仮クラス
	public class ChalllengeDialog : UniqueDialog
	{
		/// <summary>
		/// Does nothing here; overrides receive the owning menu.
		/// </summary>
		public virtual void Init(ChallengeMenu challenge) {}
	}
}
