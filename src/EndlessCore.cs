/*
 * Runs one road trip between two cities. Start reads the saved "From:To" level, looks up its
 * length in routes, spawns the chosen car from GameCore under the "Car" object and caches values.
 * While GameCore's state is "running", each frame advances the distance, pays money and burns
 * fuel. Distance counters spawn obstacles, coins, fuel cans and signs along the way. The trip ends
 * in RouteFinished, CarCrash (called from the car's CollisionCar) or OutOfFuel; each shows grp_end
 * and saves money to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlessCore : MonoBehaviour {
	public static EndlessCore instance;
	public GameObject[] obstacles;
	public GameObject coins_object;
	public GameObject fuel_object;
	public GameObject[] levels;
	public float distance;
	float sub_distance;
	float sub_distance_coins;
	float sub_distance_fuel;
	float sub_distance_sign;
	GameObject grp_end;
	float car_vmax;
	float total_distance_m;
	float speed;
	private bool finished;
	float f_consumption;
	float fuel_litres = 45;
	public int spawn_every_m = 36;
	public int spawn_coins_every_m = 200;
	public int spawn_fuel_every_m = 10000;
	public int spawn_sign_every_m = 20000;
	public float zoom_factor = 10;
	public float fuel_capacity = 45;
	public GameObject sign_object;
	string from_c;
	string to_c;
	string current_level = "brest:rennes";
	/// <summary>
	/// Flat list of pairs: each even index holds "A:B" and the next odd index holds that road's
	/// length in km.
	/// </summary>
	string[] routes = new string[]{ //index
		"Brest:Rennes","238",//0, 1
		"Rennes:Caen","184",//2, 3
		"Rennes:Le Mans","153",//4, 5
		"Orleans:Le Mans", "161",//6, 7
		"Rennes:Nantes","107",//8,9
		"Caen:Le Havre", "95",//10, 11
		"Le Havre:Rouen","90",//12, 13
		"Rouen:Amiens","120",//14,15
		"Amiens:Reims","172",//16, 17
		"Reims:Paris","143",//18, 19
		"Reims:Dijon","286",//20, 21
		"Reims:Nancy","195",//22, 23
		"Nancy:Dijon","217",//24, 25
		"Dijon:Lyon","195",//26, 27
		"Dijon:Orleans","315",//28, 29
		"Angers:Orleans","222",//30, 31
		"Angers:Bordeaux","398",//32, 33
		"Nantes:Bordeaux","347", //34 35
		"Bordeaux:Toulouse","245", //36 37
		"Montpellier:Toulouse","245",//38, 39
		"Montpellier:Grenoble","297",//40, 41
		"Montpellier:Marseille","171",//42, 43
		"Marseille:Grenoble","273",//44, 45
		"Lyon:Grenoble","112",//46,47
		"Lyon:Clermont - Ferrand","164",//48, 49
		"Clermont - Ferrand:Toulouse","376",//50, 51
		"Clermont - Ferrand:Orleans","299", //52, 53
		"Paris:Reims","143",//54, 55
		"Paris:Le Mans","209",//56, 57
		"Angers:Orleans","133"
	};

	// Use this for initialization
	void Start () 
	{
		// Set in Start, not Awake; it relies on GameCore.instance, which GameCore sets in Awake.
		instance = this;

		// The saved level must contain a colon, since index 1 of the split is read.
		current_level = (PlayerPrefs.HasKey("level")) ? PlayerPrefs.GetString("level") : "Brest:Rennes";
		from_c = current_level.Split(':')[0];
		to_c = current_level.Split(':')[1];

		FindObjectOfType<RoadSegment>().from_city = current_level.Split(':')[0];
		FindObjectOfType<RoadSegment>().to_city = current_level.Split(':')[1];

		// Either direction matches and the loop never breaks, so for a pair listed twice the later
		// entry wins. For example, "Brest:Rennes" gives 238 * 1000 = 238000 m. With no match,
		// total_distance_m keeps the RoadSegment's own value.
		for(int i = 0; i < routes.Length; i++)
		{
			if(routes[i] == (from_c + ":" + to_c) || routes[i] == (to_c + ":" + from_c)) 
			{
				FindObjectOfType<RoadSegment>().total_distance_m = int.Parse(routes[i+1])*1000;
			}
		}

		// The car prefab at car_i is placed at the "Car" object and parented to it with zero local
		// position, so it follows that anchor.
		GameCore.instance.car = (GameObject)Instantiate(GameCore.instance.cars[GameCore.instance.car_i], GameObject.Find("Car").transform.position, GameObject.Find("Car").transform.rotation);
		GameCore.instance.car.transform.parent = GameObject.Find("Car").transform;
		GameCore.instance.car.transform.localPosition = Vector3.zero;
		//max speed of the car speed
		car_vmax = GameCore.instance.car.GetComponent<EndlessCarController>().max_speed;
		total_distance_m = FindObjectOfType<RoadSegment>().total_distance_m;
		// Found while still active, because GameObject.Find skips inactive objects; the end
		// methods reuse this reference.
		grp_end = GameObject.Find("grp_end");
		grp_end.SetActive(false);
		GameObject.Find("txt_route").GetComponent<Text>().text = string.Empty;
		f_consumption = GameCore.instance.car.GetComponent<EndlessCarController>().fuel_consumption;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The speed field caches the road speed for CalculatePoints.
		speed = FindObjectOfType<RoadSegment>().speed;
		GameObject.Find("txt_distance").GetComponent<Text>().text = Mathf.RoundToInt(distance).ToString() + " m";
		// Road speed is treated as m/s: 30 shows as 108 km/h.
		GameObject.Find("txt_speed").GetComponent<Text>().text = Mathf.RoundToInt(FindObjectOfType<RoadSegment>().speed * 3.6f).ToString() + " km/h";

		if(GameCore.instance.gamestate == "running")
		{
			CalculateDistance();
			CalculatePoints();
			CalculateFuel();
			// The route ends once, when the distance reaches its length.
			if(!finished && distance >= total_distance_m){ RouteFinished(); }
		}

		// Checked in every state. Resetting to 0 lets this run only once, and OutOfFuel then
		// replaces "crashed" with "out of fuel".
		if(fuel_litres < 0)
		{

			GameCore.instance.gamestate = "crashed";
			fuel_litres = 0;
			OutOfFuel();
		}
	}

	void CalculateFuel()
	{
		float speed = FindObjectOfType<RoadSegment>().speed;
		if(fuel_litres > 0){
		// This reduces to the distance added this frame times f_consumption / 1000, so each 1000 m
		// of counted distance burns f_consumption litres. The drain can overshoot below zero,
		// which is what Update checks for.
		fuel_litres -= speed * Time.deltaTime * (f_consumption * zoom_factor *100)/100000;
		}
		// Passes a 0 to 1 tank fraction to the Fuel bar, which slides left by (1 - fuel) of its
		// width.
		GameObject.Find("img_fuel").GetComponent<Fuel>().fuel = fuel_litres/fuel_capacity;
	}

	void CalculatePoints()
	{
		// The bonus band is the top 2 percent: with car_vmax 100 it starts at speed 98. Pay is 0.1
		// or 0.2 Cr per unit of road speed per second, e.g. 3 Cr per second at speed 30.
		if(FindObjectOfType<RoadSegment>().speed >= 0.98f * car_vmax)
		{
			GameObject.Find("txt_bonus_hispeed").GetComponent<Text>().text = "hi speed x2";
			GameCore.instance.ApplyRewardMeters(speed * Time.deltaTime * 0.2f);
		}else{
			GameObject.Find("txt_bonus_hispeed").GetComponent<Text>().text = string.Empty;
			GameCore.instance.ApplyRewardMeters(speed * Time.deltaTime * 0.1f);
		}
	}

	void CalculateDistance()
	{
		float speed = FindObjectOfType<RoadSegment>().speed;
		// distance is scaled by zoom_factor: speed 30 with zoom 10 counts 300 m per second, so a
		// 238 km route takes about 793 s.
		distance += speed * Time.deltaTime * zoom_factor;
		sub_distance += speed * Time.deltaTime;

		// The obstacle and coin counters use unscaled road units, the fuel and sign counters the
		// zoomed metres. Each resets to 0, dropping any overshoot. At speed 30 and zoom 10, an
		// obstacle comes about every 1.2 s and a fuel can about every 33 s.
		if(sub_distance > spawn_every_m)
		{
			sub_distance = 0;
			SpawnObstacle();
		}

		sub_distance_coins += speed * Time.deltaTime;

		if(sub_distance_coins > spawn_coins_every_m)
		{
			sub_distance_coins = 0;
			SpawnCoins();
		}

		sub_distance_fuel += speed * Time.deltaTime * zoom_factor;

		if(sub_distance_fuel > spawn_fuel_every_m)
		{
			sub_distance_fuel = 0;
			SpawnFuel();
		}

		sub_distance_sign += speed * Time.deltaTime * zoom_factor;
		if(sub_distance_sign > spawn_sign_every_m)
		{
			sub_distance_sign = 0;
			SpawnSign();
		}
	}

	void SpawnObstacle()
	{
		// The lane is one of point0 to point2 (int max exclusive), jittered by up to 1 unit in x
		// and z.
		int n  = Random.Range (0, 3);
		float xo = Random.Range(-1f, 1f);
		float zo = Random.Range(-1f, 1f);
		Vector3 offset = new Vector3(xo, 0, zo);
		GameObject o = (GameObject)Instantiate(obstacles[Random.Range(0, obstacles.Length)], GameObject.Find("point" + n.ToString()).transform.position + offset, Quaternion.Euler(0, 0, 0));
		// is_obstacle makes the clone drift back and destroy itself; the Opponent tag is what the
		// player's CollisionCar and SideCollider check for.
		o.GetComponent<EndlessCarController>().is_obstacle = true;
		o.GetComponent<CollisionCar>().enabled = false;
		o.tag = "Opponent";
	}

	void SpawnCoins()
	{
		int n  = Random.Range (0, 3);
		float xo = Random.Range(-1f, 1f);
		float zo = Random.Range(-1f, 1f);
		Vector3 offset = new Vector3(xo, 0, zo);
		Instantiate(coins_object, GameObject.Find("point" + n.ToString()).transform.position + offset, Quaternion.Euler(0, 0, 0));
	}

	void SpawnFuel()
	{
		int n  = Random.Range (0, 3);
		float xo = Random.Range(-1f, 1f);
		float zo = Random.Range(-1f, 1f);
		Vector3 offset = new Vector3(xo, 0, zo);
		GameObject o = (GameObject)Instantiate(fuel_object, GameObject.Find("point" + n.ToString()).transform.position + offset, Quaternion.Euler(0, 0, 0));
		// Fuel cans are spawned at 1.5 times scale.
		o.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
	}

	void SpawnSign()
	{
		GameObject o = (GameObject)Instantiate(sign_object, GameObject.Find("Spawn").transform.position, Quaternion.Euler(0, 0, 0));
		// Shows the remaining km, rounded: a total of 238000 with distance 38000 reads "Rennes
		// 200" when the destination is Rennes.
		o.GetComponentInChildren<TextMesh>().text = to_c + " " + Mathf.RoundToInt((total_distance_m - distance)/1000).ToString();
	}

	public void RouteFinished()
	{
		// finished stops Update from calling this twice; the destination city is saved under
		// car_at.
		finished = true;
		GameCore.instance.gamestate = "finished";
		grp_end.SetActive(true);
		GameObject.Find("txt_message_end").GetComponent<Text>().text = "well done!\nwelcome to\n" + FindObjectOfType<RoadSegment>().to_city;
		PlayerPrefs.SetString("car_at", FindObjectOfType<RoadSegment>().to_city);
		PlayerPrefs.SetInt("money", GameCore.instance.money);
		PlayerPrefs.Save();
	}

	public void CarCrash()
	{
		// Only the state changes here; the player's EndlessCarController sees "crashed" and
		// switches itself to obstacle mode.
		GameCore.instance.gamestate = "crashed";
		grp_end.SetActive(true);
		GameObject.Find("txt_message_end").GetComponent<Text>().text = "crashed";
		GameObject.Find("snd_crash").audio.Play();
		PlayerPrefs.SetInt("money", GameCore.instance.money);
		PlayerPrefs.Save();
	}

	public void OutOfFuel()
	{
		GameCore.instance.gamestate = "out of fuel";
		grp_end.SetActive(true);
		GameObject.Find("txt_message_end").GetComponent<Text>().text = "out of fuel";
		// Switched to obstacle mode directly, since that controller only reacts to "crashed" and
		// "finished".
		GameCore.instance.car.GetComponent<EndlessCarController>().is_obstacle = true;
		PlayerPrefs.SetInt("money", GameCore.instance.money);
		PlayerPrefs.Save();
	}

	public void Refuel()
	{
		// Refills to full capacity rather than adding a fixed amount.
		fuel_litres = fuel_capacity;
		GameCore.instance.SetMessage("tank full", 5);
		GameObject.Find("snd_fuel").audio.Play();
	}
	
	public void GetCoin()
	{
		// The message rises at 500 per second from y -200 and FadingMsg removes it once y passes
		// 0, so it lasts about 0.4 s.
		GameCore.instance.FloatingMessage("+5 Cr", 500);
		GameCore.instance.ApplyRewardMeters(5);
		GameObject.Find("snd_coin").audio.Play();
	}

	public void CloseTakeover()
	{
		// Called by SideCollider when an Opponent leaves its trigger.
		GameObject.Find("snd_close").audio.Play();
		GameCore.instance.FloatingMessage("near miss +50 Cr", 100);
		GameCore.instance.ApplyRewardMeters(50);
	}
}
