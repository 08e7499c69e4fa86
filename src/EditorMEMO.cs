/*
 * Keeps a serialized memo string hidden from the Inspector; its setter ignores null, and Awake
 * clears the memo and disables the component when play starts.
 */
using UnityEngine;

public class EditorMEMO : MonoBehaviour {
    #region public member

    public string text {
        get { return mTextMemo; }
        set {
            // Null is rejected, so once set the text is never null.
            if ( value!= null && mTextMemo!=value ) {
                mTextMemo = value;
            }
        }
    }
	#endregion

    #region private member

    [SerializeField]
    [HideInInspector]
    private string mTextMemo=string.Empty;
	#endregion

    #region MonoBehaviour method

    protected virtual void Awake() {
        mTextMemo = string.Empty;
        enabled = false;
    }

	// Use this for initialization
	protected virtual void Start () {
	}
	#endregion
}
