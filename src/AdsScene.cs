/*
 * On Android only, ShowPopup shows the scene placement's Appnext popup; on other platforms it does
 * nothing.
 */
using UnityEngine;

public class AdsScene : MonoBehaviour {
	
	public void ShowPopup () 
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			appnextAndroid.showPopupInActivity("APPNEXT_SCENE_PLACEMENT_ID");
		}
	}
}
