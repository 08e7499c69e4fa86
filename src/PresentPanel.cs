/*
 * Fills one present entry: Setup keeps the data, builds a unit from it for the unit panel, then
 * writes the sender, the received date and the time left to open it.
 */
using UnityEngine;

//----------------------------------------------------
//! プレゼント情報パネルクラス.
//----------------------------------------------------
public class PresentPanel : MonoBehaviour
{
	public	UnitPanel				unitPanel;		// ユニット表示パネル
	public	CommunicationRTD.PresentData	present;	// プレゼントデータ
	public	MasterDataRTD.UnitData			unit;		// ユニットデータ
	
	public UILabel m_RecvDate;		// プレゼント受領日
	public UILabel m_UserName;		// 贈り主
	public UILabel m_PresentDate;	// プレゼント日
	public UILabel m_LimitDate;		// 期限
	
	//-------------------------------------------------
	//! セットアップ
	//-------------------------------------------------
	public void Setup( CommunicationRTD.PresentData data )
	{
		present		= data;
		unit		= ClientData.CreateUnitFromPresent( data );
		unitPanel.Setup( unit, 0, false, false, false, UnitPanel.FUNC.DETAIL_LONG );
		
		//ユーザー名
		if( data.send_user_id == 0 )
		{
			// 運営からの贈り物
			m_UserName.text = GameText.Get("STAFF_NAME");
		}
		else
		{
			m_UserName.text = data.send_user_name;
		}
		
		// プレゼントした日
		int d = data.date.Day;
		int mon = data.date.Month;
		int y = data.date.Year;
		// Date parts are joined without zero padding, for example 2012/3/7.
		m_RecvDate.text = y + "/" + mon + "/" + d;
		
		//期限
		if( data.open_limit == 0 )
		{
			m_LimitDate.text = GameText.Get("NONE");
		}
		else
		{
			// Time left is the present date plus 7 days minus now; open_limit only switches the
			// limit on, and its value is not otherwise used.
			System.TimeSpan span = (data.date - System.DateTime.Now);
			span += System.TimeSpan.FromDays( 7 );
			double h = span.TotalHours;
			double day = span.TotalDays;
			double minutes = span.TotalMinutes;
			// Picks the largest unit that keeps the number at 1 or more and truncates: 90 minutes
			// shows 1 hour, and 30 hours shows 1 day.
			if( h < 1 )
			{
				 //1分以内の端数は繰り上げる
				if(minutes < 1){minutes = 1;}
				m_LimitDate.text = GameText.Get( "CMN_ATO" ) + (int)minutes + GameText.Get( "CMN_MIN" );
			}
			else if( h < 24 )
			{
				m_LimitDate.text = GameText.Get( "CMN_ATO" ) + (int)h + GameText.Get( "CMN_HOUR" );
			}
			else
			{
				m_LimitDate.text = GameText.Get( "CMN_ATO" ) + (int)day + GameText.Get( "CMN_DAY" );
			}
		}
	}
}//end of class PresentPanel
