using UnityEngine;

public class AdsLevels : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
		// No Android check here, unlike the popup calls in AdsLaunch and AdsScene.
		appnextAndroid.hideMoreGames();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
