using UnityEngine;

/// <summary>
/// Loads the banner pictures of map events and gachas by name. With m_BannerURL set each banner is
/// downloaded from there (LoadTextureManager, one at a time, with the time-out asked) and handed on
/// as a texture of its own, which the receiver keeps and frees; without it the banner comes from
/// the resources ("Banner/&lt;name&gt;", copied). Each banner is answered through the callback with
/// its id; a failed one with a null texture.
/// </summary>
public class MapEventBannerManager : Singleton<MapEventBannerManager>
{
	public delegate void GachaBannerLoaded( int id, Texture2D loadedTex );

	private const string RESOURCE_FOLDER = "Banner/";

	/// <summary>Address of the folder the banners are downloaded from; empty to use the resources.</summary>
	public string m_BannerURL = string.Empty;

	/// <summary>Asks for every banner of the list; callback gets each one as it is there.</summary>
	public void RequestLoadBanner( MasterDataRTD.GachaBanner[] banners, int timeOutSec, GachaBannerLoaded callback )
	{
		if( null == banners )
		{
			return;
		}
		for( int i = 0; i < banners.Length; i++ )
		{
			MasterDataRTD.GachaBanner banner = banners[i];
			if( null == banner || string.IsNullOrEmpty( banner.banner_texture ) )
			{
				continue;
			}

			if( string.IsNullOrEmpty( m_BannerURL ) )
			{
				// The receiver frees what it gets, so it gets a copy of the resource.
				Texture2D tex = Resources.Load( RESOURCE_FOLDER + banner.banner_texture, typeof( Texture2D ) ) as Texture2D;
				Texture2D copy = null;
				if( null != tex )
				{
					copy = new Texture2D( tex.width, tex.height );
					copy.name = tex.name;
				}
				if( null != callback )
				{
					callback( banner.id, copy );
				}
				continue;
			}

			string url = m_BannerURL.TrimEnd( '/' ) + "/" + banner.banner_texture + ".png";
			GachaBannerLoaded receiver = callback;
			Singleton<LoadTextureManager>.Instance.DownloadRequest( banner.id, url, false, true, timeOutSec,
				delegate( int id, string loadURL, Texture2D loadedTex, byte[] loadedBin )
				{
					// The manager frees its texture after this call, so the receiver gets its own.
					Texture2D own = null;
					if( null != loadedBin )
					{
						own = new Texture2D( 2, 2 );
						if( !own.LoadImage( loadedBin ) )
						{
							Destroy( own );
							own = null;
						}
					}
					if( null != receiver )
					{
						receiver( id, own );
					}
				} );
		}
	}
}
