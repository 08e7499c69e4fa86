/*
 * Opens a four-button test dialog while the left mouse button is held, then waits for a button
 * choice before allowing another.
 */
using UnityEngine;

public class BelvarexTest : MonoBehaviour {

	private Dialog	dlg;
	int mode = 0;

	void Update () {
		switch(mode){
		case 0:
			if( Input.GetMouseButton(0) ){
				dlg = Dialog.Open(DlgType.Button4 ,"MES1","MES2","MES3","BTN1","BTN2","BTN3","BTN4",true );
				mode++;
			}
			break;
		case 1:
			if( dlg.button != DlgButton.None ){
				mode = 0;
			}
			break;
		case 2:
			
			break;
		}
	}
}
