// UnityEngine関連
using UnityEngine;

//******************************************************
//  端末内の保存領域に対して安全に読み込みと保存ができる手法の構築
//
//  Android/data/アプリケーション名/files
//  Android/obb/アプリケーション名/files
//******************************************************
public class LocalStorage {

    //*******************************************
    // 特定の保存情報を保存する
    //***************************
    public static void SetKeyChainItem( string key, string msg, string app_name ) {
		// Writes through DeviceInfoUtility directly, without the external-storage check that
		// AndroidDeviceInfo.SetKeyChain makes first.
		DeviceInfoUtility.SetKeyChain( key, msg );
    }

    //*******************************************
    // 特定の保存情報を取得する
    //***************************
    public static string GetKeyChainItem( string key, bool isDecrypt=true ) {
		string value = null;
		value = DeviceInfoUtility.GetKeyChain(key);

		// An empty stored value is turned into null, so callers see null for both a null and an
		// empty result.
		if( value != null ) {
			if( value.Length <= 0 ) {
				value = null;
			}
		}

		return value;
    }

    //*******************************************
    // 特定の保存情報を破棄する
    //***************************
    public static void DeleteKeyChainItem( string key ) {
		// Deletes without the external-storage check that AndroidDeviceInfo.DeleteKeyChain makes.
		DeviceInfoUtility.DeleteKeyChain( key );
    }

	//*******************************************
	// AssetBundle互換性の破壊を回避すべきバージョンの取得
	//***************************
    [System.Obsolete("アプリバージョンではなくビルド番号を取得していたので、使用禁止", true)]
    public static string GetBundleVersion () {
        // The result always ends as null, and the attribute's error flag turns any call into a
        // compile error.
        string result = "Ver";
        result = null;
        return result;
    }

	//*******************************************
	// AssetBundle互換性の破壊を回避すべきバージョンの取得
	//***************************
	public static string GetBuildDate () {
		// Always returns null.
		string result = null;
		result = null;
		return result;
	}

}
