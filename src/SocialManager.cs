/*
 * Connects the game to Twitter, Facebook and LINE through the Prime31 Android plugins and sends
 * Facebook app events. Awake initialises both plugins. Start subscribes to Facebook events and
 * records, after each login, whether the session holds publish_actions. The Twitter and Facebook
 * posting methods start a login instead of posting when logged out, so the message is not sent and
 * must be posted again. LINE posting URL-escapes the message as UTF-8 and opens it as a URL
 * without any login step. Purchase and rank-up logs need a valid Facebook session, but the generic
 * app-event overloads do not check for one.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using Hash = System.Collections.Generic.Dictionary<string, object>;
using Prime31;

public class SocialManager : Singleton<SocialManager>
{
	const string			m_TwitterConsumerKey		= "YOUR_TWITTER_CONSUMER_KEY";
	const string			m_TwitterconsumerSecret		= "YOUR_TWITTER_CONSUMER_SECRET";

	bool					mb_Debug					= false;

	/// <summary>
	/// Set by the session-opened handler; it stays false until a Facebook login completes.
	/// </summary>
	bool _hasPublishActions = false;
	
	protected override void Awake()
	{
		base.Awake();
		if( Instance != null ) DontDestroyOnLoad( this.gameObject ); 
		Prime31.FacebookAndroid.init(mb_Debug);
		Prime31.TwitterAndroid.init(m_TwitterConsumerKey, m_TwitterconsumerSecret, "twitterplugin");
	}
	
	protected void Start()
	{
		// グラフリクエストの結果をログに出力
		FacebookManager.graphRequestCompletedEvent += result =>
		{
			Utils.logObject( result );
		};

		// ログイン時に publish_actions の許可があるかを確認
		FacebookManager.sessionOpenedEvent += () =>
		{
			// Checked again on every session open, so it reflects the permissions of the latest
			// login.
			_hasPublishActions = FacebookAndroid.getSessionPermissions().Contains( "publish_actions" );
		};
	}
	


	#region Twitter

	// ツイッターにログイン済みか
	public bool IsLoggedIn_Twitter()
	{
		bool b_log = false;
		b_log = Prime31.TwitterAndroid.isLoggedIn();
		return b_log;
	}


	// WEBブラウザ経由でログイン開始
	public void Login_Twitter()
	{
		if( !Prime31.TwitterAndroid.isLoggedIn() )
		{
			Prime31.TwitterAndroid.showLoginDialog(false);
		}
	}


	// アプリ内でログイン開始
	public void LoginOnApp_Twitter( string name, string pass )
	{
		if( !Prime31.TwitterAndroid.isLoggedIn() )
		{
			Prime31.TwitterAndroid.showLoginDialog(false);
		}
	}


	// ログアウト
	public void LogOut_Twitter()
	{
		if( Prime31.TwitterAndroid.isLoggedIn() )
		{
			Prime31.TwitterAndroid.logout();
		}
	}


	// ツイッターログイン済みならつぶやく ログイン済みでなければログインを実行
	public void PostMsg_Twitter( string msg )
	{
		// When logged out, this only opens the login dialog and the message is dropped.
		if( IsLoggedIn_Twitter() )
		{
			Prime31.TwitterAndroid.postStatusUpdate(msg);
		}
		else
		{
			Login_Twitter();
		}
	}


	// 画像付き ※引数の画像未対応
	public void PostMsgWithImage_Twitter( string msg, string imagePath )
	{
		if( IsLoggedIn_Twitter() )
		{
			Prime31.TwitterAndroid.postStatusUpdate(msg);
		}
		else
		{
			Login_Twitter();
		}
	}


	public string GetUserName_Twitter()
	{
		string acconut_id = null;

		return acconut_id;
	}


	#endregion Twitter

	#region Facebook

	// Faceboook のログイン済み判定
	public bool IsLoggedIn_Facebook()
	{
		bool b_logged = false;
		b_logged = Prime31.FacebookAndroid.isSessionValid();
		return b_logged;
	}


	// Facebook ログイン・アクセス許可
	public void Login_Facebook()
	{
		if( !IsLoggedIn_Facebook() )
		{
			// アクセス許可内容
			string[] param_name = new string[]{ "publish_actions" };
			// Requests publish_actions at login, the same permission the session-opened handler
			// looks for.
			Prime31.FacebookAndroid.loginWithPublishPermissions( param_name );
		}
	}


	// Faceboook ログアウト
	public void LogOut_Facebook()
	{
		if( IsLoggedIn_Facebook() )
		{
			Prime31.FacebookAndroid.logout();
		}
	}


	// つぶやく メッセージのみ対応
	public void PostMsg_Facebook( string msg )
	{
		//ユーザがFacebookにログインしていなかったら、ログインさせる
		if( !IsLoggedIn_Facebook() )
		{
			// ログインを実行
			Login_Facebook();
		}
		else
		{
			// ログイン済み シェアダイアログを表示
			string url_page		= Singleton<ResidentManager>.Instance.GetFaceBookOfficial();
			string title		= "RTD";	// 取得したデータの上にタイトル名を載せる
			string image_url	= "https://www.rtd-game.example/RTD/icon.png";	// 載せる画像

			// The share dialog gets the official page link from ResidentManager, a fixed title and
			// image, and the caller's message as its description.
			Hash	param		= new Hash
			{
				{ "contentURL"	, url_page },			// リンク先
				{ "title"		, title },	// メインの文字（ボタン）
				{ "imageURL"	, image_url },
				{ "description"	, msg },
			};
		
			Prime31.FacebookAndroid.showFacebookShareDialog( param );
		}
	}

	// ラインに投稿する
	public void PostMsg_LINE( string msg )
	{
		// メッセージのエンコード
		string encode_msg	= WWW.EscapeURL( msg, System.Text.Encoding.UTF8 );

		// アドレスを作る 送信用URL + メッセージ
		string url			= "https://line.me/R/msg/text/?" + encode_msg;
		
		// アプリ呼び出し
		Application.OpenURL(url);
	}
	#region Facebook 使用しない
	// つぶやく 画像付き
	public void PostMsgWithImage_Facebook( string msg, string imagePath )
	{
	}
	#endregion Facebook

	#endregion Facebook


	

	#region AppEventLogging

	// アプリイベントを送信
	public void SendAppEvent_Facebook( string e_name, Hash param )
	{
		// Sends the parameters as given, without checking the Facebook session.
		Prime31.FacebookAndroid.logEvent( e_name, param );
	}


	// プレイヤー情報付きでアプリイベントを送信
	public void SendAppEvent_Facebook( string e_name )
	{
		// With no player data the parameters stay null and no event is sent.
		Hash    param		= null;
		
		if( ClientData.m_ComPlayerData != null )
		{
			CommunicationRTD.ComPlayerData	player	= ClientData.m_ComPlayerData;
			// The version and platform values are fixed. The rest come from the current player
			// data, with rank sent under chara_level_sum.
			param		= new Hash
			{
				{ "app_version"			, "10.0.0.0"					},
				{ "platform"			, 1								},
				{ "deviceModel"			, SystemInfo.deviceModel		},	// 機種名

				{ "app_user_id"			, player.user_id				},
				{ "game_money"			, player.game_money				},
				{ "paid_point"			, player.paid_point				},
				{ "paid_point_free"		, player.free_paid_point		},
				{ "paid_point_total"	, player.total_paid_point		},
				{ "chara_level_sum"		, player.rank					},
			};
		}

		if( param != null )
		{
			Prime31.FacebookAndroid.logEvent( e_name, param );
		}
	}


	/// <summary>
	/// 購入ログを送信
	/// </summary>
	public void SendLogEvent_Purchase( string itemID, string price )
	{
		// Returns early without a valid Facebook session, so purchases made while logged out are
		// not logged.
		if( !IsLoggedIn_Facebook() )
		{
			return;
		}

		string	e_name	= "Purchase";
		Hash	param	= new Hash
		{
			{ "Time"	, ClientData.GetNowTime() },
			{ "ItemID"	, itemID },
			{ "Price"	, price },
		};

		// The player ID is added only when player data is loaded; otherwise the event carries just
		// time, item and price, with price kept as the caller's string.
		if( ClientData.m_ComPlayerData != null )
		{
			CommunicationRTD.ComPlayerData	player	= ClientData.m_ComPlayerData;
			param.Add( "ID", player.user_id );
		}

		Prime31.FacebookAndroid.logEvent( e_name, param );
	}

	/// <summary>
	/// ランクアップログを送信
	/// </summary>
	public void SendLogEvent_RankUp( int rank )
	{
		if( !IsLoggedIn_Facebook() )
		{
			return;
		}

		string	e_name	= "RankUp";
		Hash	param	= new Hash
		{
			{ "Time", ClientData.GetNowTime() },
			{ "Rank", rank },
		};

		// As in the purchase log, the player ID is attached only when player data exists.
		if( ClientData.m_ComPlayerData != null )
		{
			CommunicationRTD.ComPlayerData	player	= ClientData.m_ComPlayerData;
			param.Add( "ID", player.user_id );
		}

		Prime31.FacebookAndroid.logEvent( e_name, param );
	}
	#endregion
}
