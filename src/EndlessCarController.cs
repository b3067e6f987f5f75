/*
 * Drives a car in one of two modes. As the player car it stays in place, sets the road's speed
 * from input and slides sideways. Once is_obstacle is true, it drifts backward with the road and
 * destroys itself. That happens when it is spawned as traffic, or after a crash, a finish or
 * running out of fuel. Its speed and delta_x are read each frame by CarAudioContoller, and
 * EndlessCore reads the speed it pushes into RoadSegment.
 */
using UnityEngine;

public class EndlessCarController : MonoBehaviour {
	public float handling_factor = 10f;
	public float speed_factor = 20f;
	public float max_speed = 100f;
	public float min_speed = 20f;
	public float normal_speed = 30f;
	public float acceleration_factor = 10f;
	public float braking_factor = 20f;
	public float speed = 30f;
	public float fuel_consumption;

	Vector3 car_pos;
	public float delta_x;
	public Transform[] wheels;
	public bool is_obstacle;
	float prev_speed;

	// Use this for initialization
	void Start () 
	{
		car_pos = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!is_obstacle)
		{
			float tiltx = 0;

			// The road, not the car, moves: the first RoadSegment found takes this speed.
			FindObjectOfType<RoadSegment>().speed = speed;
			RotateWheels();
			delta_x = MyInput.instance.h * Time.deltaTime * handling_factor;

			// A step that would leave the band |x| < 5 is dropped whole, not clamped.
			if(Mathf.Abs(car_pos.x + delta_x) < 5)
			{
				car_pos.x += delta_x;
			}
			if(GameCore.instance.gamestate == "running")
			{
				transform.localPosition = car_pos;

				if(MyInput.instance.v > 0)
				{
					// Speed steps are per frame and are not scaled by deltaTime.
					if(speed < max_speed){ speed += acceleration_factor; }
				}
			
				if(MyInput.instance.v == 0)
				{
					if(speed > normal_speed){ speed -= acceleration_factor; }
					if(speed < normal_speed){ speed += acceleration_factor; }
				}

				if(MyInput.instance.v < 0)
				{
					if(speed > min_speed){ speed  -= braking_factor; }
				}
			}
		
			if(GameCore.instance.gamestate == "crashed")
			{
				is_obstacle = true;
			}

			if(GameCore.instance.gamestate == "finished")
			{
				is_obstacle = true;
			}

			// Example: speed rising from 30 to 40 in one frame pitches the car -30 degrees.
			tiltx = -(speed - prev_speed)*3;//depends on deceleration/acceleration, not time!
			transform.localRotation = Quaternion.Euler(tiltx, 0, delta_x*30);
			prev_speed = speed;
		}else{
			// Moving back at half the road speed leaves it advancing along the road at half speed,
			// so the player overtakes it; below world z -40 it is removed.
			speed = FindObjectOfType<RoadSegment>().speed/2;
			transform.Translate(0, 0, -speed * Time.deltaTime);
			if(transform.position.z < -40)
			{
				Destroy(gameObject);
			}
			RotateWheels();
		}
	}

	void RotateWheels()
	{
		foreach(Transform t in wheels)
		{
			t.Rotate(new Vector3(-100 * speed * Time.deltaTime, 0, 0));
		}
	}
}
