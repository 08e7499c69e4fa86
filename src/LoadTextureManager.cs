/*
 * Singleton that downloads images one at a time from a queue. DownloadRequest appends a request;
 * Update starts the front request as a coroutine whenever no download is running, and
 * DownloadImage posts a form, waits under ComManager's timeout check, stores the texture and bytes
 * in static fields, calls the request's callback, then frees them. Results are valid only inside
 * the callback. StopAllRequest cancels the running coroutine and empties the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// [Serializable]：instancesから値が参照できる
[Serializable]
public class LoadTextureManager : Singleton<LoadTextureManager>
{
	// Textureのロードが終了した時のコールバック
	public delegate void DownloadedCallback(int id, string loadURL, Texture2D loadedTex, byte[] loadedBin);

	// リクエストするデータ
	public class LoadTextureData
	{
		public int m_Id;
		public string m_ImageURL;
		public bool m_ResTex;
		public bool m_ResBin;
		public float m_WaitTime;
		public DownloadedCallback m_CallBack;

		public void SetRequestData( int id, string imageURL,
								bool resTex, bool resBin, float waitTime,
								DownloadedCallback callBack)
		{
			m_Id			= id;
			m_ImageURL		= imageURL;
			m_ResTex		= resTex;
			m_ResBin		= resBin;

			m_WaitTime		= waitTime;
			m_CallBack		= callBack;
		}
	};

	//================================================================================

	// 現在ダウンロード中のデータ
	public LoadTextureData	m_NowLoadingTextureData				= null;	

	// リクエストリスト
	public	List<LoadTextureData>	m_RequestTextureList = new List<LoadTextureData>( 10 );
	
	/// <summary>
	/// Both results are released right after the callback returns, so callers must copy or use them
	/// inside it.
	/// </summary>
	public static	Texture2D		m_LastLoadTexture			= null;									// 取得したTexture(最後にロードしたTexture)
	public static	byte[]			m_LastLoadTexBinary			= null;									// 取得したTexture(最後にロードしたBinary)
	
	// ダウンロード終了判定
	private	bool					isTimeOut					= false;									// Timeout判定
	public	static bool				m_DownloadTextureEnd		= true;										// ダウンロード終了判定
	
	// リクエスト量
	public  int						RequestListNum { get; private set; }

	//================================================================================

	// -------------
	// 初期化
	// -------------
	protected override void Awake()
	{
		base.Awake();

		// RequestListNum mirrors the queue length; DownloadRequest, Update and StopAllRequest
		// change both together.
		RequestListNum					= 0;
		m_NowLoadingTextureData			= null;
	}

	// ------------------
	// イメージDLリクエスト
	// ------------------
	public void DownloadRequest( int id, string imageURL, 
		bool resTex, bool resBin, float waitTime,
		DownloadedCallback callBack )
	{
		// データ作成
		LoadTextureData newData = new LoadTextureData();

		newData.SetRequestData( id, imageURL, 
			resTex, resBin, waitTime,
			callBack );

		// リストに追加
		m_RequestTextureList.Add( newData );

		// リクエスト量＋1
		RequestListNum += 1;
	}

	// -----------------
	// イメージダウンロード
	// -----------------
	private IEnumerator DownloadImage( LoadTextureData requestData )
	{
		// ダウンロードが終わるまで待機
		while( m_DownloadTextureEnd == false ){
			// Polls every 0.016 seconds, roughly one frame at 60 frames per second, while another
			// download holds the static flag.
			yield return new WaitForSeconds(0.016f);
		}

		// クリア
		UnloadLoadImage();

		// ダウンロード中フラグ
		m_DownloadTextureEnd			= false;

		// ダウンロード開始
		WWWForm form					= new WWWForm();
		// Headers are taken from the form so its own content type is kept alongside the added
		// User-Agent.
		Dictionary<string, string> headers = form.headers;
		headers["User-Agent"]			= "RTD-Client-App";

		// Passing form data makes WWW send a POST rather than a GET.
		form.AddField("data", 0);
		WWW www							= new WWW(requestData.m_ImageURL, form.data, headers);

		// ダウンロードが終わるまで待機
		yield return StartCoroutine( Singleton<ComManager>.Instance.CheckTimeOut(www, requestData. m_WaitTime));

		// ダウンロード完了
		if( ( www != null ) && ( www.error == null ) && ( isTimeOut == false ) )
		{
			// Texture
			if( requestData.m_ResTex == true ){
				// Each result is stored only when requested; on an error both stay null from the
				// clearing above, so the callback then receives nulls.
				m_LastLoadTexture		= www.texture;
			}

			// Binary
			if( ( requestData.m_ResBin == true ) && ( www.bytes != null ) ){
				m_LastLoadTexBinary		= www.bytes;
			}
		}
		// ダウンロードリソースは破棄
		www.Dispose();
		www								= null;

		// コールバック
		if( requestData.m_CallBack != null )
		{
			requestData.m_CallBack( requestData.m_Id, requestData.m_ImageURL,
				m_LastLoadTexture, m_LastLoadTexBinary );
		}

		UnloadLoadImage();

		// ダウンロード中の解除
		m_DownloadTextureEnd		= true;

		// 現在のデータを解除
		m_NowLoadingTextureData		= null;
	}

	// ダウンロードVisual解放
	private void UnloadLoadImage()
	{
		if( m_LastLoadTexture != null ){
			// Destroy frees the texture object at the end of the frame; the byte array is simply
			// dropped.
			Texture2D.Destroy( m_LastLoadTexture );
			m_LastLoadTexture		= null;
		}

		if( m_LastLoadTexBinary != null ){
			m_LastLoadTexBinary		= null;
		}
	}

	// リクエストを全部中断
	public void	StopAllRequest()
	{
		// 全てのリクエストを中断
		StopAllCoroutines();

		// リクエスト量を初期化
		RequestListNum					= 0;

		// リクエストリストの削除
		m_RequestTextureList.Clear();

		// ロード状況フラグリセット
		m_DownloadTextureEnd			= true;

		// 中身を削除
		m_NowLoadingTextureData			= null;
	}

	// ---------------
	// 更新(遅延処理)
	// ---------------
	protected void Update()
	{
		// イメージロード中じゃない、リクエストリストは空じゃない
		if( ( m_DownloadTextureEnd == true ) && ( m_NowLoadingTextureData == null ) && ( RequestListNum > 0 ) )
		{
			//　現在のロードデータを取得
			m_NowLoadingTextureData		= m_RequestTextureList[0];

			// リストから削除
			m_RequestTextureList.Remove( m_NowLoadingTextureData );

			// リクエスト量-1
			RequestListNum -= 1;

			// m_NowLoadingTextureData stays set until the coroutine ends, which keeps Update from
			// starting a second download.
			StartCoroutine( DownloadImage( m_NowLoadingTextureData ) );
		}
	}
}
