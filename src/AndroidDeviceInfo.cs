using System;
using System.Collections;
using System.Runtime.InteropServices;       // DllImport
using UnityEngine;

//****************************************************
// Android系ネイティブプラグインインターフェクラス
//****************************************************
public class AndroidDeviceInfo : Singleton<AndroidDeviceInfo> {
	//****************************************
	// 変数宣言エリア
	//****************************************
	private ArrayList	m_ExStoragePaths = null;            //  Android外部ストレージパス
	/// <summary>
	/// Built by UpdateExStoragePath from the external dir path plus DIR_NAME; it is set to null
	/// first, so it stays null if that call throws.
	/// </summary>
	private string		mFilePath = null;                   //  保存するフォルダパス
	/// <summary>
	/// Holds the first active external storage path; it stays null when none is reported, so
	/// callers of exFilePath must handle null.
	/// </summary>
	private string		mExDataPath = null;                 //  外部ストレージがアクティブなら'/'区切りのパスが取得できる
	private readonly string DIR_NAME = "/.galnolin-roadtodragons";

	[SerializeField] private string mFileName = "KeychainServices";
	//****************************************
	// プロトタイプ宣言エリア
	//****************************************
	#region MonoBehaviour method

	public AndroidDeviceInfo() {
	}

	//-------------------
	// Awakeイベント
	//-------------------
	protected override void Awake()
	{
		// Only one instance may live: a second copy destroys its own GameObject and returns before
		// base.Awake can register it.
		// Instance finds this one itself while it wakes; another is a copy.
		if(Singleton<AndroidDeviceInfo>.Instance != this)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}

		base.Awake();
		DontDestroyOnLoad(gameObject);

		//  外部ストレージパスの保存領域
		m_ExStoragePaths = new ArrayList();

		// Any platform other than Android removes this object, so
		// Singleton<AndroidDeviceInfo>.Instance is not meant to be relied on elsewhere.
		if( Application.platform == RuntimePlatform.Android )
		{   // Android端末上である
			// 初期化処理
			DeviceInfoUtility.Init();
			//  外部ストレージパスを更新
			UpdateExStoragePath();
		}else{
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	//-------------------
	// OnDestroyイベント
	//-------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	//------------------------
	// Startイベント
	//------------------------
	private void Start() {
		// Runs only on the surviving Android instance and turns on the sound manager's silent-mode
		// check; Update is then switched off because it has no work.
		Singleton<SoundManager>.Instance.mb_CheckSilentMode = true;
		enabled = false;
	}

	// Update is called once per frame
	void Update () {
	}
	#endregion
	#region public method

    //******************************************
    //  外部ストレージパスを返します
    //******************************************
    public string exFilePath { get { return mExDataPath; } }

    //******************************************
    //  外部ストレージパスを設定します
    //******************************************
    public void UpdateExStoragePath() {
		// Both paths are cleared first so a failed refresh never leaves a stale path from an
		// earlier mount.
		mFilePath = null;	//  これらの情報を無効化して...
		mExDataPath = null;	//  ...最新のパスで設定し直す

        // 全ての外部ストレージドライブのパスを得る
		var externalStoragePaths = DeviceInfoUtility.GetExStoragePaths_Active();
        // The list is rebuilt on each call, so a removed card drops out and index 0 always
        // reflects the current order.
        if( m_ExStoragePaths.Count > 0 )    m_ExStoragePaths.Clear();  // 既存の要素を削除
        for( int i=0; i<externalStoragePaths.Length; ++i ) {
			m_ExStoragePaths.Add( externalStoragePaths[i] );
		}
        // 外部ストレージなら0番目のストレージパスを格納
		if( m_ExStoragePaths.Count > 0 ) {
			mExDataPath = m_ExStoragePaths[0].ToString();
		}
		// 外部ストレージ領域へのパスの設定
        mFilePath = DeviceInfoUtility.GetExDirPath() + DIR_NAME;
		// A string concatenated with DIR_NAME is never null, so FileInit runs on every refresh.
		if(mFilePath != null){
			DeviceInfoUtility.FileInit( mFileName, mFilePath );
		}
	}

	//******************************************
	//  外部ストレージがアクティブかどうか
	//******************************************
	public bool IsExStorageActive() {
		// Off Android this always returns false, and every key-chain call below then does nothing.
		bool isActive = false;

		if( Application.platform == RuntimePlatform.Android )
		{   // Androidである
            // 最新状態に更新
            UpdateExStoragePath();
			// ドライブの状態を調査する
			string storageState = DeviceInfoUtility.GetExStorageState();
			// It refreshes the paths first, so each key-chain call also re-runs FileInit. The
			// check matches any state that contains "mounted"; the directory is created from the
			// save folder path held in mFilePath.
			if( storageState.Contains("mounted") ) {
				string path = mFilePath;
				DeviceInfoUtility.CreateDir( path );
				isActive = true;
			}
		}
		return isActive;
	}

	//******************************************
	//  キーチェーン保存のインターフェイス
	//******************************************
	public void SetKeyChain(string key, string item)
	{
		// When storage is inactive, writes are dropped silently and no error reaches the caller.
		if( IsExStorageActive() )
		{   // 外部ストレージがアクティブならば
			DeviceInfoUtility.SetKeyChain(key, item);
		}
	}

	//--------------------------
	// キーチェーン取得のインターフェイス
	public string GetKeyChain(string key)
	{
		// Returns null both when storage is inactive and when nothing is stored, so callers cannot
		// tell these cases apart.
		string strSave = null;

		if( IsExStorageActive() )
		{   // 外部ストレージがアクティブならば
			strSave = DeviceInfoUtility.GetKeyChain(key);
		}

		return strSave;
	}

	//--------------------------
	// キーチェーン破壊
	public void DeleteKeyChain(string key)
	{
		if( IsExStorageActive() )
		{   // 外部ストレージがアクティブならば
			DeviceInfoUtility.DeleteKeyChain(key);
		}
	}

	//--------------------------
	// SaveDataの削除
	public void DeleteSaveFile()
	{
		if( IsExStorageActive() )
		{   // 外部ストレージがアクティブならば
			// The removed file name is mFilePath + "/" + mFileName + ".xml", e.g.
			// ".../.galnolin-roadtodragons/KeychainServices.xml".
			DeviceInfoUtility.DeleteDir( mFilePath+"/"+mFileName+".xml");
		}
	}

    //******************************************
    //  消音モードかどうかの判定
    //          trueは無音
    //******************************************
    public bool IsSilentMode() {
        bool isRet = false;

        // ヘッドセットの接続判定
        bool isConect = DeviceInfoUtility.IsHeadSetConnect();
        // A connected headset makes the result false even in silent mode, so sound still plays
        // through the headset.
        if( isConect ) {
            isRet = false;
        } else {
            // ヘッドセットが接続されてない場合チェック
            bool ringerCheck = DeviceInfoUtility.IsSilentMode();

            // 端末がサイレントモード中、鳴動チェック
            if( ringerCheck ) {
                // 鳴動なし
                isRet = true;
            }
        }
        return isRet;
    }
    #endregion
}
