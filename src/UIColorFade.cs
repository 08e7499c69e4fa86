/*
 * Pushes a serialized brightness and opacity into the "_White" and "_Alpha" shader properties of
 * materials taken from UI components on the same object. Update applies each value only when it
 * differs from the last one applied. The setters fill the material list on first use, when it is
 * empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIColorFade : MonoBehaviour
{
	[SerializeField] private float WhiteScale      = 0f;      // 明るさ
	[SerializeField] private float AlphaScale      = 1f;      // 透明度
	/// <summary>
	/// The -1 start values make the first Update apply both settings, unless a serialized value is
	/// itself exactly -1.
	/// </summary>
	private float m_CurrentWhiteScale              = -1f;
	private float m_CurrentAlphaScale              = -1f;
	/// <summary>
	/// If filled in the inspector, SetTargetMaterial is never called, and the listed materials are
	/// used as they stand.
	/// </summary>
	public  List<Material> m_TargetMaterial        = new List<Material>(2);

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void  Update() {
		if (WhiteScale != m_CurrentWhiteScale) {
			SetWhiteScale(WhiteScale);
			m_CurrentWhiteScale = WhiteScale;
		}
		if (AlphaScale != m_CurrentAlphaScale) {
			SetAlphaScale(AlphaScale);
			m_CurrentAlphaScale = AlphaScale;
		}
	}

	// 明るさ値設定↓
	public void  SetWhiteScale(float white_scale) {
		if (m_TargetMaterial == null || m_TargetMaterial.Count <= 0) {
			// 対象マテリアルｎｕｌｌなら初期処理
			SetTargetMaterial();
		}
		// If collection found nothing, the call does nothing. Collection is tried again on the
		// next change.
		if (m_TargetMaterial == null || m_TargetMaterial.Count <= 0) {
			// それでもマテリアルｎｕｌｌなら処理抜け
			return;
		}
		for(int i = 0; i < m_TargetMaterial.Count; i++) {
			// Materials whose shader lacks the property are skipped, so mixed shaders in the list
			// are harmless.
			if (m_TargetMaterial[i].HasProperty("_White")) {
				m_TargetMaterial[i].SetFloat("_White", white_scale);
			}
		}
	}
	// 透明度値設定↓
	public void  SetAlphaScale(float alpha_scale) {
		if (m_TargetMaterial == null || m_TargetMaterial.Count <= 0) {
			// 対象マテリアルｎｕｌｌなら初期処理
			SetTargetMaterial();
		}
		if (m_TargetMaterial == null || m_TargetMaterial.Count <= 0) {
			// それでもマテリアルｎｕｌｌなら処理抜け
			return;
		}
		for(int i = 0; i < m_TargetMaterial.Count; i++) {
			if (m_TargetMaterial[i].HasProperty("_Alpha")) {
				m_TargetMaterial[i].SetFloat("_Alpha", alpha_scale);
			}
		}
	}

	// マテリアルセット↓
	private void  SetTargetMaterial()	{
		// ゲームオブジェクトのマテリアルを取得する
		UISprite lTargetSprite = gameObject.GetComponent<UISprite>();
		// Each matching component adds its material. One object can contribute several, and
		// nothing stops the same material being added twice.
		if(lTargetSprite != null && lTargetSprite.atlas != null && lTargetSprite.atlas.spriteMaterial != null) {
			// Sprite の場合はAtlas のSpriteMaterial が反映される為そちらを使う
			m_TargetMaterial.Add(lTargetSprite.atlas.spriteMaterial);
		}

		UITexture lTargetTexture = gameObject.GetComponent<UITexture>();
		if(lTargetTexture != null && lTargetTexture.material != null)	{
			// テクスチャ
			m_TargetMaterial.Add(lTargetTexture.material);
		}
		
		UILabel lTargetLabel = gameObject.GetComponent<UILabel>();
		if(lTargetLabel != null && lTargetLabel.font != null && lTargetLabel.font.material != null)	{
			// Label の場合はテクスチャではなくフォントのマテリアルが反映されるためそちらを使う
			m_TargetMaterial.Add(lTargetLabel.font.material);
		}
		UIAlignedSprite lTargetAlignedSprite = gameObject.GetComponent<UIAlignedSprite>();
		if(lTargetAlignedSprite != null && lTargetAlignedSprite.atlas != null && lTargetAlignedSprite.atlas.spriteMaterial != null) {
			// UIAlignedSprite の場合は、UIAlignedSprite.atlas から取得する
			m_TargetMaterial.Add(lTargetAlignedSprite.atlas.spriteMaterial);
		}
	}
}
