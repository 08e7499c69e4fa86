namespace CommunicationRTD
{
	/// <summary>GetMaster response holding UnitMaster rows (ユニットマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_UnitMaster : ResponseGetMaster<MasterDataRTD.UnitMaster> {
	}

	/// <summary>GetMaster response holding PartySkillMaster rows (パーティスキルマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_PartySkillMaster : ResponseGetMaster<MasterDataRTD.PartySkillMaster> {
	}

	/// <summary>GetMaster response holding PartySkillRankMaster rows (パーティスキルランクマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_PartySkillRankMaster : ResponseGetMaster<MasterDataRTD.PartySkillRankMaster> {
	}

	/// <summary>GetMaster response holding ActiveSkillMaster rows (アクティブスキルマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_ActiveSkillMaster : ResponseGetMaster<MasterDataRTD.ActiveSkillMaster> {
	}

	/// <summary>GetMaster response holding ActiveSkillRankMaster rows (アクティブスキルランクマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_ActiveSkillRankMaster : ResponseGetMaster<MasterDataRTD.ActiveSkillRankMaster> {
	}

	/// <summary>GetMaster response holding EnemyUnitMaster rows (敵ユニットマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_EnemyUnitMaster : ResponseGetMaster<MasterDataRTD.EnemyUnitMaster> {
	}

	/// <summary>GetMaster response holding QuestMaster rows (クエストマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_QuestMaster : ResponseGetMaster<MasterDataRTD.QuestMaster>
	{
		/// <summary>Rows of the first result entry; null when the response holds none.</summary>
		public MasterDataRTD.QuestMaster[] GetMaster()
		{
			if( this.result == null || this.result.Length == 0 || this.result[0] == null ){
				return null;
			}
			return this.result[0].data_list;
		}
	}

	/// <summary>GetMaster response holding MonthlyLoginBonusMaster rows (月間ログインボーナスマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_LoginBonusMaster : ResponseGetMaster<MasterDataRTD.MonthlyLoginBonusMaster> {
	}

	/// <summary>GetMaster response holding SequenceLoginBonusMaster rows (連続ログインボーナスマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_SequenceLoginBonusMaster : ResponseGetMaster<MasterDataRTD.SequenceLoginBonusMaster> {
	}

	/// <summary>GetMaster response holding ShopProductMaster rows (販売物マスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_ShopProductMaster : ResponseGetMaster<MasterDataRTD.ShopProductMaster> {
	}

	/// <summary>GetMaster response holding GlobalParamsMaster rows (グローバルパラメーターマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_GlobalParamMaster : ResponseGetMaster<MasterDataRTD.GlobalParamsMaster> {
	}

	/// <summary>GetMaster response holding QuestChallengeMaster rows (クエストチャレンジマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_ChallengeMaster : ResponseGetMaster<MasterDataRTD.QuestChallengeMaster> {
	}

	/// <summary>GetMaster response holding QuestChallengeRewardMaster rows (クエストチャレンジ報酬マスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_ChallengeRewardMaster : ResponseGetMaster<MasterDataRTD.QuestChallengeRewardMaster> {
	}

	/// <summary>GetMaster response holding SpEventMaster rows (スペシャルイベントマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_SpEventMaster : ResponseGetMaster<MasterDataRTD.SpEventMaster> {
	}

	/// <summary>GetMaster response holding PanelSkillMaster rows (パネルスキルマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_PanelSkillMaster : ResponseGetMaster<MasterDataRTD.PanelSkillMaster> {
	}

	/// <summary>GetMaster response holding PanelSkillRankMaster rows (パネルスキルランクマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_PanelSkillRankMaster : ResponseGetMaster<MasterDataRTD.PanelSkillRankMaster> {
	}

	/// <summary>GetMaster response holding AccessoryMaster rows (アクセサリーマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_AccessoryMaster : ResponseGetMaster<MasterDataRTD.AccessoryMaster> {
	}

	/// <summary>GetMaster response holding LimitSkillMaster rows (奥義スキルマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_LimitSkillMaster : ResponseGetMaster<MasterDataRTD.LimitSkillMaster> {
	}

	/// <summary>GetMaster response holding LimitSkillRankMaster rows (奥義スキルランクマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_LimitSkillRankMaster : ResponseGetMaster<MasterDataRTD.LimitSkillRankMaster> {
	}

	/// <summary>GetMaster response holding TalkDialogHeaderMaster rows (会話マスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_TalkDialogMaster : ResponseGetMaster<MasterDataRTD.TalkDialogHeaderMaster> {
	}

	/// <summary>GetMaster response holding QuestAreaMaster rows (エリアマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_QuestAreaMaster : ResponseGetMaster<MasterDataRTD.QuestAreaMaster> {
	}

	/// <summary>GetMaster response holding QuestFieldMaster rows (フィールドマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_QuestFieldMaster : ResponseGetMaster<MasterDataRTD.QuestFieldMaster> {
	}

	/// <summary>GetMaster response holding QuestWorldMaster rows (ワールドマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_QuestWorldMaster : ResponseGetMaster<MasterDataRTD.QuestWorldMaster> {
	}

	/// <summary>GetMaster response holding GachaItemMaster rows (ガチャアイテムマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_GachaItemMaster : ResponseGetMaster<MasterDataRTD.GachaItemMaster> {
	}

	/// <summary>GetMaster response holding MapEventMaster rows (マップイベントマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_MapEventMaster : ResponseGetMaster<MasterDataRTD.MapEventMaster> {
	}

	/// <summary>GetMaster response holding AssetBundleMaster rows (メインアセットバンドルマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_MainAssetBundleMaster : ResponseGetMaster<MasterDataRTD.AssetBundleMaster> {
	}

	/// <summary>GetMaster response holding AssetBundleMaster rows (クエストアセットバンドルマスター).</summary>
	[System.Serializable]
	public class ResponseGetMaster_QuestAssetBundleMaster : ResponseGetMaster<MasterDataRTD.AssetBundleMaster> {
	}
}
