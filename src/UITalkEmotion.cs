/*
 * Shows an emotion icon in a talk window: Init hides every child, registers each configured clip
 * on the Animation component and caches the atlas size of each sprite to show. Play then shows and
 * scales that emotion's objects, hides the listed ones and starts its clip. Update closes the view
 * once both drawTime has passed and the clip has stopped, and Close hides all children again. Init
 * must run before Play so that clips exist and sizes are cached.
 */
using UnityEngine;

using System.Collections.Generic;

public class UITalkEmotion : MonoBehaviour {

	[System.Serializable]
	public class EnableParam{
		public GameObject obj;
		public string spriteName;
		public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
		[HideInInspector] public UIAlignedSprite sprite;
		[HideInInspector] public Vector2 size;
	}

	[System.Serializable]
	public class EmotionParam{
		public AnimationClip clip;
		public EnableParam[] enableObjects;
		public GameObject[] disableObjects;
		/// <summary>
		/// Minimum seconds the emotion stays visible; Update also waits for the clip to stop, so
		/// with drawTime 2 and a 3-second clip it closes after about 3 seconds.
		/// </summary>
		public float drawTime = 2f;
	}

	public EmotionParam m_EmotionAnger;
	public EmotionParam m_EmotionJoy;
	public EmotionParam m_EmotionQuestion;
	public EmotionParam m_EmotionSilence;
	public EmotionParam m_EmotionSorrow;
	public EmotionParam m_EmotionSurprise;

	private EmotionParam m_CurrentEmotion;
	private float m_PlayTime;
	
	// Use this for initialization
	void Start () {
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
		if( null == m_CurrentEmotion )
			return;

		m_PlayTime += Time.deltaTime;

		if (m_CurrentEmotion.drawTime <= m_PlayTime && !GetComponent<Animation>().isPlaying)
			Close ();
	}

	public void Init()
	{
		m_CurrentEmotion = null;
		m_PlayTime = 0;

		gameObject.SetActive (true);

		foreach( Transform value in transform )
		{
			if( null == value )
				continue;

			value.gameObject.SetActive(false);		
		}
		
		// Walks every enum value strictly between NONE and NUM; types with no param or clip are
		// skipped.
		for( UITalk.eEmotionType n = UITalk.eEmotionType.NONE+1; n < UITalk.eEmotionType.NUM; n++ )
		{
			EmotionParam param = GetParam( n );
			
			if( null == param || null == param.clip )
				continue;

			GetComponent<Animation>().AddClip( param.clip, param.clip.name );
			
			foreach( EnableParam value in param.enableObjects )
			{
				value.sprite = value.obj.GetComponent<UIAlignedSprite>();

				if( null == value.sprite )
					continue;

				List<UIAtlas.Sprite> sprites = value.sprite.atlas.spriteList;

				if(sprites == null)
					continue;

				// Takes the inner size of the first atlas entry whose name matches spriteName;
				// with no match, size keeps its previous value.
				foreach (UIAtlas.Sprite s in sprites)
				{
					if (s == null || !s.name.Equals(value.spriteName))
						continue;

					value.size.x = s.inner.width;
					value.size.y = s.inner.height;
					break;
				}
			}
		}
	}

	public void Play( UITalk.eEmotionType type )
	{
		EmotionParam emoParam = GetParam (type);

		// Types without a clip are ignored and leave any running emotion untouched.
		if (null == emoParam || null == emoParam.clip)
			return;

		SetActiveEnable (type);

		// Stops a running clip so a new emotion replaces the old one at once.
		if( GetComponent<Animation>().isPlaying )
			GetComponent<Animation>().Stop();

		GetComponent<Animation>().Play( emoParam.clip.name );

		m_CurrentEmotion = GetParam( type );
		// Restarting the timer gives the new emotion its full drawTime.
		m_PlayTime = 0; 
	}

	public void Close()
	{
		// クリップを止める
		if( GetComponent<Animation>().isPlaying )
			GetComponent<Animation>().Stop();

		// 表示を消す
		foreach( Transform value in transform )
		{
			if( null == value )
				continue;

			value.gameObject.SetActive(false);		
		}

		m_CurrentEmotion = null;
		m_PlayTime = 0; 
	}

	public bool IsEnd()
	{
		return !GetComponent<Animation>().isPlaying;		
	}
	
	public bool IsViewEnd()
	{
		// Unlike IsEnd, this is true only after Close has also cleared the current emotion.
		return !GetComponent<Animation>().isPlaying && null == m_CurrentEmotion;		
	}

	private EmotionParam GetParam( UITalk.eEmotionType type )
	{
		EmotionParam param = null;
		
		// NONE, NUM and any other value fall through and return null.
		switch( type )
		{
		case UITalk.eEmotionType.ANGER:    param = m_EmotionAnger;    break;
		case UITalk.eEmotionType.JOY:      param = m_EmotionJoy;      break;
		case UITalk.eEmotionType.QUESTION: param = m_EmotionQuestion; break;
		case UITalk.eEmotionType.SILENCE:  param = m_EmotionSilence;  break;
		case UITalk.eEmotionType.SORROW:   param = m_EmotionSorrow;   break;
		case UITalk.eEmotionType.SURPRISE: param = m_EmotionSurprise; break;
		}
		
		return param;
	}

	private void SetActiveEnable( UITalk.eEmotionType type )
	{
		EmotionParam param = GetParam (type);

		if (null == param)
			return;

		EnableParam[] eObjects = param.enableObjects;
		if (null != eObjects && 0 < eObjects.Length)
		{
			foreach( EnableParam value in eObjects )
			{
				if( null == value )
					continue;

				value.obj.SetActive(true);
				value.sprite.pivot = value.pivot;
				value.sprite.spriteName = value.spriteName;

				// Scale is the cached pixel size, so an inner size of 64 by 32 gives localScale
				// (64, 32, 1).
				value.obj.transform.localScale = new Vector3(value.size.x, value.size.y, 1);
			}
		}
		
		GameObject[] dObjects = param.disableObjects;
		if (null != dObjects && 0 < dObjects.Length)
		{
			foreach( GameObject value in dObjects )
			{
				if( null == value )
					continue;

				value.SetActive(false);
			}
		}
	}
}
