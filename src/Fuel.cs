using UnityEngine;

public class Fuel : MonoBehaviour {
	public float fuel = 1;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

		// Shifts the bar left by the missing share of its width: fuel 0.25 on a bar 200 wide moves
		// it to -150.
		transform.GetComponent<RectTransform>().localPosition = new Vector3(-(1-fuel) * GetComponent<RectTransform>().rect.width, transform.GetComponent<RectTransform>().localPosition.y, transform.GetComponent<RectTransform>().localPosition.z);
	}
}
