using UnityEngine;

public class WheelRotate : MonoBehaviour {
	public float speed = 10f;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Degrees per second about local X.
		transform.Rotate(speed * Time.deltaTime, 0, 0);
	}
}
