/*
 * Shows a vertical character cut-in. Play gets a texture for a party slot from ResidentManager and
 * continues only if one exists: it activates the object, applies the texture and the colors for
 * the character's main attribute, and starts the animation. Update hides the object again once
 * that animation stops. IsPlayCutIn makes that check run only after Play. ResetRootAnimation stops
 * and hides it early.
 */
using UnityEngine;

public class CutInAnimation_Vertical : MonoBehaviour
{
	[SerializeField]
	private Color[]	m_DsgCutIn_BgColors;		//タイプカラー設定
	[SerializeField]
	private Color[]	m_DsgCutIn_OutLineColors;	//タイプカラーアウトライン設定

	[SerializeField]
	private Animation m_CutInAnimation;

	[SerializeField]
	private UITexture m_UITextureObj;			//キャラクター画像UITexture
	[SerializeField]
	private UIWidget[] m_BgColorObj;			//タイプカラーを表示するUIWidget
	[SerializeField]
	private UIWidget[] m_OutLineColorObj;		//タイプカラーアウトラインを表示するUIWidget

	private bool	IsPlayCutIn		= false;

	private void Awake()
	{
		
	}

	public void	SetCharaTexture(Texture charaTex)
	{
		if( m_UITextureObj != null )
		{
			// The texture is assigned only when it differs from the one already shown.
			if( m_UITextureObj.mainTexture != charaTex )
			{
				m_UITextureObj.mainTexture = charaTex;
			}
		}
		else
		{
			// Without a texture object there is nothing to show the texture on, so it is dropped.
		}
	}

	/// <summary>
	/// Each widget gets the array entry at the attribute's integer value; for example, attribute 2
	/// uses element 2 of both color arrays. An empty array, or an index at or past its length,
	/// leaves those widgets' colors unchanged.
	/// </summary>
	public void	SetCutInColor(CharacterData charaData)
	{
		//カットインのタイプカラー生成
		int indexType = (int)charaData.GetMainAttribute(false, false);

		for (int i = 0; i < m_BgColorObj.Length; i++)
		{
			if (m_DsgCutIn_BgColors.Length == 0 || indexType >= m_DsgCutIn_BgColors.Length)
			{
				continue;
			}

			m_BgColorObj[i].color = m_DsgCutIn_BgColors[indexType];
		}

		for (int i = 0; i < m_OutLineColorObj.Length; i++)
		{
			if (m_DsgCutIn_OutLineColors.Length == 0 || indexType >= m_DsgCutIn_OutLineColors.Length)
			{
				continue;
			}

			m_OutLineColorObj[i].color = m_DsgCutIn_OutLineColors[indexType];
		}
	}

	private void Update()
	{
		if(IsPlayCutIn)
		{
			// Once the animation Play started has finished, the flag is cleared and the object
			// deactivated, so this check runs once per Play.
			if( m_CutInAnimation.isPlaying == false )
			{
				IsPlayCutIn	= false;
				this.gameObject.SetActive(false);
			}
		}
	}

	public void Play(CharacterData charaData, int partyNumber)
	{
		if( m_CutInAnimation != null )
		{
			// The lookup is by party position rather than by character. With no texture, the call
			// does nothing and the object keeps its current state.
			Texture cutInTexture = Singleton<ResidentManager>.Instance.GetVerticalCutInTexture(partyNumber);//画像はパーティーの位置で取得させます。

			if( cutInTexture != null )
			{
				this.gameObject.SetActive(true);

				IsPlayCutIn	= true;

				//キャラテクスチャ反映
				this.SetCharaTexture(cutInTexture);

				//カットイン個別カラー変更
				this.SetCutInColor(charaData);

				//アニメーション再生
				this.m_CutInAnimation.Play();
			}
		}
	}

	public bool IsPlaying()
	{
		if (m_CutInAnimation == null)
		{
			return false;
		}

		return m_CutInAnimation.isPlaying;
	}

	/// <summary>
	/// Stops and rewinds the animation, restores unit scale and deactivates the object; IsPlayCutIn
	/// and the position are left as they are.
	/// </summary>
	public void ResetRootAnimation()
	{
		if (m_CutInAnimation != null)
		{
			m_CutInAnimation.Stop();
			m_CutInAnimation.Rewind();
			this.transform.localScale = Vector3.one;
			gameObject.SetActive(false);
		}
	}

}
