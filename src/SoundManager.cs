using UnityEngine;

/// <summary>
/// Plays the game's BGM and sound effects. BGM clips are loaded per BGMID slot from the sound asset
/// bundle of a resource index (AudioClipLoadHelper) and played looping on two cross-fading channels;
/// SE clips come from sound bundle 0 and play once on the first free of eight SE channels. The BGM
/// option (on by default, kept in PlayerPrefs) keeps PlayBGM from starting anything.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	/// <summary>
	/// BGM slots. A slot holds the resource index last given to LoadBGM and the clip loaded for it.
	/// BGMIDMax is no slot.
	/// </summary>
	public enum BGMID
	{
		BGMIDSetting = 0,
		BGMIDMax
	}

	/// <summary>
	/// Sound effects. The value is the SE resource index, so it starts at 1: index 0 loads nothing
	/// (AudioClipLoadHelper). SEIDMax stands for "no sound".
	/// </summary>
	public enum SEID
	{
		SEIDButtonOK = 1,
		SEIDPanelSelect,
		SEIDPanelConnect,
		SEIDPanelConnectWeak,
		SEIDPanelDisconnect,
		SEIDPanelPlace,
		SEIDPanelSend,
		SEIDRoadCreate,
		SEIDAttackSlash,
		SEIDGetTreasure,
		SEIDCharacterRun,
		SEIDMax
	}

	/// <summary>BGM clip names are this followed by the two-digit resource index, e.g. "bgm06".</summary>
	public const string BGMFileName = "bgm";

	/// <summary>SE clip names by SEID value; entry 0 is unused.</summary>
	private static readonly string[] SE_FILE_NAMES =
	{
		string.Empty,
		"se_button_ok",
		"se_panel_select",
		"se_panel_connect",
		"se_panel_connect_weak",
		"se_panel_disconnect",
		"se_panel_place",
		"se_panel_send",
		"se_road_create",
		"se_attack_slash",
		"se_get_treasure",
		"se_character_run",
	};

	private const int BGM_CHANNEL_NUM = 2;
	private const int SE_CHANNEL_NUM = 8;
	/// <summary>Resource index 0 is no BGM; channels that play nothing hold it.</summary>
	private const int BGM_RESOURCE_NONE = 0;
	/// <summary>The main menu and title BGM, which a slot holds until LoadBGM names another.</summary>
	private const int BGM_RESOURCE_DEFAULT = 6;
	private const float BGM_FADE_TIME = 1.0f;
	private const string PREFS_OPTION_BGM = "OPTION_BGM";

	/// <summary>Set on Android by AndroidDeviceInfo to ask for the device's silent-mode check.</summary>
	public bool mb_CheckSilentMode = false;

	private AudioSourceManager m_AudioSourceManager = null;
	private int[] m_BgmResourceIdx = null;
	private AudioClip[] m_BgmClip = null;
	private AudioClip[] m_SeClip = null;
	private int m_PlayingBgmResourceIdx = BGM_RESOURCE_NONE;
	private float m_BgmVolume = 1f;
	private float m_SeVolume = 1f;

	protected override void Awake()
	{
		base.Awake();
		// Only the first sound manager lives; it stays across scene loads.
		if( m_Instance != this )
		{
			Destroy( gameObject );
			return;
		}
		DontDestroyOnLoad( gameObject );
		Setup();
	}

	protected override void OnDestroy()
	{
		if( m_AudioSourceManager != null )
		{
			m_AudioSourceManager.StopAllSE();
			m_AudioSourceManager.ClearAudioClip();
		}
		base.OnDestroy();
	}

	private void Setup()
	{
		if( m_AudioSourceManager != null )
		{
			return;
		}
		m_AudioSourceManager = new AudioSourceManager( gameObject, BGM_CHANNEL_NUM, BGM_RESOURCE_NONE, SE_CHANNEL_NUM, (int)SEID.SEIDMax );
		m_BgmResourceIdx = new int[(int)BGMID.BGMIDMax];
		m_BgmClip = new AudioClip[(int)BGMID.BGMIDMax];
		for( int i = 0; i < m_BgmResourceIdx.Length; i++ )
		{
			m_BgmResourceIdx[i] = BGM_RESOURCE_DEFAULT;
		}
		m_SeClip = new AudioClip[(int)SEID.SEIDMax];
	}

	private void Update()
	{
		// Runs the BGM fades; a faded-out channel stops itself.
		if( m_AudioSourceManager != null )
		{
			m_AudioSourceManager.Update( m_BgmVolume );
		}
	}

	/// <summary>Whether BGM is switched on in the options (on unless the option was saved as off).</summary>
	public bool GetOptionBGM()
	{
		return PlayerPrefs.GetInt( PREFS_OPTION_BGM, 1 ) != 0;
	}

	/// <summary>
	/// Loads the BGM clip for a slot. A resource index of 0 or more is kept as the slot's BGM; a
	/// negative one (the default) reloads the index the slot already holds. The clip is null while
	/// the BGM's sound bundle is not loaded.
	/// </summary>
	public void LoadBGM( BGMID id, int resourceIdx = -1 )
	{
		Setup();
		int slot = (int)id;
		if( slot < 0 || slot >= m_BgmClip.Length )
		{
			return;
		}
		if( resourceIdx >= 0 )
		{
			m_BgmResourceIdx[slot] = resourceIdx;
		}
		m_BgmClip[slot] = AudioClipLoadHelper.GetBgmResource( m_BgmResourceIdx[slot] );
	}

	/// <summary>
	/// Plays a slot's loaded BGM, looping, faded in while the BGM playing before fades out. With
	/// restart false, the BGM already playing is kept when it is the same one. Nothing starts while
	/// the BGM option is off or the slot has no clip.
	/// </summary>
	public void PlayBGM( BGMID id, bool restart = true )
	{
		Setup();
		int slot = (int)id;
		if( slot < 0 || slot >= m_BgmClip.Length )
		{
			return;
		}
		if( !GetOptionBGM() )
		{
			return;
		}
		AudioClip clip = m_BgmClip[slot];
		if( clip == null )
		{
			return;
		}
		int resourceIdx = m_BgmResourceIdx[slot];
		if( !restart && resourceIdx == m_PlayingBgmResourceIdx )
		{
			return;
		}

		m_AudioSourceManager.StartFadeOut( BGM_FADE_TIME );
		BgmMixer mixer = m_AudioSourceManager.GetBGMAvailableAudioSource();
		if( mixer == null )
		{
			return;
		}
		mixer.PlayBGM( resourceIdx, clip, true, 0f );
		mixer.StartFadeInBGM( BGM_FADE_TIME );
		m_PlayingBgmResourceIdx = resourceIdx;
	}

	/// <summary>Stops every BGM channel at once, without a fade.</summary>
	public void StopAllBGM()
	{
		if( m_AudioSourceManager == null )
		{
			return;
		}
		m_AudioSourceManager.StopAllBGM( true, BGM_RESOURCE_NONE );
		m_AudioSourceManager.ResetBgmFade();
		m_PlayingBgmResourceIdx = BGM_RESOURCE_NONE;
	}

	/// <summary>
	/// Plays a sound effect once, on the given source or else on a free SE channel. SEIDMax, a clip
	/// that cannot be loaded or no free channel plays nothing.
	/// </summary>
	public void PlaySE( SEID id, AudioSource audioSource = null )
	{
		Setup();
		AudioClip clip = GetSeClip( id );
		if( clip == null )
		{
			return;
		}
		AudioSource source = audioSource;
		if( source == null )
		{
			source = m_AudioSourceManager.GetSEAvailableAudioSource();
		}
		if( source == null )
		{
			return;
		}
		source.enabled = true;
		source.loop = false;
		source.clip = clip;
		source.volume = m_SeVolume;
		source.Play();
	}

	/// <summary>The SE's clip, loaded on first use and again after its bundle was unloaded.</summary>
	private AudioClip GetSeClip( SEID id )
	{
		int idx = (int)id;
		if( idx <= 0 || idx >= m_SeClip.Length )
		{
			return null;
		}
		if( m_SeClip[idx] == null )
		{
			m_SeClip[idx] = AudioClipLoadHelper.GetSeResource( idx );
		}
		return m_SeClip[idx];
	}

	/// <summary>Gives the clip name of an SE resource index; an empty name for an index with no SE.</summary>
	public static void GetSeFileName( ref string fileName, int resourceIdx )
	{
		if( resourceIdx <= 0 || resourceIdx >= SE_FILE_NAMES.Length )
		{
			fileName = string.Empty;
			return;
		}
		fileName = SE_FILE_NAMES[resourceIdx];
	}
}
