using UnityEngine;

public class MyInput : MonoBehaviour {
	public static MyInput instance;
	public float h;
	public float v;
	public bool use_accelerometer;
	public bool use_wheel;

	void Awake () 
	{
		// Set before GameCore.Start reads it.
		instance = this;
	}
	
	// Update is called once per frame
	void Update () 
	{
		v = Input.GetAxis("Vertical");

		// Tilt steers by the accelerometer; arrows and the wheel by the Horizontal axis.
		if(use_accelerometer)
		{
			h = Input.acceleration.x;
		}else{
			h = Input.GetAxis("Horizontal");
		}

		if(use_wheel)
		{
			GameObject.Find("img_wheel").transform.localRotation = Quaternion.Euler(0, 0, -h * 90);
		}
	}
}
