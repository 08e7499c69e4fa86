/*
 * Shows this object and plays its Animation, either the default clip or a named one, and sets the
 * state to ANIM. From then on, Update checks every frame. When m_ContinueDisplayAfterAnimating is
 * false, it calls End once the animation stops, which stops it, deactivates the object and returns
 * to HIDE.
 */
using UnityEngine;

public class QuestUISimple : MonoBehaviour {

	//======================================================
	//enum 
	private enum E_STATE { 	
		HIDE, 
		ANIM, 
	}

	//==============================================
	//Variables
	public Animation				m_AnimRoot;
	public bool						m_ContinueDisplayAfterAnimating = true;

	private E_STATE					m_State;		

	//======================================================
	// MonoBehaviour functions
	
	protected virtual void Awake()
	{

	}

	protected virtual void Start () {
	}

	protected virtual void OnDestroy()
	{
	}

	//======================================================
	// public functions
	public virtual void Play()
	{
		gameObject.SetActive(true);
		if(m_AnimRoot != null)
		{
			m_AnimRoot.Play();
		}

		m_State	= E_STATE.ANIM;
	}

	public virtual void Play(string anim_name)
	{
		gameObject.SetActive(true);

		if(m_AnimRoot != null)
		{
			m_AnimRoot.Play(anim_name);
		}
		m_State	= E_STATE.ANIM;
	}

	public virtual void End()
	{
		if(m_AnimRoot != null)
		{
			m_AnimRoot.Stop();
		}
 		gameObject.SetActive(false);
		m_State = E_STATE.HIDE;
	}

	public bool IsPlaying()
	{
		if(m_AnimRoot == null)
			return false;

		return m_AnimRoot.isPlaying;
	}

	private void Update()
	{
		switch(m_State)
		{
		case E_STATE.HIDE:
			break;
		case E_STATE.ANIM:
			UpdateAnimation();
			break;
		}
	}

	//======================================================
	// inner functions
	protected virtual void UpdateAnimation()
	{
		// With no m_AnimRoot, IsPlaying returns false, so when lingering is off the first ANIM
		// frame ends the display at once.
		if(!m_ContinueDisplayAfterAnimating)
		{
			if(!IsPlaying())
			{
				End();
			}
		}			
	}
}
