using UnityEngine;

public class CarDisplayRotate : MonoBehaviour {
	public float rotate_speed = 20f;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Degrees per second about Y: at 20, one full turn takes 18 seconds.
		transform.Rotate(0, Time.deltaTime * rotate_speed, 0);
	}
}
