using System.Collections;
using UnityEngine;

/// <summary>
/// What the menu screens share when the server answers RESTART (its masters changed): the masters
/// are downloaded again (only those whose hash changed), then the common asset bundles and the
/// party cut-ins are set up again and the header shows the player again. The screen that asked runs
/// the work as its coroutine and waits for IsRunningPostProcess_GetMasterHashCheck to turn false
/// before sending its request again.
/// </summary>
public static class MMCommons
{
	private static bool s_Running = false;
	private static UIMenuCtrl s_Caller = null;

	/// <summary>Starts the download on the screen's coroutines; nothing when one is running already.</summary>
	public static void StartRedownloadMasterDB( UIMenuCtrl caller )
	{
		if( IsRunningPostProcess_GetMasterHashCheck() || null == caller )
		{
			return;
		}
		s_Running = true;
		s_Caller = caller;
		caller.StartCoroutine( RedownloadMasterDB() );
	}

	/// <summary>
	/// True until the download and its set-up after it have ended; false also once the screen that
	/// ran it has been hidden (its coroutines stop with it).
	/// </summary>
	public static bool IsRunningPostProcess_GetMasterHashCheck()
	{
		return s_Running && null != s_Caller && s_Caller.gameObject.activeInHierarchy;
	}

	private static IEnumerator RedownloadMasterDB()
	{
		ComManager.StartDownloadCoroutine();
		ComManager comManager = Singleton<ComManager>.Instance;
		comManager.m_CoroutineDownloadEnd = false;
		Dialog dialog = Dialog.OpenLoading();
		yield return comManager.StartCoroutine( comManager.Coroutine_Download( new ComManager.COMQ[] { ComManager.COMQ.MASTER }, true ) );
		ComManager.EndDownloadCoroutine();

		CommonDataAssetBundleManager commonData = Singleton<CommonDataAssetBundleManager>.Instance;
		commonData.SetRequestAfterGetMaster();
		while( commonData.IsLoading() )
		{
			yield return null;
		}
		commonData.SetupAfterGetMaster();
		Singleton<ResidentManager>.Instance.CreatePartyCutinTexure();

		if( null != dialog )
		{
			dialog.Close();
		}
		if( null != MainMenu.Instance )
		{
			MainMenu.Instance.DisplayPlayerInfo();
		}
		s_Running = false;
		s_Caller = null;
	}
}
