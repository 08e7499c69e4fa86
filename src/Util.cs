using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

public class Util
{
	private static StringBuilder m_StrBuilder = new StringBuilder(4096);
	public static StringBuilder strBuilder{get { return m_StrBuilder; } }

	// 金額表示などで使用するコンマ区切り文字列の取得.
	public static string GetCommnaFormatString(int value)
	{
		// 数値を文字列に変換.
		string ret = (string.Empty + value);

		// 末尾から数えて4番目にコンマを插入.
		if(ret.Length > 3){ret = ret.Insert(ret.Length -  3, ",");}
		if(ret.Length > 7){ret = ret.Insert(ret.Length -  7, ",");}
		if(ret.Length > 11){ret = ret.Insert(ret.Length - 11, ",");}

		return ret;
	}
	public static string GetCommnaFormatString(uint value)
	{
		// 数値を文字列に変換.
		string ret = (string.Empty + value);
		
		// 末尾から数えて4番目にコンマを插入.
		if(ret.Length > 3){ret = ret.Insert(ret.Length -  3, ",");}
		if(ret.Length > 7){ret = ret.Insert(ret.Length -  7, ",");}
		if(ret.Length > 11){ret = ret.Insert(ret.Length - 11, ",");}
		
		return ret;
	}
	
	// ユーザーコードを表示用文字列に変換する関数（コンマ付き）.
	public static string GetUserCodeString(uint value)
	{
		// 数値を文字列に変換.
		string ret = (string.Empty + value);
		if(ret.Length<9)
		{
			ret = "0000000000"+ret;	// 00000300/00,003,000が入らない現象の対策.
			ret= ret.Substring(ret.Length- 9,9);
		}
		
		// 3ケタごとの区切りにコンマ.
		if(ret.Length > 3){ret = ret.Insert(ret.Length -  3, ",");}
		if(ret.Length > 7){ret = ret.Insert(ret.Length -  7, ",");}
		if(ret.Length > 11){ret = ret.Insert(ret.Length - 11, ",");}
		
		return ret;
	}

	// ユーザーコードを表示用文字列に変換する関数から値を戻す関数.
	public static  uint ParseUserCode(string str)
	{
		// 入力された文字列が空なら無効値をかえす
		if(str==null ||str.Length == 0)
		{
			return 0;
		}
		
		// コンマ区切りでパートに分割する
		string[] split = str.Split(",".ToCharArray());
		if(split == null)
		{
			return 0;
		}
		
		// スプリットしたものを結合して数字に変換する
		string full=null;
		for(int i=0; i<split.Length; ++i)
		{
			full +=split[i];
		}

		// 数字に変換する
		uint value = 0;
		if(!uint.TryParse(full, out value))
		{
			return 0;
		}

		// 成功したら数値を返す
		return value;
	}

	// GC起こす.
	public static void GcCollect()
	{
#if UNITY_EDITOR
		Debug.Log("GC Collect");
#endif

		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
	}

	// bit.
	public static int GET_BIT(int num)
	{
		return 1 << num;
	}
	public static void SET_BIT(ref int dest, int bit){dest = (dest | bit);}
	public static int SET_BIT_IF(ref int dest, int bit, bool isSet)
	{
		if(isSet)	{	dest = (dest |  bit);	}
		else		{	dest = (dest & ~bit);	}

		return dest;
	}
	public static void CLR_BIT(ref int dest, int bit){dest = (dest & ~bit);}
	public static void TGL_BIT(ref int dest, int bit){dest = (dest ^  bit);}
	public static bool CHK_BIT(int dest, int bit)	 {return ((dest & bit) != 0);}
	public static bool CHK_ALL_BIT(int dest, int bit){return ((dest & bit) == bit);}

	public static void CreateFile_PC(string filename, string data)
	{}
	public static void CreateFile_Binary(string filename, byte[] bytes)
	{}
	
	public static string ReadFile_PC(string filename)
	{
		string read_data = null;
		
		string local_path = Application.dataPath + "/Local/"+filename;

		
		return read_data;
	}

	
	#region _UTILITY
	
	public static void DeleteFile_PC(string fileName)
	{}

	public static string GetCachePath()
	{
		string path = DeviceInfoUtility.GetActivityFilesPath ();

		return path;
	}

	// ファイルのセーブ
	public static bool SaveBinaryFile(string path, byte[] bytes)
	{
		bool isSuccess = false;
		try
		{
			File.WriteAllBytes(path, bytes);
			isSuccess = true;
		}
		catch(Exception) {}
		
		return isSuccess;
	}
	
	// フォルダの確認と作成.
	public static bool CheckDirectory(string path, bool create_dir)
	{
		bool isSuccess = false;
		DirectoryInfo directoryInfo = null;
		try
		{
			directoryInfo = new DirectoryInfo(path);
		    if (directoryInfo.Exists)
		    {
				isSuccess = true;
		    }
		    else
		    {
		    	directoryInfo.Create();
				isSuccess = true;
		    }
		}
		catch(Exception) {}
		return isSuccess;
	}
	
	//フォルダ削除
	public static bool DeleteDirectory(string path)
	{
		bool isSuccess = false;
		DirectoryInfo directoryInfo = null;
		try
		{
			directoryInfo = new DirectoryInfo(path);
			if (directoryInfo.Exists)
			{
				directoryInfo.Delete();
				isSuccess = true;
			}
		}
		catch(Exception) {}
		return isSuccess;
	}
	
	// ファイルのロード
	public static byte[] LoadBinaryFile(string path)
	{
		byte[] bytes=null;
		if(File.Exists(path)==true)
		{
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch(FileNotFoundException) {}
			catch(Exception) {}
		}
		return bytes;
	}
	
	// ファイル削除.
	public static void DeleteBinaryFile(string path)
	{
		if(File.Exists(path)==true)
		{
			try
			{
				File.Delete(path);
			}
			catch(FileNotFoundException) {}
			catch(Exception) {}
		}
	}

	#endregion//_UTILITY

	
	//------------------カード属性に応じたUISpriteNameをセットする関数------------------
	public static void SetClassSpriteName(UISprite sprite, int attribute)
	{
		sprite.enabled = true;
		//値を適用する.
		switch (attribute)
		{
		case 1:	//ナイト.
			sprite.spriteName = "book_class_kn";
			break;
		case 2:	//ラグナ.
			sprite.spriteName = "book_class_la";
			break;
		case 3:	//魔道.
			sprite.spriteName = "book_class_ar";
			break;
		case 4:	//旧魔道.
			sprite.spriteName = "book_class_wz";
			break;
		default:
			sprite.enabled = false;
			break;
		}
	}
	
	//------------------属性に応じたUISpriteNameをセットする関数.
	public static void SetAttributeSpriteName(UISprite sprite, int attribute)
	{
		sprite.enabled = true;
		//値を適用する.
		switch (attribute)
		{
		case 1://無.
			sprite.spriteName = "zokusei_un";
			break;
		case 2://炎.
			sprite.spriteName = "zokusei_fire";
			break;
		case 3://水.
			sprite.spriteName = "zokusei_water";
			break;
		case 4://聖.
			sprite.spriteName = "zokusei_holy";
			break;
		case 5://闇.
			sprite.spriteName = "zokusei_dark";
			break;
		default:
			sprite.enabled = false;
			break;
		}
		
	}
	
	//------------------配列を解放する（法则定义にない要素を渡したらエラーを起こす。生ポインタの仕組みが分からないが、原理はたぶんそう）.
	public static void Release(Array array)
	{
		if (array != null){Array.Clear(array,0,array.Length);}
	}
	public static void Release<T>(ref T[] array)
	{
		if (array != null){Array.Clear(array,0,array.Length); array=null;}
	}

	public static bool IsAbsoluteURL(string url)
	{
		if(url==null)
		{
			return false;
		}
		return url.StartsWith("http");
	}
	
	#region BINARY_DATA_ACCESS
	//--------------バイナリデータの操作--------------
	public static	byte[] LoadFromLocalCache(string fileName)
	{
		byte[] result = null;

		try {
			result = System.IO.File.ReadAllBytes(fileName);
		} catch (global::System.Exception) {}

		return result;
	}

	public static	bool	SaveToLocalCache(string filePath, byte[] bytes)
	{
		bool is_done = false;

		try
		{
			System.IO.File.WriteAllBytes(filePath, bytes);
			is_done = true;
		}
		catch (global::System.Security.SecurityException) {}
		catch (global::System.UnauthorizedAccessException) {}
		catch (global::System.IO.IOException) {}
		catch (global::System.Exception) {}

		return (is_done);
	}

	public static	void	DeleteFromLocalCache(string filePath)
	{
		try
		{
			System.IO.File.Delete(filePath);
		}
		catch (global::System.Exception) {}
	}
	#endregion BINARY_DATA_ACCESS

	//テクスチャがエラーテンスクチャかどうかチェックする.
	public static	bool	IsInvalidTexture(Texture2D tex)
	{
		if((tex.width==8) && (tex.height==8))
		{
			return true;
		}
		return false;
	}

	// ドリームキャスト画面を開いているか
	public static bool	CheckNowSceneYorishiroTree()
	{
		if (Application.loadedLevelName == "YorishiroTree")
		{
			return true;
		}
		return false;
	}


	#region ENHANCE_SECURE_DATA
	/**
	 * データの暗号化・復号化（アルゴリズム：Rijndael、パディング：PKCS#7）
	 * 基本的に文字列のみの暗号化

		参考URL
		RSACryptoServiceProvider.FromXmlString	メソッド (String)
		http://msdn.microsoft.com/ja-jp/library/system.security.cryptography.rsacryptoserviceprovider.fromxmlstring.aspx
	 */
	public static  string EncryptString_Rijndael(string str, string pass)
	{
		if(str==null || pass==null)
		{
			Debug.LogWarning(">STR or PASS is NULL");
			return null;
		}

		// RijndaelManagedオブジェクトを作成
		System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
		
		// 鍵を生成
		byte[] key, iv;
		GenerateKeyFromPassword(pass, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
		rijndael.Key = key;
		rijndael.IV = iv;

		// 文字列をバイト型配列に変換する
		byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);

		// 対称暗号化オブジェクトの作成
		System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor();

		// バイト型配列を暗号化する
		byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);

		//resorcesを解放する
		encryptor.Dispose();
		
		// バイト型配列を文字列に変換して返す
		return System.Convert.ToBase64String(encBytes);
	}
	
	public static  string DecryptString_Rijndael(string str, string pass)
	{
		if(str==null || pass==null)
		{
			Debug.LogWarning(">STR or PASS is NULL");
			return null;
		}

		// RijndaelManagedオブジェクトを作成
		System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
		
		// 暗号化で使用したものと同じKeyとIVをセットする
		byte[] key, iv;
		GenerateKeyFromPassword(pass, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
		rijndael.Key = (key);
		rijndael.IV = (iv);
		
		// バイト型配列を暗号化する
		string ret = null;
		try
		{
			// 文字列をバイト型配列に変換する
			byte[] strBytes = System.Convert.FromBase64String(str);
			
			// 対称暗号化オブジェクトの作成
			System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor();
			byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);

			//resorcesを解放する
			decryptor.Dispose();
			
			Debug.LogWarning(">DECODE_STR : " + str);

			// バイト型配列を文字列に変換して返す
			ret = (System.Text.Encoding.UTF8.GetString(decBytes));
		}
		catch(Exception e)
		{
			Debug.LogWarning(">DECODE_STR : " + str);
			Debug.LogWarning(">ERROR : " + e.ToString());
			ret = (str);	// 復号化に失敗した場合は入力値をそのまま返す.
		}
		return ret;
	}

	// パスワードから共有キーと初期化ベクタを生成する.
	private static  void GenerateKeyFromPassword(string pass,
												int keySize, out byte[] key,
												int blockSize, out byte[] iv)
	{
		// 塩(ソルト)の生成
		byte[] salt = System.Text.Encoding.UTF8.GetBytes("HANAKO_YAMADA");
		
		// .NETのバージョンの確認
		string version = System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion();
		string[] vers = version.Split(".".ToCharArray());
		int vMajor = int.Parse(vers[0].Substring(1));
	
		// バージョンでアルゴリズムクラスを切り替える.
		if(vMajor >= 2)
		{
			//hmacオブジェクトの作成
			System.Security.Cryptography.HMAC hmac = System.Security.Cryptography.HMAC.Create();

			// PasswordDeriveBytesを作成
			System.Security.Cryptography.Rfc2898DeriveBytes deriveBytes = new  System.Security.Cryptography.Rfc2898DeriveBytes(pass, salt);
			deriveBytes.IterationCount = 1000;	// 繰り返し回数を指定

			key		= deriveBytes.GetBytes(keySize / 8);	// 共有キーの創成
			iv		= deriveBytes.GetBytes(blockSize / 8);	// 初期化ベクトル
		}
		else
		{
			// PasswordDeriveBytesを作成
			System.Security.Cryptography.PasswordDeriveBytes deriveBytes = new System.Security.Cryptography.PasswordDeriveBytes(pass, salt);
			deriveBytes.IterationCount = 1000;

			key		= deriveBytes.GetBytes(keySize / 8);	// 共有キーの創成
			iv		= deriveBytes.GetBytes(blockSize / 8);	// 初期化ベクトル
		}
	}
	
	// HASH-MD5
	public static  string GetMD5String(string src)
	{
		byte[] srcBytes = System.Text.Encoding.UTF8.GetBytes( src );
		
		// ハッシュ値を計算する
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(srcBytes);
        md5.Clear();
		
		// ハッシュ値を16進数に変換
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        foreach (byte b in hashBytes){result.Append(b.ToString( "x2" ));}
        
        return result.ToString();
   }
	#endregion ENHANCE_SECURE_DATA

	// <DeleteKeyChain>
	public static void DeleteKeyChain()
	{
		if( Singleton<AndroidDeviceInfo>.Instance != null ){
			Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();
		}

	}

	// 実績および、リーダーボードのリセット
	public static  void ResetAchievement(MonoBehaviour mbExecCoroutine, string accountName)
	{
		if(mbExecCoroutine == null)
		{
			return ;
		}

		string	type		= "oauth2:https://www.googleapis.com/auth/games";
		AndroidJavaClass  unityPlayer       = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity   = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject baseContext 		= currentActivity.Call<AndroidJavaObject>("getBaseContext");

		// TokenID取得のJava呼び出し処理
		AndroidJavaClass jc = new AndroidJavaClass ("com.google.android.gms.auth.GoogleAuthUtil");
		
		string token = jc.CallStatic<string> ("getToken", baseContext , accountName , type );

		// AccesTokenを使ってGoogleGameのリセット
		string url = "https://www.googleapis.com/games/v1management/achievements/reset?access_token="+ token;
		mbExecCoroutine.StartCoroutine(Singleton<ComManager>.Instance.AccessURL(url,1.0f));
	}
	
	public static  void ResetLeaderBoard(MonoBehaviour mbExecCoroutine, string accountName)
	{
		if(mbExecCoroutine == null)
		{
			return ;
		}
		string	type		= "oauth2:https://www.googleapis.com/auth/games";
		AndroidJavaClass  unityPlayer       = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity   = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject baseContext 		= currentActivity.Call<AndroidJavaObject>("getBaseContext");
		
		// TokenID取得のJava呼び出し処理
		AndroidJavaClass jc = new AndroidJavaClass ("com.google.android.gms.auth.GoogleAuthUtil");
		
		string token = jc.CallStatic<string> ("getToken", baseContext , accountName , type );
		
		// AccesTokenを使ってGoogleGameのリセット
		string url = "https://www.googleapis.com/games/v1management/leaderboards/LEADERBOARD_ID_PLACEHOLDER/scores/reset?access_token="+ token;
		mbExecCoroutine.StartCoroutine(Singleton<ComManager>.Instance.AccessURL(url,1.0f));
	}

	//-------------------------Animation関連--------------------
	public	enum AnimationFrame
	{
		First,			// 先頭をセット.
		Last,			// 末尾をセット
	}

	// アニメーションを強制的に先頭、または末尾にセットする
	public	static	void	SetAnimationToFrame(Animation anim, string clipName, AnimationFrame frame)
	{
		if(anim == null)
		{
			return ;
		}

		AnimationState state = anim[clipName];
		if(null != state)
		{
			anim.Stop();

			state.enabled = true;
			state.weight = 1;
			anim.clip = state.clip;

			switch(frame)
			{
			case AnimationFrame.First:	state.time = 0;				break;	// 先頭にセット.
			case AnimationFrame.Last:	state.time = state.length;	break;	// 末尾にセット.
			}

			anim.Sample();
			
			state.enabled = false;
		}
	}


	//------------------------Utilデバッグ用--------------------
	public	static	bool	IsEquals(ref Vector3 lh, ref Vector3 rh)
	{
		return 	(lh.x.Equals(rh.x) &&
				 lh.y.Equals(rh.y) &&
				 lh.z.Equals(rh.z));
	}

	#region SECURE BINARY DATA
	/**
	 * バイナリデータの暗号化・複合化（アルゴリズム：Rijndael、パディング：PKCS#7）
	 *
			
			ローカルのProtectRSAVO.binについて.
			サーバから受け取ったRSA鍵を暗号化するiosの直値です。
			マスターデータには使用しない.
	
	 	参考URL
		RSACryptoServiceProvider.FromXmlString メソッド (String)
		http://msdn.microsoft.com/ja-jp/library/system.security.cryptography.rsacryptoserviceprovider.fromxmlstring.aspx
	*/
	public	static	byte[] EncryptionBinaryData(byte[] data)
	{
		if(data == null)	{	return null;	}
		
		byte[] ret = null;

		// RijndaelManagedオブジェクトを作成
		System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
		rijndael.KeySize = GlobalDefines.ENCRYPTION_KEY_SIZE;
		rijndael.BlockSize = GlobalDefines.ENCRYPTION_BLOCK_SIZE;

		// パスワード生成
		string passward = uint.Parse(SaveDataManager.m_UserID).ToString();

		// 塩(ソルト)の生成
		string devKey = LocalStorage.GetKeyChainItem(GlobalDefines.UUID_KEY, true);	// セキュアディレクトリに保存している端末IDを使用
		byte[] salt = System.Text.Encoding.Unicode.GetBytes(devKey);

		// パスワードから共有キーと初期化ベクタを生成
		System.Security.Cryptography.Rfc2898DeriveBytes deriveBase = new System.Security.Cryptography.Rfc2898DeriveBytes(passward, salt);
		deriveBase.IterationCount = GlobalDefines.ITERATION_COUNT;

		rijndael.Key = deriveBase.GetBytes(rijndael.KeySize / 8);
		rijndael.IV = deriveBase.GetBytes(rijndael.BlockSize / 8);
		
		// 対称暗号化オブジェクトの作成
		System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor();
		
		// データを暗号化する
		ret = encryptor.TransformFinalBlock(data, 0, data.Length);

		// resorcesを解放(非Managedのオブジェクトのため. レガシーダイナミックリンクライブラリ)
		encryptor.Dispose();

		if(ret != null)
		{
			#if SECURITY_DEBUG_RUN
				Debug.Log("<color=yellow > ENCRYPT SUCCESS </color>");
			#endif
		}
	
		return ret;
	}
	
	public	static	byte[] CompositeBinaryData(byte[] data)
	{
		if(data == null)	{	return null;	}
		
		byte[] ret = null;

		// RijndaelManagedオブジェクトを作成
		System.Security.Cryptography.RijndaelManaged rijndael = new System.Security.Cryptography.RijndaelManaged();
		rijndael.KeySize = GlobalDefines.ENCRYPTION_KEY_SIZE;
		rijndael.BlockSize = GlobalDefines.ENCRYPTION_BLOCK_SIZE;

		// パスワード生成.
		string passward = uint.Parse(SaveDataManager.m_UserID).ToString();

		// 塩(ソルト)の生成.
		string devKey = LocalStorage.GetKeyChainItem(GlobalDefines.UUID_KEY, true);	// セキュアディレクトリに保存している端末IDを使用
		byte[] salt = System.Text.Encoding.Unicode.GetBytes(devKey);

		// パスワードから共有キーと初期化ベクタを生成
		System.Security.Cryptography.Rfc2898DeriveBytes deriveBase = new System.Security.Cryptography.Rfc2898DeriveBytes(passward, salt);
		deriveBase.IterationCount = GlobalDefines.ITERATION_COUNT;

		rijndael.Key = deriveBase.GetBytes(rijndael.KeySize / 8);
		rijndael.IV = deriveBase.GetBytes(rijndael.BlockSize / 8);

		// 対称暗号化オブジェクトの作成
		System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor();
		
		// データを復号化.
		try
		{
			ret = decryptor.TransformFinalBlock(data, 0, data.Length);
		}
		catch(Exception)
		{
			return null;
		}

		// resorcesを解放(非Managedのオブジェクトのため. レガシーダイナミックリンクライブラリ)
		decryptor.Dispose();
        
		if(ret != null)
		{
			#if SECURITY_DEBUG_RUN
				Debug.Log("<color=yellow > DECODE SUCCESS </color>");
			#endif
		}
	
		return ret;
	}

	#endregion


	public	static	bool	CheckBinaryFile_UnitAssetBundle(int bundleID)
	{
		// ファイル名作成
		string filename = SaveDataManager.GetPath_LocalKeepUnitAssetBundle(bundleID);

		// ファイルが存在するかどうか.
		try	
		{
			if(File.Exists(filename)==true)
			{
				return true;
			}
		}
		catch(FileNotFoundException)	{return false;}
		catch(Exception)				{return false;}
		return false;
	}
}
