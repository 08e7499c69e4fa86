/*
 * Creates child GameObjects carrying AudioSources for the BGM and SE channels under the given
 * object, then hands out idle channels for playback. Each BGM channel is wrapped in a BgmMixer
 * that tracks its BGM IDs and a volume fade, while SE channels are bare AudioSources. The owner
 * must call Update every frame so fades advance and finished fade-outs stop their source.
 * m_FadeOutNextPlayBgm marks the channel carrying the current BGM. Playback or a fade-in sets it,
 * and a fade-out or a stopped source clears it, which is how channels are picked for crossfades.
 */
using UnityEngine;

/// <summary>
///  オーディオ・ソースを管理する
/// </summary>
public class AudioSourceManager
{
	/// <summary>
	/// One BgmMixer per BGM channel, sized by bgmChannelNum.
	/// </summary>
	private BgmMixer[] m_BgmMixer;
	/// <summary>
	/// SE channels; playback takes the first one not playing.
	/// </summary>
	private AudioSource[] m_SEAudioSources = null;

	/// <summary>
	/// Initializes the <see cref="AudioSourceManager"/> class.
	/// </summary>
	public AudioSourceManager(GameObject gameObject, int bgmChannelNum, int initPlayBGMID, int seChannelNum, int initPlaySEID)
	{
		CreateBGMAudioSources(gameObject, bgmChannelNum, initPlayBGMID);
		CreateSEAudioSources(gameObject, seChannelNum, initPlaySEID);
		
		// Runs after creation because it returns early while m_BgmMixer is null.
		ResetBgmFade();
	}
	
	/// <summary>
	/// BGM用オーディオ・ソースを作る
	/// </summary>
	private void CreateBGMAudioSources(GameObject gObj, int channelNum, int initPlaySoundID)
	{
		m_BgmMixer = new BgmMixer[channelNum];

		for(int i=0; i<channelNum; i++){
			GameObject obj = new GameObject("BGMSource");
			obj.transform.parent = gObj.transform;	
			AudioSource audioSrc = obj.AddComponent<AudioSource>();
			// Sources start looping and disabled; BgmMixer.PlayBGM_Normal enables them and sets
			// loop per call.
			audioSrc.loop = true;
			audioSrc.playOnAwake = false;
			audioSrc.enabled = false;
			m_BgmMixer[i] = new BgmMixer();
			m_BgmMixer[i].Init(audioSrc, initPlaySoundID);
		}
	}

	/// <summary>
	/// SE用オーディオ・ソースを作る
	/// </summary>
	private void CreateSEAudioSources(GameObject gObj, int channelNum, int initPlaySoundID)
	{
		m_SEAudioSources = new AudioSource[channelNum];
		// A channelNum of 0 gives an empty array, so GetSEAvailableAudioSource then always returns
		// null.
		for(int i=0; i<channelNum; i++){
			GameObject obj = new GameObject("SESource");
			obj.transform.parent = gObj.transform;	
			AudioSource audioSrc = obj.AddComponent<AudioSource>();
			audioSrc.playOnAwake = false;
			audioSrc.enabled = false;
			m_SEAudioSources[i] = audioSrc;
		}
	}

	/// <summary>
	/// 利用可能な(再生が終わっていたり、再生していないor フェードアウト中の)BGM用AudioSourceを取得する
	/// </summary>
	/// <returns>AudioSource クラス</returns>
	public BgmMixer GetBGMAvailableAudioSource()
	{
		if( m_BgmMixer == null ){
			return null;
		}	
		
		// First pass prefers a silent channel.
		for(int i=0; i<m_BgmMixer.Length; i++)
		{
			if( m_BgmMixer[i].m_AudioSource.isPlaying == false ){
				return m_BgmMixer[i];
			}
		}

		// Second pass takes a channel that is playing but not flagged as current, i.e. one fading
		// out, so a new BGM can crossfade over it. With two channels, one current and one fading,
		// this returns the fading one.
		for(int i=0; i<m_BgmMixer.Length; i++)
		{
			if( m_BgmMixer[i].m_AudioSource.isPlaying == true && ! m_BgmMixer[i].m_FadeOutNextPlayBgm ){
				return m_BgmMixer[i];
			}
		}
		
		// Reached when every channel is playing and flagged, or there are no channels.
		return null;
	}

	/// <summary>
	/// 今BGMが流れてるオーディオ・ソースで一番近いものを取得する
	/// </summary>
	/// <returns>BGM ID. 目的の物が無ければ -1。</returns>
	public int GetBgmIdActiveAudioSource()
	{
		//現在オーディオソースで再生中のBGMが取れないので今フェードインさせようとしてるBGMのものを返しています。
		
		if( m_BgmMixer == null ){
			return -1;
		}	
		
		// Only the flag is checked, so the first unflagged channel wins whether or not it is
		// playing; -1 when all are flagged.
		for(int i=0; i<m_BgmMixer.Length; i++)
		{
			if( ! m_BgmMixer[i].m_FadeOutNextPlayBgm ){
				return m_BgmMixer[i].m_PlaySound;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// 再生が終わっていたり、再生していない SE用AudioSource を取得する
	/// 利用可能なAudioSourceがなければ、null を返す
	/// </summary>
	/// <returns>AudioSource クラス</returns>
	public AudioSource GetSEAvailableAudioSource()
	{
		if( m_SEAudioSources == null ){
			return null;
		}	
		
		// First idle SE source wins; with all busy the caller gets null.
		for(int i=0; i<m_SEAudioSources.Length; i++)
		{
			if (m_SEAudioSources [i].isPlaying == false) {
				return m_SEAudioSources [i];
			}
		}
		
		return null;
	}
	

	/// <summary>
	/// BGM用AudioSourceのフェードの状態をリセットする
	/// </summary>
	public void ResetBgmFade()
	{
		if( m_BgmMixer == null ){
			return;
		}

		for(int i=0; i<m_BgmMixer.Length; i++)
		{
			m_BgmMixer[i].ClearFade();
		}
	}


	/// <summary>
	/// AudioSourceのフェード更新。AudioManager.Updateから呼び出す。
	/// </summary>
	public void Update( float BgmVolumeRate=1f )
	{
		if( m_BgmMixer != null )
		{
			// BgmVolumeRate scales each fading channel's volume; channels not fading are
			// untouched.
			for(int i=0; i<m_BgmMixer.Length; i++)
			{
				m_BgmMixer[i].Update (BgmVolumeRate);
			}
		}
		
	}


	/// <summary>
	/// BGM AudioSourceのボリューム調整
	/// </summary>
	public void SetBgmVolume( float vol )
	{
		if( m_BgmMixer == null ){
			return;
		}	
		
		// Direct set; a fade in progress overwrites it on its next Update step.
		for(int i=0; i<m_BgmMixer.Length; i++){
			m_BgmMixer[i].SetVolume (vol);
		}
	}

	/// <summary>
	/// SE AudioSourceのボリューム調整
	/// </summary>
	public void SetSeVolume( float vol )
	{
		if( m_SEAudioSources == null ){
			return;
		}	
		
		for(int i=0; i<m_SEAudioSources.Length; i++)
		{
			AudioSource src = m_SEAudioSources[i] as AudioSource;
			// Null entries are skipped.
			if(src != null){
				src.GetComponent<AudioSource>().volume = vol;
			}

		}
	}

	/// <summary>
	/// 全BGM再生停止
	/// </summary>
	public void StopAllBGM( bool clearReplay , int initBGMID)
	{
		if( m_BgmMixer == null ){
			return;
		}	
		
		// clearReplay also resets each mixer's m_ReplaySound to initBGMID.
		for(int i=0; i<m_BgmMixer.Length; i++)		
			m_BgmMixer[i].StopSound(clearReplay, initBGMID);
	}

	/// <summary>
	/// 全SE再生停止
	/// </summary>
	public void StopAllSE()
	{
		if( m_SEAudioSources == null ){
			return;
		}
		
		for(int i=0; i<m_SEAudioSources.Length; i++)
		{
			m_SEAudioSources[i].Stop();
		}
	}

	/// <summary>
	/// BGM, SE のAudioClipのリソースをクリアする
	/// </summary>
	public void ClearAudioClip()
	{
		if( m_BgmMixer == null ){
			return;
		}
		
		for(int i=0; i<m_BgmMixer.Length; i++)
		{
			// Only playing sources are stopped and disabled; every BGM source loses its clip.
			if( m_BgmMixer[i].m_AudioSource.isPlaying == true )
			{
				m_BgmMixer[i].m_AudioSource.Stop();
				m_BgmMixer[i].m_AudioSource.enabled = false;
			}

			m_BgmMixer[i].m_AudioSource.clip = null;
		}
	}

	/// <summary>
	/// BGMを停止する
	/// </summary>
	public void StartFadeOut(float time)
	{
		if( m_BgmMixer == null ){
			return;
		}
		
		for(int i=0; i<m_BgmMixer.Length; i++)
		{
			// Only the playing, flagged channel fades out; StartFadeOutBGM clears its flag so the
			// second pass of GetBGMAvailableAudioSource can reuse it.
			if( m_BgmMixer[i].m_AudioSource.isPlaying && m_BgmMixer[i].m_FadeOutNextPlayBgm)
			{
				m_BgmMixer[i].StartFadeOutBGM(time);
			}
		}
	}
}

/// <summary>
/// BGM再生用ミキサークラス
/// </summary>
public class BgmMixer
{
	/// <summary>
	/// m_PlaySound is the current ID; m_ReplaySound keeps the last looping ID and survives
	/// StopSound unless clearReplay is true.
	/// </summary>
	public int m_PlaySound = 0;
	public int m_ReplaySound = 0;
	/// <summary>
	/// ID that CheckBgmStop restores after a finished fade-out.
	/// </summary>
	int m_InitBGMID;
	
	public AudioSource m_AudioSource = null;

	/// <summary>
	/// BGMのフェードイン用変数
	/// </summary>
	VolumeFadeParam m_FadeParamBGM = new VolumeFadeParam();
	
	/// <summary>
	/// BGMを再生するかどうか判断するboolean
	/// </summary>
	public bool m_FadeOutNextPlayBgm = false;
	
	
	
	/// <summary>
	/// クロスフェードの値をクリアする
	/// </summary>
	public void ClearFade()
	{
		// With playingFade false, Update leaves the volume alone.
		m_FadeParamBGM.playingFade = false;
		m_FadeParamBGM.time = 0;
		m_FadeParamBGM.timeLimit = 0;
		m_FadeParamBGM.volumeStart = 0;
		m_FadeParamBGM.volumeEnd = 0;
	}

	/// <summary>
	/// BGM系初期化
	/// </summary>
	public void Init(AudioSource audioSrc, int initPlaySoundID)
	{
		m_AudioSource = audioSrc;
		m_PlaySound = initPlaySoundID;
		m_ReplaySound = initPlaySoundID;
		m_InitBGMID = initPlaySoundID;
		m_FadeOutNextPlayBgm	= false;
		ClearFade();
	}

	/// <summary>
	/// BGM再生（00データ）
	/// </summary>
	public void PlayBGM(int bgmID, AudioClip audioClip, bool isLoop, float volume )
	{
		// Clearing first cancels a running fade so its next step cannot override the given volume.
		ClearFade();
		PlayBGM_Normal(bgmID, audioClip, isLoop, volume);
	}
	
	/// <summary>
	/// BGM再生と停止。
	/// </summary>
	public void PlayBGM_Normal(int bgmID, AudioClip audioClip, bool isLoop, float volume)
	{
		m_AudioSource.clip = audioClip;
		m_AudioSource.enabled = true;
		m_AudioSource.Play();
		m_AudioSource.loop = isLoop;
		
		// Only looping tracks update the IDs, so a one-shot clip leaves the remembered BGM
		// unchanged.
		if(isLoop){
			m_PlaySound = bgmID;
			m_ReplaySound = bgmID;
		}
		
		m_AudioSource.volume = volume;
		
		m_FadeOutNextPlayBgm = true;
	}

	/// <summary>
	/// AudioSourceのフェード更新。AudioManager.Updateから呼び出す。
	/// </summary>
	public void Update( float VolumeRate = 1f )
	{
		// A source that stopped on its own, such as a finished non-looping clip, loses the current
		// flag.
		if( m_AudioSource.isPlaying == false ){
			m_FadeOutNextPlayBgm = false;
		}

		// Volume is stepped before the stop check so a fade-out reaching 0 stops the source in the
		// same frame.
		if( IsPlayingFadeBGM() ){
			this.UpdateFadeVolume( VolumeRate );
			this.CheckBgmStop();
		}
	}

	/// <summary>
	/// フェードアウト補間
	/// </summary>
	public bool UpdateFadeVolume( float VolumeRate = 1f )
	{
		if (m_AudioSource == null) return false;
		
		// p is a reference, so the edits below change the mixer's fade state.
		VolumeFadeParam p = m_FadeParamBGM;
		
		if (p.playingFade == false) return false;
		
		// rate stays 1 on the final step so volume lands exactly on volumeEnd. Example: timeLimit
		// 2, elapsed 1.5 gives rate 0.75, so a fade-in sets volume 0.75 × VolumeRate.
		float rate = 1f;
		p.time += Time.deltaTime;
		// A timeLimit of 0 ends the fade on its first step at volumeEnd without dividing.
		if (p.timeLimit <= p.time){
			p.playingFade = false;
		}else{
			rate = p.time / p.timeLimit;
		}
		
		float vol = Mathf.Lerp(p.volumeStart , p.volumeEnd , rate);
		vol *= VolumeRate;
		m_AudioSource.GetComponent<AudioSource>().volume = vol;
		return true;
	}
	
	/// <summary>
	/// BGM用のオーディオ・ソースをフェードアウトさせる
	/// </summary>
	/// <param name="time">Time.</param>
	public void StartFadeOutBGM(float time)
	{
		VolumeFadeParam p = m_FadeParamBGM;
		p.playingFade = true;
		p.time = 0;
		p.timeLimit = time;
		// Fade-out always starts from 1, not from the current volume.
		p.volumeStart = 1f;
		p.volumeEnd = 0f;
		
		// Clearing the flag lets CheckBgmStop stop the source once volume reaches 0.
		m_FadeOutNextPlayBgm = false;
	}

	/// <summary>
	/// BGM用のオーディオ・ソースをフェードインさせる
	/// </summary>
	/// <param name="time">Time.</param>
	public void StartFadeInBGM(float time)
	{
		VolumeFadeParam p = m_FadeParamBGM;
		p.playingFade = true;
		p.time = 0;
		p.timeLimit = time;
		p.volumeStart = 0f;
		p.volumeEnd = 1f;
		
		// Sets up the fade only; playback comes from PlayBGM_Normal.
		m_FadeOutNextPlayBgm = true;
	}

	/// <summary>
	/// BGMをフェードさせるか判定する変数を渡す
	/// </summary>
	public bool IsPlayingFadeBGM(){
		return m_FadeParamBGM.playingFade;
	}

	/// <summary>
	/// オーディオボリュームの調整
	/// </summary>
	public void SetVolume( float vol )
	{
		if( m_AudioSource != null ){
			m_AudioSource.GetComponent<AudioSource>().volume = vol;
		}
	}

	/// <summary>
	/// BGM停止
	/// </summary>
	public void StopSound( bool clearReplay , int initSoundID )
	{
		if( m_AudioSource == null ) return;
			
		m_AudioSource.Stop();
		m_AudioSource.enabled = false;
		// m_PlaySound always reverts; m_ReplaySound only when clearReplay is true.
		m_PlaySound = initSoundID;
		if( clearReplay ){
			m_ReplaySound = initSoundID;
		}
	}

	/// <summary>
	/// BGM停止処理
	/// </summary>
	public void	CheckBgmStop()
	{
		// Stops only at volume 0 on an unflagged channel, so a fade-in starting at 0 with its flag
		// set is left running; both IDs revert to m_InitBGMID.
		if (m_AudioSource.volume <= 0f && !m_FadeOutNextPlayBgm) 
		{
			this.StopSound(true, m_InitBGMID);
		}				
	}

	/// <summary>
	/// ボリュームフェード補間用データ
	/// </summary>
	private class VolumeFadeParam
	{
		public bool playingFade;
		/// <summary>
		/// time is elapsed seconds since the fade began, and timeLimit is the fade length in
		/// seconds.
		/// </summary>
		public float time;
		public float timeLimit;
		public float volumeStart;
		public float volumeEnd;
	}
}
