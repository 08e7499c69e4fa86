/*
 * Wraps the legacy Animation component on this object, adding one in Awake if none exists, and
 * drives it by clip name: play, queue, reverse, pause, resume and clip removal. Every method
 * except IsPlaying uses m_Anim without a null check, so calls need Awake to have run and must not
 * come after OnDestroy.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour {
	
	private Animation m_Anim;			// Animationコンポーネント
	
	void Awake(){
		m_Anim = GetComponent<Animation>();
		if( m_Anim == null )
		{
			m_Anim = gameObject.AddComponent<Animation>();
		}
	}
	
	
	void OnDestroy(){
		m_Anim = null;
	}
	
	
	//アニメーション再生 既にあるアニメーションは上書き再生される
	public void PlayAnimation(string AnimeName)
	{
		// Stop rewinds every state first, so a clip that is already playing restarts from the
		// beginning.
		m_Anim.Stop();
		AnimationClip clip = m_Anim.GetClip(AnimeName);
		if(clip != null)
		{
			m_Anim.clip = clip;
			m_Anim.Play(AnimeName);
		}
	}
	
	//アニメーションを次に再生不能だが後で再生
	public void PlayAnimationQue(string AnimeName)
	{
		AnimationClip clip = m_Anim.GetClip(AnimeName);
		if(clip != null)
		{
			m_Anim.CrossFadeQueued(AnimeName);
		}
	}
	
	//アニメーションを再生した後に別のアニメを再生
	public void PlayAnimation(string AnimeName, string NextAnimeName)
	{
		m_Anim.Stop();
		AnimationClip clip = m_Anim.GetClip(AnimeName);
		if(clip != null)
		{
			m_Anim.Play(AnimeName);
		}
		clip = m_Anim.GetClip(NextAnimeName);
		if(clip != null)
		{
			// The follow-up clip fades in over 0.3 seconds once the other animations have
			// finished.
			m_Anim.CrossFadeQueued(NextAnimeName, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}
	}
	
	//アニメーションをリバース再生
	public void PlayReverseAnimation(string AnimeName)
	{
		m_Anim.Stop();
		AnimationState anim = m_Anim[AnimeName];
		if(anim != null)
		{
			// Starting at the end with speed -1 runs the clip backwards; the speed stays -1 until
			// something sets it again, such as ReplayAnimation.
			anim.time = anim.length;
			anim.speed = -1;
			m_Anim.CrossFade(AnimeName);
		}
	}
	
	//アニメーションを指定フレームへ移動
	public void SetAnimationFirstFrame(string animName, Util.AnimationFrame animFrame)
	{
		Util.SetAnimationToFrame(m_Anim, animName, animFrame);
	}
	
	//Animationコンポーネントを取得
	public Animation GetAnimation()
	{
		return m_Anim;
	}
	
	//現在再生されているアニメーションを取得
	public string GetPlayingAnimName()
	{
		// The enabled state with the highest weight wins; if no state has a weight above zero, the
		// empty string is returned.
		float max = 0.0f;
		string strName = string.Empty;
		
		foreach(AnimationState anim in GetAnimation())
		{
			if(anim.enabled == false)
				continue;

			if(anim.weight > max){
				strName = anim.name;
				max = anim.weight;
			}
		}
		
		return strName;
	}
	
	//アニメーションをポーズ
	public void PauseAnimation()
	{
		foreach(AnimationState anim in GetAnimation())
		{
			anim.speed = 0;
		}	
	}
	
	//アニメーションをポーズ解除
	public void ReplayAnimation()
	{
		foreach(AnimationState anim in GetAnimation())
		{
			// Setting speed to 1 also clears the -1 left by PlayReverseAnimation.
			anim.speed = 1;
		}
	}
	
	//指定したアニメーションクリップをメモリから解放いたします
	public void UnLoad(string name)
	{
		AnimationClip clip = m_Anim.GetClip(name);
		if(clip != null)
		{
			m_Anim.RemoveClip(clip);
		}
	}
	
	// Animationが再生中か
	public bool IsPlaying()
	{
		if(m_Anim == null){
			return false;
		}
		return m_Anim.isPlaying;
	}
	
	// クリップを破棄する
	public void ClearAnimationClip()
	{
		m_Anim.clip = null;
	}
	
	// アニメーションクリップを取得
	public AnimationClip GetAnimationClip(string animName)
	{
		return m_Anim.GetClip(animName);
	}
	
	public void Stop()
	{
		m_Anim.Stop();
	}
}
