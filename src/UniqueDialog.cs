/*
 * Base dialog: Open activates the object tree and plays "dialog_open". Close only plays
 * "dialog_close", and the object stays active until Disable is called.
 */
using UnityEngine;

public class UniqueDialog : MonoBehaviour
{
	public UniqueDialog()
	{
	}

	public virtual void Open()
	{
		base.gameObject.SetActiveRecursively(true);
		base.gameObject.GetComponent<Animation>().Play("dialog_open");
	}

	public virtual void Close()
	{
		base.gameObject.GetComponent<Animation>().Play("dialog_close");
	}

	public virtual void Disable()
	{
		base.gameObject.SetActiveRecursively(false);
	}
}
