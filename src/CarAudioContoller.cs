using UnityEngine;

public class CarAudioContoller : MonoBehaviour {
	public AudioSource engine;
	public AudioSource skid;
	private EndlessCarController car;

	// Use this for initialization
	void Start () 
	{
		car = GetComponent<EndlessCarController>();
		engine.Play();
		skid.Play();
		skid.volume = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Pitch runs from 0 at standstill to 2 at max speed; half of max speed gives 1.
		engine.pitch = Mathf.Lerp(0, 2f, car.speed/car.max_speed);
		// Skid loudness follows this frame's sideways step; volume is limited to 0..1.
		skid.volume = Mathf.Abs(car.delta_x*3f);
	}

	public void Crash()
	{
	}
}
