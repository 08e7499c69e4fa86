using System.Collections;
using UnityEngine;

namespace ApplicationRTD
{
	/// <summary>
	/// Moves the game from scene to scene. Scenes are named after their SCENE_INDEX; isLoaded is false
	/// from a ChangeScene until the new scene has been loaded.
	/// </summary>
	public class SceneManager : Singleton<SceneManager>
	{
		public static bool isLoaded = true;

		protected override void Awake()
		{
			base.Awake();
			DontDestroyOnLoad( gameObject );
			// A new scene manager has no load in progress.
			isLoaded = true;
		}

		/// <summary>
		/// Loads the scene of index at the end of this frame. With fadeIn the resident screen fades
		/// back in once it is loaded; callers that fade in themselves pass false.
		/// </summary>
		public static void ChangeScene( GlobalDefines.SCENE_INDEX index, bool fadeIn = true )
		{
			isLoaded = false;
			Instance.StartCoroutine( Instance.Load( index, fadeIn ) );
		}

		private IEnumerator Load( GlobalDefines.SCENE_INDEX index, bool fadeIn )
		{
			Application.LoadLevel( index.ToString() );
			while( Application.loadedLevelName != index.ToString() )
			{
				yield return null;
			}
			isLoaded = true;
			if( fadeIn )
			{
				Singleton<ResidentManager>.Instance.FadeIn();
			}
		}

		/// <summary>
		/// Makes the resident objects that live through every scene, under this one, and fills the
		/// masters still empty from those the app ships.
		/// </summary>
		public void LoadResident()
		{
			AddResident<ResidentManager>();
			AddResident<ComManager>();
			AddResident<SoundManager>();
			AddResident<AssetBundleLoader>();
			AddResident<IconAssetBundleManager>();
			AddResident<UnitIconManager>();
			AddResident<AccessoryIconManager>();
			AddResident<CutinAssetBundleManager>();
			AddResident<CommonDataAssetBundleManager>();
			AddResident<LoadTextureManager>();
			AddResident<AudioClipManager>();
			AddResident<StoreManager>();
			AddResident<AndroidDeviceInfo>();
			AddResident<SocialManager>();
			AddResident<PlayGameServicesManager>();
			AddResident<MultiplayGameManager>();
			AddResident<NetworkLib.MatchingManager>();
			ClientData.LoadShippedMasters();
		}

		private void AddResident<T>() where T : MonoBehaviour
		{
			if( Singleton<T>.Instance == null )
			{
				GameObject go = new GameObject( typeof( T ).Name );
				go.transform.parent = transform;
				go.AddComponent<T>();
			}
		}
	}
}
