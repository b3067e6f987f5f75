/*
 * Keeps one car's shop stats and whether it was bought, and stores that flag in PlayerPrefs under
 * the key brand plus "_bought".
 */
using UnityEngine;

public class CarInfo : MonoBehaviour {
	public string brand;
	public int bought;
	public int max_speed;
	public int handling;
	public int acceleration;
	public int price = 1000;
	public int motor_max = 120;

	void Awake () 
	{
		// Without a saved key the car counts as not bought (0).
		if(PlayerPrefs.HasKey(brand + "_bought")){
			bought = PlayerPrefs.GetInt(brand + "_bought");
		}else{
			bought = 0;
		}
	}

	public void Buy()
	{ 
		bought = 1;
		// Save writes to disk right away, instead of waiting for the application to quit.
		PlayerPrefs.SetInt(brand + "_bought", bought);
		PlayerPrefs.Save();
	}
}
