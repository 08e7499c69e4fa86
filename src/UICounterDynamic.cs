/*
 * Draws the int Counter as a row of digit sprites instantiated from a prefab, creating and
 * destroying sprites as the digit count changes. After Counter changes, CalculationFigure brings
 * the sprite count to CalcFigureNum, then UpdateSprite writes each digit's offset and hides unused
 * digits. Centering repositions the row only when the drawn digit count changes. LoadNumberPrefab
 * has to run before any sprite is created, because InstantiateNumberPrefab instantiates
 * m_UINumberPrefab.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 動的に数値を表示するためのUIFont.
/// 表示桁数に変化があったときに、InstantiateメソッドとDestroyメソッドを使用します.
/// </summary>
public class UICounterDynamic : MonoBehaviour
{
	// Keep some variables in case it's changed
	protected int		Counter;
	protected int		lastCounter;
	protected int		Figure;

	protected string	ObjectName;
	protected Object	m_UINumberPrefab;
	[SerializeField]
	protected float		SpriteWidth;
	public bool	Center;				// 中央基準か、位置基準か
	public bool FillZero = true;		// 0埋めをした場合true

	protected Transform	m_CacheTransform;
	protected float		m_NumberOffsetX;

	protected List<UIAlignedSprite> Sprites = new List<UIAlignedSprite>(8);


	// Use this for initialization
	void Awake () 
	{
		m_CacheTransform = transform;
	}
	
	virtual protected void OnDestroy()
	{
		// Destroys the digit objects this counter created, not just the list.
		if( null != Sprites )
		{
			for ( int i = 0; i < Sprites.Count; ++i)
			{
				Destroy(Sprites[i].gameObject);
			}
			Sprites.Clear();
			Sprites = null;
		}
	
		m_UINumberPrefab	= null;
		m_CacheTransform	= null;
	}

	// 現在の桁数を算出する
	protected int CalcFigureNum()
	{
		// Counts digits by repeated division, e.g. 305 gives 3; zero gives 1 so one digit is still
		// drawn.
		int tempNumber = Counter;
		int tmpFigure = 0;
		while(tempNumber != 0) {
			tempNumber /= 10;
			tmpFigure++;
		}
		
		if(0 == tmpFigure) {
			tmpFigure = 1;
		}
		
		return tmpFigure;
	}

	// Figureに合わせてDestroyかInstantiateを行う
	virtual public void CalculationFigure()
	{
		// 桁数算出
		int tmpFigure = 0;

		// 桁数を取得
		tmpFigure = CalcFigureNum();

		// Create or Destroy UIImage
		if(Sprites.Count < tmpFigure)
		{
			// New sprites start at this object's world position and rotation, then
			// InstantiateNumberPrefab parents them to it.
			Transform transFrom	= transform;
			Vector3 vecPosition	= transFrom.position;
			Quaternion qtRota	= transFrom.rotation;
			for(int i = Sprites.Count; i < tmpFigure; ++i)
			{
				InstantiateNumberPrefab( vecPosition, qtRota );
			}
		}
		else if(Sprites.Count != tmpFigure)
		{
			// Destroys the surplus entries, which hold the highest digits, before RemoveRange
			// drops them from the list.
			for(int i = tmpFigure; i < Sprites.Count; ++i)
			{
				Destroy(Sprites[i].gameObject);
			}

			int lnCountNum = Sprites.Count - tmpFigure;
			Sprites.RemoveRange( tmpFigure, lnCountNum );
		}
	}

	// 色設定
	virtual public void SetColor(Color color)
	{
		for(int i = 0, size = Sprites.Count; i < size; ++i) {
			Sprites[i].color = color;
		}
	}

	// アルファ値だけ変更する場合（色は変更前の色に影響を受ける）
	virtual protected void SetAlphaToAllSprites(float alpha)
	{
		for(int i=0; i<Sprites.Count; ++i) 
		{
			UIAlignedSprite lSprite = Sprites[i];

			Color color = lSprite.color;
			color.a = alpha;
			lSprite.color = color;
		}
	}

	// 画像、カウンターの表示
	virtual public void Show()
	{
		for(int i = 0, size = Sprites.Count; i < size; ++i) {
			Sprites[i].enabled = true;
		}
	}

	// 画像、カウンター等非表示
	virtual public void Hide()
	{
		for(int i = 0, size = Sprites.Count; i < size; ++i) {
			Sprites[i].enabled = false;
		}
	}

	// 即時反映したい場合に使用
	public void SetDirty()
	{
		// Any value other than Counter makes the next UpdateSprite redraw even when Counter has
		// not changed.
		lastCounter = Counter - 1;
	}

	// Spriteの再描画
	public void UpdateSprite()
	{
		int prevFigure		= Figure;

		if(lastCounter == Counter)
		{
			return;
		}
		
		int tempNumber		= Counter;
		int remainderFigure	= Sprites.Count;
		// Figure starts at the full sprite count; with FillZero it stays there, so unused high
		// digits show zeros.
		Figure				= remainderFigure;

		Vector2 offset = new Vector2(0,0);
		int  i = 0;
		for(; i < remainderFigure; i++) 
		{
			// floatの都合上、剰余を出すだけで微妙な差分が出て5と4に別れてしまうための記述
			offset.y = 10 - (tempNumber % 10);
			
			Sprites[i].Offset = offset;
			Sprites[i].enabled = true;
			tempNumber /= 10;
			// Without FillZero, stops after the highest nonzero digit, e.g. 42 on 5 sprites draws
			// two and Figure becomes 2.
			if(0 == tempNumber && false == FillZero) {
				Figure = i + 1;
				break;
			}
		}

		// 表示桁数の変更分を非表示に
		++i;
		for(; i < remainderFigure; ++i)
		{
			Sprites[i].enabled = false;
		}

		lastCounter = Counter;
		
		// 表示桁数に変更があった場合センタリングをやりなおす
		if(prevFigure != Figure)
		{
			Centering();
		}
	}

	// NumberAtlasの中心線からのずれ
	protected void SetNumberOffset(float offsetChara)
	{
		m_NumberOffsetX = SpriteWidth * offsetChara;
	}

	protected void Centering()
	{
		// Center puts the row's middle at m_NumberOffsetX, e.g. width 10 with 3 digits gives 10,
		// 0, -10 before the offset; otherwise the ones digit sits half a width left of it.
		float xposition	= 0.5f * SpriteWidth * (Center ? Figure - 1 : -1) + m_NumberOffsetX;
		
		for(int i = 0, size = Sprites.Count; i < size; ++i) 
		{
			Transform lTrans = Sprites[i].transform;

			Vector3 position = lTrans.localPosition;
			
			position.x = xposition;
			
			lTrans.localPosition = position;
			
			xposition -= SpriteWidth;			
		}
	}

	protected void LoadNumberPrefab()
	{
		m_UINumberPrefab = Singleton<QuestUIManager>.Instance.GetDamageNumberPrefab();
	}

	// UIのImageを作る
	virtual protected GameObject InstantiateNumberPrefab( Vector3 pos, Quaternion rot )
	{
		GameObject obj			= Instantiate(m_UINumberPrefab, pos, rot) as GameObject;
		Transform objTra		= obj.transform;
		objTra.parent			= m_CacheTransform;
		
		// The prefab needs a UIAlignedSprite, because this component goes into Sprites and every
		// other method works through it.
		UIAlignedSprite sprite	= obj.GetComponent<UIAlignedSprite>();
		Sprites.Add(sprite);
		
		return obj;
	}
}
