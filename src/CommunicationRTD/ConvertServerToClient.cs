/*
 * Defines the JSON payloads exchanged with the server for product lists, App Store and Google Play
 * point purchases, and master and level data downloads. Every request derives from RequestCommon,
 * whose constructor sets a fixed ver along with the caller's retry count and token. Every response
 * derives from ResponseCommon, which carries code and session_id. Purchase responses return
 * UserQuartzInfo balances, and the master-hash response can report which master files changed.
 */
namespace CommunicationRTD{
	
//クォーツ通信系
public class UserQuartzInfo
{
	public int total_paid_point;
	public int paid_point;
	public int free_paid_point;
	public int payment_total;
}

 public class RequestGetProductList : RequestCommon
 {
     public uint platform;
 
     public RequestGetProductList(int retryCount, string requestToken) : base(retryCount, requestToken)
     {
		// Always fixed to 1 by the constructor.
		platform = 1;
     }
 }
 
 public class ResponseGetProductList : ResponseCommon
 {
     public struct Result {
         public System.DateTime sv_now_utc_date;
         public CommunicationRTD.ProductData[] get_product_list;
         public string error;
     }
 
     public Result	result;
 }

//アップルアイテム系
public class ResponseAppStorePurchaseBegin : ResponseCommon
{
public CommunicationRTD.UserQuartzInfo[] result;
}

public class RequestAppStorePurchasePoint : RequestCommon
{
		public string encoded_receipt;
		public string price;
public RequestAppStorePurchasePoint(int retry , string token) : base( retry , token )
{

}
			
			public void SetPrice( int price ) {
				// Stored as a string, so the int is formatted with ToString before sending.
				this.price = price.ToString();
			}
}

public class ResponseAppStorePurchasePoint : ResponseCommon
	{
		public CommunicationRTD.UserQuartzInfo result;
	}

public class ResponseGooglePlayBillBegin : ResponseCommon
{
public CommunicationRTD.UserQuartzInfo[] result;

}

		public class ResponseGooglePlayBillPoint : ResponseCommon
		{
			public CommunicationRTD.UserQuartzInfo result;
		}


public abstract class RequestCommon
{
public string ver;
public int retry;
public string token;
	/// <summary>
	/// コンストラクタ
	/// </summary>
public RequestCommon( int retryCount , string requestToken )
{
  // The same constant version string goes out on every request.
  ver = "10.0.0" ;
  retry = retryCount;
  token = requestToken;
}
}

public abstract class ResponseCommon
{
	public int code;
	public string session_id;
}



public abstract class ResponseGetMaster : ResponseCommon
{
	public byte[]	quest_clear_flags	= new byte[1024];		// クリアしたエリアのフラグ
	public byte[]	quest_new_flags		= new byte[1024];		// 新規エリアのフラグ
	public QuestChallengeState[] quest_challenge_state;											// クリアしたチャレンジ記録
	public QuestChallengeRewardState[] quest_challenge_reward_state;											// クリアしたチャレンジ報酬の記録

	public string[] ver_folder;											// マスタファイルのフォルダ名
}

[System.Serializable]
public class RequestGetMaster : RequestCommon {
    public string session_id;
	public bool compare_hash_only;
    public ClientMaster[] get_data_list;
    /// <summary>
    /// Defaults to true unless a caller clears it.
    /// </summary>
    public bool response_use_json = true;

	
	[System.Serializable]
	public class ClientMaster {
		public int type;
		public string hash;
	}
    
    public RequestGetMaster(int retryCount, string requestToken) : base(retryCount, requestToken) {
    }
}

// レベルデータ.
[System.Serializable]
public class RequestGetLevelDataMaster : RequestCommon
{
	[System.Serializable]
	public class HashList {
		public string level_data_id;
		public string hash;
	}
    
    public string session_id;
    // 参照するデータのハッシュ値
    public HashList get_level_list;
    // パーティーデータのPIDリスト
    public uint[] pt_pid;
    // ヘルプのPID
    public uint help_pid;
    public byte helper_fixed_index;
    
    public bool response_use_json = true;

	public RequestGetLevelDataMaster(int retryCount, string requestToken) : base(retryCount, requestToken)
	{
	}
}
[System.Serializable]
public class ResponseGetMaster_Hash : ResponseGetMaster {

	[System.Serializable]
	public class HashList {
		public int type;
		public string hash;
		public bool changed;
	}
	
	public HashList[] result;

	/// <summary>
	/// マスタファイルが更新されているかどうかをリスト化して返す
	/// </summary>
	public bool[] GetMasterChangedFlag() {
		int len = result.Length;
		// Returns null, not an empty array, when there are no entries; result itself must be
		// non-null. Flags line up index for index with result.
		if( len == 0 ) {
			return null;
		}

		bool[] changeArray = new bool[len];
		for( int i = 0; i < len; i++ ) {
			changeArray[i] = result[i].changed;
		}
		return changeArray;
	}
}

// ServerAPI::GetLevelDataMaster
[System.Serializable]
public class ResponseGetLevelDataMaster : ResponseCommon {

	public MasterDataRTD.LevelDataMaster result;
}

[System.Serializable]
public class ResponseGetMaster_UserRankMaster : ResponseGetMaster {

	[System.Serializable]
	public class MasterData {
		public int type;
		public string hash;
		public bool changed;
		public MasterDataRTD.UserRankMaster[] data_list;
	}

	public MasterData[] result;
	
	public MasterDataRTD.UserRankMaster[] GetMaster() {
		// Returns only the first entry's list, so an empty result throws.
		return this.result[0].data_list;
	}
}
}
