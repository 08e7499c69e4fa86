/*
 * Stores up to two button callbacks, each with its own integer arguments, and dispatches them from
 * OnButtonClick0 and OnButtonClick1. ExitDialog plays the attached Animation and flags the dialog;
 * Update then destroys the object once that animation stops.
 */
using UnityEngine;

public class UIDialog : MonoBehaviour
{
	class UIDialogButtonCallbackProperty
	{
		public UIDialogButtonCallback Callback;
		public int[] Args;

		public UIDialogButtonCallbackProperty()
		{
			Clear();
		}

		public void Set(UIDialogButtonCallback callback, int[] args)
		{
			this.Callback = callback;
			this.Args = args;
		}

		public void Clear()
		{
			this.Callback = null;
			this.Args = null;
		}
	}

	//メッセージ表示パーツ
	public UILabel[] MessageLabels;
	//コールバック登録(最大ボタン数)
	const int UIDialogButtonMax = 2;
	UIDialogButtonCallbackProperty[] UIDialogButtonCallbackArray;
	bool destroyFlg;

	//UIDialogCallback
	public delegate void UIDialogButtonCallback(params int[] args);

	void Awake()
	{
		destroyFlg = false;
		UIDialogButtonCallbackArray = new UIDialogButtonCallbackProperty[UIDialogButtonMax];
		for (int i = 0; i < UIDialogButtonMax; i++)
		{
			UIDialogButtonCallbackArray[i] = new UIDialogButtonCallbackProperty();
		}
	}

	void Update()
	{
		if (destroyFlg && !this.GetComponent<Animation>().isPlaying)
		{
			//アニメ終了
			GameObject.Destroy(this.gameObject);
		}
	}

	public void ExitDialog()
	{
		this.GetComponent<Animation>().Play();
		destroyFlg = true;
	}

	/// <summary>
	/// buttonNumber indexes the two slots (0 or 1). The args are stored as given and passed back
	/// unchanged on click.
	/// </summary>
	public void SetButtonCallback(int buttonNumber, UIDialogButtonCallback callback, params int[] args)
	{
		UIDialogButtonCallbackArray[buttonNumber].Set(callback, args);
	}

	void OnButtonCallback(int buttonNumber)
	{
		UIDialogButtonCallback callback = UIDialogButtonCallbackArray[buttonNumber].Callback;
		// A button with no callback set does nothing.
		if (callback != null)
		{
			callback(UIDialogButtonCallbackArray[buttonNumber].Args);
		}
	}

	void OnButtonClick0()
	{
		OnButtonCallback(0);
	}

	void OnButtonClick1()
	{
		OnButtonCallback(1);
	}
}
