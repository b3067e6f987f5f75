/*
 * Spins a trigger marker; when the player car enters it, GameCore credits the checkpoint and the
 * marker jumps to a random object tagged "ChkPos".
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
	private GameObject[] checkpoint_positions;

	// Use this for initialization
	void Start () 
	{
		// Collected once at start, so ChkPos objects added later are never chosen.
		checkpoint_positions = GameObject.FindGameObjectsWithTag("ChkPos");
	}

	void DrawNextCheckpoint()
	{
		// The int Random.Range excludes its upper bound, so any index from 0 to Length-1 can be
		// picked, including the current spot.
		GetComponent<Transform>().position = checkpoint_positions[Random.Range(0, checkpoint_positions.Length)].transform.position;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Car")
		{
			GameCore.instance.CheckpointReached();
			DrawNextCheckpoint();
		}
	}
	// Update is called once per frame
	void Update () 
	{
		// 60 degrees per second around the vertical axis.
		transform.Rotate(0, Time.deltaTime * 60, 0);
	}
}
