using UnityEngine;

public class AdsLaunch : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			appnextAndroid.showPopupInActivity("APPNEXT_LAUNCH_PLACEMENT_ID");
		}

		// Loads the title scene right after the popup request, on every platform.
		Application.LoadLevel("title");
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
