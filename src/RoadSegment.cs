/*
 * Scrolls the road and recycles its pieces. The object moves back along z at speed, which the
 * player's EndlessCarController sets each frame. After one segment length it snaps to the
 * "reposition" object, destroys road[0], shifts the six-slot road array down and spawns a new
 * piece in road[5]. Pieces are parented to six anchors spaced segment_length apart. EndlessCore
 * fills in from_city, to_city and total_distance_m.
 */
using UnityEngine;

public class RoadSegment : MonoBehaviour {
	public float speed = 10f;
	public float segment_length;
	Transform reposition;
	public Vector3 spawn_rotation_euler; 
	int i;
	int special_i;
	public string from_city;
	public string to_city;
	public float total_distance_m;

	public GameObject[] segments;
	public GameObject[] road;
	public GameObject[] positions;
	public GameObject[] special;
	public int[] special_meters;
	public bool final_of_race;


	/// <summary>
	/// A cycle of 1-based picks from segments; 0 marks the end and wraps back to the start.
	/// </summary>
	int[] numbers = new int[]{ 2, 2, 2, 2, 2, 0};

	// Use this for initialization
	void Start () 
	{
		reposition = GameObject.Find("reposition").transform;

		for(int i = 0; i < positions.Length; i++)
		{
			// Anchors sit at 0, L, 2L and so on along local z, where L is segment_length.
			positions[i].transform.localPosition = new Vector3(0, 0, i*segment_length);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
		if(transform.position.z > -segment_length)
		{
			transform.Translate(0, 0, -speed * Time.deltaTime);
		}else{
			transform.position = reposition.transform.position;
			Destroy(road[0]);
			road[0] = road[1];
			road[1] = road[2];
			road[2] = road[3];
			road[3] = road[4];
			road[4] = road[5];
			// Trace: with i at 5, j reads 0, so i resets and j becomes numbers[0] = 2, leaving i
			// at 1.
			int j = numbers[i++];
			if(j == 0){ i = 0; j = numbers[i++];}

			// A special piece replaces the regular one once EndlessCore's distance passes its
			// mark; a 0 entry ends the specials.
			if(special_meters[special_i] != 0 && EndlessCore.instance.distance > special_meters[special_i])
			{
				road[5] = (GameObject)Instantiate(special[special_i], positions[0].transform.position, Quaternion.Euler(spawn_rotation_euler));
				special_i++;
			}else{ 
				road[5] = (GameObject)Instantiate(segments[j - 1], positions[0].transform.position, Quaternion.Euler(spawn_rotation_euler));
			}

			// Each piece moves to the anchor that matches its new array slot and is centred on it.
			road[5].transform.parent = positions[5].transform;
			road[4].transform.parent = positions[4].transform;
			road[3].transform.parent = positions[3].transform;
			road[2].transform.parent = positions[2].transform;
			road[1].transform.parent = positions[1].transform;
			road[0].transform.parent = positions[0].transform;
			road[5].transform.localPosition = Vector3.zero;
			road[4].transform.localPosition = Vector3.zero;
			road[3].transform.localPosition = Vector3.zero;
			road[2].transform.localPosition = Vector3.zero;
			road[1].transform.localPosition = Vector3.zero;
			road[0].transform.localPosition = Vector3.zero;
		}
	}
}
