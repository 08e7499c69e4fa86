// Stand-in for NGUI's layout and scrolling pieces: UIGrid, UIDraggablePanel, UIDragPanelContents,
// UIScrollBar and UISlider. The grid lays its children out for real and the draggable panel moves
// its transform and clip range; they hold and return their state, but nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in rows or columns of fixed-size cells.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>Cells per row (or column); 0 for a single line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Whether children are placed in the order of their names.</summary>
	public bool sorted = false;

	/// <summary>Whether inactive children are left out.</summary>
	public bool hideInactive = true;

	/// <summary>Set to have the grid lay itself out on its next update.</summary>
	public bool repositionNow = false;

	bool mStarted = false;

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children cell by cell, left to right and downwards (or top to bottom and rightwards).</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		repositionNow = false;
		Transform myTrans = transform;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t == null || (hideInactive && !t.gameObject.activeSelf)) continue;
			children.Add(t);
		}
		if (sorted) children.Sort(delegate (Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });

		int x = 0;
		int y = 0;
		foreach (Transform t in children)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>A clipped panel whose contents are scrolled by moving the panel against its clip range.</summary>
public class UIDraggablePanel : IgnoreTimeScale
{
	/// <summary>How a drag maps to movement on each axis (0 locks the axis).</summary>
	public Vector3 scale = Vector3.one;

	Vector3 mMomentum = Vector3.zero;
	Vector3 mMoved = Vector3.zero;

	/// <summary>The movement still to come from the last drag; nothing applies it here.</summary>
	public Vector3 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Moves the contents: the transform by relative, the clip range by the opposite, so the view follows.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			p.clipRange = cr;
		}
		mMoved += relative;
	}

	/// <summary>Moves the contents by a drag, scaled per axis; nothing when disabled.</summary>
	public void Drag(Vector3 delta)
	{
		if (!enabled) return;
		Vector3 offset = Vector3.Scale(delta, scale);
		MoveRelative(offset);
		mMomentum = offset;
	}

	/// <summary>Back to where the contents started: every move made since is undone.</summary>
	public void ResetPosition()
	{
		if (mMoved != Vector3.zero) MoveRelative(-mMoved);
		mMoved = Vector3.zero;
		mMomentum = Vector3.zero;
	}

	public void ResetMomentum()
	{
		mMomentum = Vector3.zero;
	}
}

/// <summary>Passes drags on its object to the draggable panel (its own, or the one above it).</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	UIDraggablePanel FindPanel()
	{
		if (draggablePanel == null) draggablePanel = gameObject.GetComponentInParent<UIDraggablePanel>();
		return draggablePanel;
	}

	void OnDrag(Vector2 delta)
	{
		if (!enabled) return;
		UIDraggablePanel p = FindPanel();
		if (p != null) p.Drag(delta);
	}
}

/// <summary>A scroll bar: a background sprite and a foreground sprite, with a value and a bar size.</summary>
public class UIScrollBar : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public UISprite background;
	public UISprite foreground;
}

/// <summary>A slider: the foreground is sized to the value (a filled sprite by its fill, else by its scale).</summary>
public class UISlider : IgnoreTimeScale
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public Transform foreground;
	public Direction direction = Direction.Horizontal;

	/// <summary>The foreground's size at value 1; taken from the foreground the first time it is needed.</summary>
	public Vector2 fullSize = Vector2.zero;

	float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			rawValue = Mathf.Clamp01(value);
			Apply();
		}
	}

	void Apply()
	{
		if (foreground == null) return;
		UISprite sprite = foreground.GetComponent<UISprite>();
		if (sprite != null && sprite.type == UISprite.Type.Filled)
		{
			sprite.fillAmount = rawValue;
			return;
		}
		if (fullSize == Vector2.zero) fullSize = new Vector2(foreground.localScale.x, foreground.localScale.y);
		Vector3 scale = foreground.localScale;
		if (direction == Direction.Horizontal) scale.x = fullSize.x * rawValue;
		else scale.y = fullSize.y * rawValue;
		foreground.localScale = scale;
	}
}
