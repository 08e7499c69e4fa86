// Stand-in for NGUI's widgets and what they draw from: UIWidget, UISprite, UISlicedSprite, UILabel,
// UITexture, UIAtlas (with UIAtlas.Sprite), UIFont, UIPanel and UIGeometry. Widgets hold and return
// their state (colour, alpha, pivot, depth, sprite, text, texture...); a panel keeps the widgets
// under it and, when one changed, has it fill its geometry lists (OnFill), but nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>The vertex lists a widget fills in OnFill; kept, never drawn.</summary>
public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
	public BetterList<Color32> cols = new BetterList<Color32>();

	public void Clear()
	{
		verts.Clear();
		uvs.Clear();
		cols.Clear();
	}
}

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Material mMat;
	protected Texture mTex;
	bool mTexSet = false;
	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mDepth = 0;

	/// <summary>Set when the widget's look changed; the panel then refills its geometry.</summary>
	protected bool mChanged = true;

	protected UIPanel mPanel;
	UIGeometry mGeom = new UIGeometry();

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The colour's alpha.</summary>
	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The panel that holds this widget: the nearest UIPanel up the hierarchy.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) FindPanel();
			return mPanel;
		}
		set { mPanel = value; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The texture set on the widget (null included) once one is set, else the material's.</summary>
	public virtual Texture mainTexture
	{
		get
		{
			if (mTexSet) return mTex;
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		set
		{
			mTexSet = true;
			if (mTex != value)
			{
				mTex = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The panel held now, without looking one up.</summary>
	internal UIPanel heldPanel { get { return mPanel; } }

	public virtual void MarkAsChanged() { mChanged = true; }

	/// <summary>Nothing to snap when nothing is drawn: the size is kept.</summary>
	public virtual void MakePixelPerfect() { }

	/// <summary>Fills the widget's geometry; empty for a bare widget.</summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }

	/// <summary>Refills the geometry if the widget changed; true when it did.</summary>
	public bool UpdateGeometry()
	{
		if (!mChanged) return false;
		mChanged = false;
		mGeom.Clear();
		OnFill(mGeom.verts, mGeom.uvs, mGeom.cols);
		return true;
	}

	void FindPanel()
	{
		if (gameObject == null) return;
		UIPanel p = gameObject.GetComponentInParent<UIPanel>();
		if (p != null) p.AddWidget(this);
	}

	protected virtual void OnEnable()
	{
		mChanged = true;
		if (mPanel == null) FindPanel();
		else mPanel.AddWidget(this);
	}

	protected virtual void OnDisable()
	{
		if (mPanel != null) mPanel.RemoveWidget(this);
	}

	protected virtual void OnDestroy()
	{
		if (mPanel != null) mPanel.RemoveWidget(this);
		mPanel = null;
	}
}

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
	}

	UIAtlas mAtlas;
	string mSpriteName;
	Type mType = Type.Simple;
	float mFillAmount = 1f;

	protected UIAtlas.Sprite mSprite;

	/// <summary>The sprite's rectangle in the atlas, in pixels.</summary>
	protected Rect mOuter = new Rect(0f, 0f, 1f, 1f);

	/// <summary>The sprite's rectangle in the atlas texture, in 0..1 texture coordinates.</summary>
	protected Rect mOuterUV = new Rect(0f, 0f, 1f, 1f);

	public virtual Type type
	{
		get { return mType; }
		set
		{
			if (mType != value)
			{
				mType = value;
				mChanged = true;
			}
		}
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mSprite = null;
				mChanged = true;
				UpdateUVs(true);
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mChanged = true;
				UpdateUVs(true);
			}
		}
	}

	/// <summary>The atlas entry named by spriteName, looked up again whenever it is not held yet.</summary>
	public UIAtlas.Sprite sprite
	{
		get
		{
			if (mSprite != null && mSprite.name == mSpriteName) return mSprite;
			mSprite = (mAtlas != null && !string.IsNullOrEmpty(mSpriteName)) ? mAtlas.GetSprite(mSpriteName) : null;
			return mSprite;
		}
		set
		{
			mSprite = value;
			mSpriteName = value != null ? value.name : null;
			mChanged = true;
			UpdateUVs(true);
		}
	}

	public Rect outerUV
	{
		get
		{
			UpdateUVs(false);
			return mOuterUV;
		}
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				mChanged = true;
			}
		}
	}

	/// <summary>The widget's own material, else the atlas's.</summary>
	public override Material material
	{
		get
		{
			Material mat = base.material;
			if (mat == null && mAtlas != null) mat = mAtlas.spriteMaterial;
			return mat;
		}
		set { base.material = value; }
	}

	/// <summary>Recomputes mOuter and mOuterUV from the sprite and the atlas texture.</summary>
	public virtual void UpdateUVs(bool force)
	{
		UIAtlas.Sprite sp = sprite;
		if (sp == null) return;
		if (!force && mOuter == sp.outer) return;
		mOuter = sp.outer;
		Texture tex = mAtlas != null ? mAtlas.texture : null;
		if (tex != null && tex.width > 0 && tex.height > 0)
		{
			// Atlas rectangles count pixels from the top-left; texture coordinates from the bottom-left.
			float w = tex.width;
			float h = tex.height;
			mOuterUV = new Rect(mOuter.x / w, 1f - (mOuter.y + mOuter.height) / h, mOuter.width / w, mOuter.height / h);
		}
		mChanged = true;
	}

	/// <summary>A simple sprite takes its pixel size as its scale, as NGUI sizes widgets by scale.</summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = sprite;
		if (sp == null || mType == Type.Sliced || mType == Type.Tiled) return;
		Vector3 scale = transform.localScale;
		scale.x = Mathf.RoundToInt(sp.outer.width);
		scale.y = Mathf.RoundToInt(sp.outer.height);
		scale.z = 1f;
		transform.localScale = scale;
	}

	/// <summary>One quad over the unit square below-right of the origin, textured with the sprite.</summary>
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		UpdateUVs(false);
		verts.Add(new Vector3(1f, 0f, 0f));
		verts.Add(new Vector3(1f, -1f, 0f));
		verts.Add(new Vector3(0f, -1f, 0f));
		verts.Add(new Vector3(0f, 0f, 0f));
		uvs.Add(new Vector2(mOuterUV.xMax, mOuterUV.yMax));
		uvs.Add(new Vector2(mOuterUV.xMax, mOuterUV.yMin));
		uvs.Add(new Vector2(mOuterUV.xMin, mOuterUV.yMin));
		uvs.Add(new Vector2(mOuterUV.xMin, mOuterUV.yMax));
		Color32 c = color;
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
	}
}

/// <summary>A sprite drawn as nine slices.</summary>
public class UISlicedSprite : UISprite
{
	public override Type type
	{
		get { return Type.Sliced; }
		set { }
	}
}

public class UITexture : UIWidget
{
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>The part of the texture shown, in 0..1 texture coordinates.</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Takes the shown part of the texture's pixel size as the scale.</summary>
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex == null) return;
		Vector3 scale = transform.localScale;
		scale.x = Mathf.RoundToInt(tex.width * mRect.width);
		scale.y = Mathf.RoundToInt(tex.height * mRect.height);
		scale.z = 1f;
		transform.localScale = scale;
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		verts.Add(new Vector3(1f, 0f, 0f));
		verts.Add(new Vector3(1f, -1f, 0f));
		verts.Add(new Vector3(0f, -1f, 0f));
		verts.Add(new Vector3(0f, 0f, 0f));
		uvs.Add(new Vector2(mRect.xMax, mRect.yMax));
		uvs.Add(new Vector2(mRect.xMax, mRect.yMin));
		uvs.Add(new Vector2(mRect.xMin, mRect.yMin));
		uvs.Add(new Vector2(mRect.xMin, mRect.yMax));
		Color32 c = color;
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
	}
}

public class UILabel : UIWidget
{
	UIFont mFont;
	string mText = "";
	bool mEncoding = true;

	public UIFont font
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The text; null is kept as empty.</summary>
	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText != v)
			{
				mText = v;
				mChanged = true;
			}
		}
	}

	/// <summary>Whether [RRGGBB] / [-] colour codes in the text are read as codes.</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set
		{
			if (mEncoding != value)
			{
				mEncoding = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The font's material.</summary>
	public override Material material
	{
		get
		{
			Material mat = base.material;
			if (mat == null && mFont != null) mat = mFont.material;
			return mat;
		}
		set { base.material = value; }
	}

	/// <summary>
	/// The printed size in units of the font size (the label's scale): x is the widest line, with
	/// a full-width character counting 1 and a half-width one 0.5; y is the number of lines.
	/// Colour codes take no room when encoding is on.
	/// </summary>
	public Vector2 relativeSize
	{
		get
		{
			string s = supportEncoding ? StripCodes(mText) : mText;
			if (string.IsNullOrEmpty(s)) return Vector2.one;
			float widest = 0f;
			float line = 0f;
			int lines = 1;
			foreach (char ch in s)
			{
				if (ch == '\n')
				{
					if (line > widest) widest = line;
					line = 0f;
					++lines;
					continue;
				}
				if (ch == '\r') continue;
				line += (ch < 0x100 || (ch >= 0xFF61 && ch <= 0xFF9F)) ? 0.5f : 1f;
			}
			if (line > widest) widest = line;
			return new Vector2(widest, lines);
		}
	}

	static string StripCodes(string s)
	{
		if (string.IsNullOrEmpty(s) || s.IndexOf('[') < 0) return s;
		StringBuilder sb = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; ++i)
		{
			if (s[i] == '[')
			{
				if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6)) { i += 7; continue; }
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			char c = s[i];
			bool hex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
			if (!hex) return false;
		}
		return true;
	}
}

/// <summary>A bitmap font: only its material is kept.</summary>
public class UIFont : MonoBehaviour
{
	Material mMat;
	UIAtlas mAtlas;

	/// <summary>The font's own material, else its atlas's.</summary>
	public Material material
	{
		get
		{
			if (mMat != null) return mMat;
			return mAtlas != null ? mAtlas.spriteMaterial : null;
		}
		set { mMat = value; }
	}
}

public class UIAtlas : MonoBehaviour
{
	/// <summary>One sprite of the atlas: its rectangles are in pixels of the atlas texture, from the top-left.</summary>
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	Material material;
	List<Sprite> sprites = new List<Sprite>();

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	/// <summary>The atlas's sprites, the list itself (callers add and remove entries).</summary>
	public List<Sprite> spriteList
	{
		get { return sprites; }
		set { sprites = value ?? new List<Sprite>(); }
	}

	/// <summary>The material's texture.</summary>
	public Texture texture { get { return material != null ? material.mainTexture : null; } }

	/// <summary>The sprite of that name, or null.</summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < sprites.Count; ++i)
		{
			Sprite s = sprites[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}

public class UIPanel : MonoBehaviour
{
	/// <summary>The widgets the panel holds.</summary>
	public BetterList<UIWidget> widgets = new BetterList<UIWidget>();
	Vector4 mClipRange = Vector4.zero;
	float mAlpha = 1f;

	/// <summary>The clipped area: x, y its centre, z, w its width and height.</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>The panel's own alpha, applied over its widgets' when drawn (nothing is).</summary>
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public void AddWidget(UIWidget w)
	{
		if (w == null) return;
		UIPanel old = w.heldPanel;
		if (old != null && old != this) old.RemoveWidget(w);
		if (!widgets.Contains(w)) widgets.Add(w);
		w.panel = this;
	}

	public void RemoveWidget(UIWidget w)
	{
		if (w == null) return;
		widgets.Remove(w);
	}

	/// <summary>Refills every widget's geometry at once.</summary>
	public void Refresh()
	{
		for (int i = 0; i < widgets.size; ++i)
		{
			UIWidget w = widgets[i];
			if (w == null) continue;
			w.MarkAsChanged();
			w.UpdateGeometry();
		}
	}

	protected virtual void OnEnable()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			if (w.gameObject.GetComponentInParent<UIPanel>() == this) AddWidget(w);
	}

	protected virtual void LateUpdate()
	{
		for (int i = 0; i < widgets.size; ++i)
		{
			UIWidget w = widgets[i];
			if (w != null && w.enabled && w.gameObject.activeInHierarchy) w.UpdateGeometry();
		}
	}
}
