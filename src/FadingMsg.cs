using UnityEngine;

public class FadingMsg : MonoBehaviour {
	public Vector2 movement;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		GetComponent<RectTransform>().anchoredPosition += movement * Time.deltaTime;

		// FloatingMessage starts the text at y -200; at speed 500 it is removed after 0.4 seconds.
		if(GetComponent<RectTransform>().anchoredPosition.y > 0)
		{
			Destroy(gameObject);
		}
	}
}
