// Stand-in for NGUI's input side: UICamera (the current camera and touch), UIButtonMessage and
// UIButtonScale. There is no screen to read: whoever drives the game sends the NGUI messages
// (OnPress, OnClick, OnHover...) to objects, e.g. through UICamera.Notify, and the buttons react as
// NGUI's do: a message button passes its message on, a scale button sets its end scale at once.
// Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One mouse button or finger.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	static readonly List<UICamera> s_List = new List<UICamera>();

	/// <summary>The camera of the event being handled: the first UICamera's camera here.</summary>
	public static Camera currentCamera = null;

	/// <summary>The touch of the event being handled; never null.</summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>Whether more than one finger may act at a time.</summary>
	public bool allowMultiTouch = true;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	protected virtual void Awake()
	{
		s_List.Add(this);
		if (currentCamera == null) currentCamera = cachedCamera;
	}

	protected virtual void OnDestroy()
	{
		s_List.Remove(this);
		if (currentCamera == cachedCamera)
		{
			currentCamera = null;
			foreach (UICamera cam in s_List)
			{
				if (cam.cachedCamera == null) continue;
				currentCamera = cam.cachedCamera;
				break;
			}
		}
	}
}

/// <summary>Sends functionName (with its own object) to target when the chosen trigger happens to it.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	/// <summary>Who gets the message; its own object when null.</summary>
	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	/// <summary>Whether every object under target gets the message too.</summary>
	public bool includeChildren = false;

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) Send();
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject to = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in to.GetComponentsInChildren<Transform>(true))
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Scales the target while the button is hovered or pressed; the end scale is set at once.</summary>
public class UIButtonScale : MonoBehaviour
{
	/// <summary>What is scaled; its own transform when null.</summary>
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 mScale;
	bool mStarted = false;
	bool mHighlighted = false;

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	/// <summary>Disabling puts the target back to its own scale.</summary>
	void OnDisable()
	{
		if (mStarted && tweenTarget != null) tweenTarget.localScale = mScale;
		mHighlighted = false;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Start();
		tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : (mHighlighted ? Vector3.Scale(mScale, hover) : mScale);
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		Start();
		tweenTarget.localScale = isOver ? Vector3.Scale(mScale, hover) : mScale;
		mHighlighted = isOver;
	}
}
