/*
 * Reports whether a touch began or ended this frame for a given touch index, reading Unity's Input
 * directly each call; Start disables the component because it needs no per-frame work.
 */
using UnityEngine;

//***************************************************
//      InputなどPhase関連を共通化
//***************************************************
public class InputHelper : Singleton<InputHelper> {
	//***************************************
	// MonoBehaviour method
    //***************************************
	public InputHelper() {
	}

    /// ---------------------
    /// Awake
    /// ---------------------
    protected override void Awake() {
		base.Awake();
    }

    /// ---------------------
    /// OnDestroy
    /// ---------------------
    protected override void OnDestroy() {
		base.OnDestroy();
    }

    /// ---------------------
    /// Start
    /// ---------------------
    private void Start() {
        enabled = false;
    }

    //***************************************
    // public method
    //***************************************
    /// ---------------------
    /// Touchし始めたか
    /// ---------------------
    public bool TouchBegin() {
        return TouchBegin(0);
    }
    public bool TouchBegin(int fingerID) {
        bool ret = false;
        // Without multi-touch, any index above zero is folded to 0, so TouchBegin(1) then checks
        // the first touch.
        if( !Input.multiTouchEnabled && fingerID>0){
            fingerID=0;
        }
        // fingerID is used as an index into the current touches, not matched against
        // Touch.fingerId; with fewer touches than index+1 the result is false.
        if(Input.touchCount > fingerID) {
            ret = (Input.GetTouch(fingerID).phase == TouchPhase.Began);
        }
        return ret;
    }

    /// ---------------------
    /// Touchが離れたか
    /// ---------------------
    public bool TouchRelease() {
        return TouchRelease(0);
    }
    /// <summary>
    /// Same index rules as TouchBegin, but only TouchPhase.Ended counts, so a cancelled touch gives
    /// false.
    /// </summary>
    public bool TouchRelease(int fingerID) {
        bool ret = false;
        if( !Input.multiTouchEnabled && fingerID>0){
            fingerID=0;
        }
        if(Input.touchCount>fingerID) {
            ret = (Input.GetTouch(fingerID).phase == TouchPhase.Ended);
        }
        return ret;
    }
}
