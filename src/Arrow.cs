using UnityEngine;

public class Arrow : MonoBehaviour {
	private Transform checkpoint;
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Searched again each frame until an object tagged Checkpoint exists.
		if(checkpoint == false)
		{
			GameObject found = GameObject.FindGameObjectWithTag("Checkpoint");
			if(found)
			{
				checkpoint = found.transform;
			}
		}
	
		if(checkpoint)
		{
			// Only the yaw is kept, so the arrow stays level while pointing.
			transform.rotation = Quaternion.Euler(0f, Quaternion.LookRotation(checkpoint.position - transform.position).eulerAngles.y, 0f);
		}
	}
}
