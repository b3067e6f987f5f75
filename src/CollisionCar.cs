using UnityEngine;

public class CollisionCar : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other)
	{

		// Any contact with an Opponent ends the run through EndlessCore.
		if(other.gameObject.tag == "Opponent")
		{
			EndlessCore.instance.CarCrash();
		}

		// Traffic cars are retagged Opponent, so only the untagged player car collects pickups.
		if(other.gameObject.tag == "Coin" && this.gameObject.tag == "Untagged")//test gameobject is not to destroyed
		{	
			EndlessCore.instance.GetCoin();
			Destroy(other.gameObject);
		}

		if(other.gameObject.tag == "Canister" && this.gameObject.tag == "Untagged")//test gameobject is not to destroyed
		{	
			EndlessCore.instance.Refuel();
			Destroy(other.gameObject);
		}
	}
}
