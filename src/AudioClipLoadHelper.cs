/*
 * Loads BGM and SE clips by resource index from sound asset bundles supplied by AssetBundleLoader.
 * BGM looks up a bundle for its own index and a name made from the BGM prefix plus the two-digit
 * index. SE uses bundle 0 and a name from SoundManager. Index 0 or a missing bundle returns null.
 */
using UnityEngine;

public class AudioClipLoadHelper
{
	private static void MakeBgmFileName(ref string fileName, int resourceIdx)
	{
		// D2 pads the index, so 7 gives the suffix "07".
		fileName = SoundManager.BGMFileName + resourceIdx.ToString("D2");
	}

	private static void	MakeSeFileName(ref string fileName, int resourceIdx)
	{
		SoundManager.GetSeFileName(ref fileName, resourceIdx);
	}

	public static AudioClip GetBgmResource( int resourceIdx )
	{
		if (resourceIdx == 0) {
			return null;
		}
		AssetBundle ab = Singleton<AssetBundleLoader>.Instance.GetSoundAssetBundle( resourceIdx );
		if( ab == null )
		{
			return null;
		}

		string fileName = string.Empty;
		MakeBgmFileName( ref fileName, resourceIdx );
		AudioClip audioCllip = ab.LoadAsset( fileName, typeof(AudioClip) ) as AudioClip;

		return audioCllip;
	}

	public static AudioClip GetSeResource( int resourceIdx )
	{
		if (resourceIdx == 0) {
			return null;
		}
		AssetBundle ab = Singleton<AssetBundleLoader>.Instance.GetSoundAssetBundle( 0 );
		if( ab == null )
		{
			return null;
		}

		string fileName = string.Empty;
		MakeSeFileName( ref fileName, resourceIdx );
		AudioClip audioCllip = ab.LoadAsset( fileName, typeof(AudioClip) ) as AudioClip;

		return audioCllip;
	}
}
