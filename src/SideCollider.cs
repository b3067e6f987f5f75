using UnityEngine;

public class SideCollider : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.tag == "Opponent")
		{
			// Counts when an Opponent leaves the trigger, whether or not it touched the car.
			EndlessCore.instance.CloseTakeover();
		}
	}
}
