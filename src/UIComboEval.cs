/*
 * Shows a combo rating sprite, choosing one of three sprite names by combo count and resizing the
 * sprite to the atlas image's outer size whenever the name changes.
 */
using UnityEngine;

public class UIComboEval : QuestUISimple {

	[SerializeField]
	private UISprite	m_EvalSprt;		// 評価スプライト

	private static readonly string[] SPRITE_TABLE = {
		"evaluation_01",
		"evaluation_02",
		"evaluation_03"
	};

	private UIAtlas m_Atlas;

	protected override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		m_Atlas = null;
		m_EvalSprt = null;
		base.OnDestroy();
	}

	public void SetComboNum(int comboNum)
	{
		if(m_EvalSprt != null)
		{
			string sprtName = string.Empty;
			// For example, 6 combos selects the middle sprite, and anything below 5, zero
			// included, selects the lowest.
			if(comboNum >= 7)
			{
				// 7以上で最上位評価
				sprtName = SPRITE_TABLE[2];
			}
			else if(comboNum >= 5 )
			{
				// 5以上で中位評価
				sprtName = SPRITE_TABLE[1];
			}
			else
			{
				// デフォルト
				sprtName = SPRITE_TABLE[0];
			}

			// Skipping an unchanged name avoids repeating the atlas lookup and rescale on every
			// call; the atlas is taken from the sprite the first time it is needed and then
			// cached.
			if( m_EvalSprt.spriteName.CompareTo(sprtName) != 0 )
			{
				if(m_Atlas == null)
				{
					m_Atlas = m_EvalSprt.atlas;
				}
				m_EvalSprt.spriteName = sprtName;
				UIAtlas.Sprite CurrentSprite = m_Atlas.GetSprite(sprtName);
				float Width = CurrentSprite.outer.width;
				float Height = CurrentSprite.outer.height;
				m_EvalSprt.transform.localScale = new Vector3(Width, Height, 1.0f);
			}
		}
	}
}
