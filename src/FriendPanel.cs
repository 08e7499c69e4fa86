/*
 * Fills a friend list entry from friend data: the unit panel, the user name, the rank number and a
 * last-login label. SetFavorite works on the data that Setup stored.
 */
using UnityEngine;

public class FriendPanel : MonoBehaviour {

    public UnitPanel unitPanel;
    public CommunicationRTD.FriendData friendData;
    public UILabel m_UserName;
    public UILabel m_LastLogin;
    public MultiNumber m_UserRank;



    public void Setup(CommunicationRTD.FriendData data , bool newFlag )
    {
        friendData = data;
        if( data == null )
        {
            return;
        }
        unitPanel.Setup( data.unit , 0 , false , newFlag , friendData.isFavorite , UnitPanel.FUNC.DETAIL_LONG);
		m_UserName.text = data.user_name;
		
		//stockpileから来た4バイトUTF8が入ってるやつ
		if ( data.isInvalid ) {
			// Entries flagged invalid turn the label's encoding support on and all others turn it
			// off, so a reused label never keeps the previous entry's setting.
			m_UserName.supportEncoding = true;
		} else {
			m_UserName.supportEncoding = false;
		}
        m_LastLogin.text = "dummy";
		m_UserRank.SetNumber(data.rank);

        // The time since last play, measured against UtcNow, picks one unit and truncates it.
        // Under an hour shows minutes with a floor of 1, under a day shows hours, and anything
        // longer shows days. For example, 90 minutes shows 1 hour and 30 seconds shows 1 minute.
        System.TimeSpan deltaTicks = System.DateTime.UtcNow - friendData.last_play_date;
        double deltaTotalHours = deltaTicks.TotalHours;
        double deltaTotalDays = deltaTicks.TotalDays;
        double deltaTotalMin = deltaTicks.TotalMinutes;

        Debug.LogWarning(">DeltaTotalMin : " + deltaTotalMin.ToString());
        if (deltaTotalHours < 1)
        {
            if (deltaTotalMin < 1) deltaTotalMin = 1;
            m_LastLogin.text = string.Empty + (int)deltaTotalMin + GameText.Get("FRD_MIN");
        }
        else if (deltaTotalHours < 24)
        {
            m_LastLogin.text = string.Empty + (int)deltaTotalHours + GameText.Get("FRD_HOUR");
        }
        else
        {
            m_LastLogin.text = string.Empty + (int)deltaTotalDays + GameText.Get("FRD_DAYS");
        }
    }
	
	public void SetFavorite(bool favorite)
	{
		friendData.SetFavorite(favorite);
		unitPanel.UpdateFavoriteIcon(favorite);
	}
	
}
