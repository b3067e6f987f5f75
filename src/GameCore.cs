/*
 * Holds the shared game state as a singleton: money, the gamestate string other scripts read and
 * set, and a countdown timer. Awake restores the car index, money, steering and game type from
 * PlayerPrefs. Start hides HUD objects the chosen mode or steering does not use and switches
 * MyInput's input source. Each frame it redraws money and fades the two message texts. Other
 * scripts pay or charge through the Apply methods and CheckpointReached, which keep money and its
 * fractional twin moneyf in step.
 */
using UnityEngine;

public class GameCore : MonoBehaviour {
	public GameObject[] cars;
	public Transform[] spawn_points;
	public float timer;
	public static GameCore instance;
	float color_timer;
	float color_timer_center;
	float msg_time;
	float msg_time_center;
	public float moneyf;
	public Color clr_set; 
	public Color clr_transparent;
	bool penalty;
	string game_type = "checkpoint";//one of: "freedrive", "checkpoint"
	string steering_type = "arrows";//one of: "arrows", "wheel", "tilt"
	public int money = 2000;
	public string gamestate = "running";
	public int car_i;
	int spawn_i;
	public GameObject car;
	public GameObject floating_message;
	GameObject txt_message;
	GameObject txt_message_center;

	void Awake()
	{
		instance = this;
		// Defaults are car 0, 2000 money, tilt steering and checkpoint mode.
		car_i = (PlayerPrefs.HasKey("car")) ? PlayerPrefs.GetInt("car") : 0; 
		money = (PlayerPrefs.HasKey("money")) ? PlayerPrefs.GetInt("money") : 2000; 
		steering_type = (PlayerPrefs.HasKey("steering")) ? PlayerPrefs.GetString("steering") : "tilt"; 
		game_type = (PlayerPrefs.HasKey("gametype")) ? PlayerPrefs.GetString("gametype") : "checkpoint"; 
		moneyf = money;
		// Kept before Start may hide them, as EndlessCore keeps grp_end.
		txt_message = GameObject.Find("txt_message");
		txt_message_center = GameObject.Find("txt_message_center");
	}

	// Use this for initialization
	void Start () 
	{
		if(game_type == "checkpoint")
		{
		}

		if(game_type == "freedrive")
		{
			// These objects must be active when Start runs, as GameObject.Find cannot see inactive
			// objects.
			GameObject.Find("txt_time").SetActive(false);
			GameObject.Find("img_coin").SetActive(false);
			GameObject.Find("txt_message").SetActive(false);
			GameObject.Find("txt_message_center").SetActive(false);
			GameObject.Find("Checkpoint").SetActive(false);
			GameObject.Find("arrow").SetActive(false);
		}

		if(steering_type == "arrows")
		{
			GameObject.Find("img_wheel").SetActive(false);
		}

		if(steering_type == "tilt")
		{
			GameObject.Find("btn_right").SetActive(false);
			GameObject.Find("btn_left").SetActive(false);
			GameObject.Find("img_wheel").SetActive(false);
			MyInput.instance.use_accelerometer = true;
		}

		if(steering_type == "wheel")
		{
			GameObject.Find("btn_right").SetActive(false);
			GameObject.Find("btn_left").SetActive(false);
			GameObject.Find("img_wheel").SetActive(true);
			MyInput.instance.use_wheel = true;
		}
	}

	// Update is called once per frame
	void Update () 
	{ 
		GameObject.Find("txt_money").GetComponent<UnityEngine.UI.Text>().text = money.ToString() + " Cr";
		// Colour fades with the time left: a message set for 5 s is halfway between clr_set and
		// clr_transparent after 2.5 s.
		txt_message.GetComponent<UnityEngine.UI.Text>().color = Color.Lerp(clr_transparent, clr_set, color_timer/msg_time);
		txt_message_center.GetComponent<UnityEngine.UI.Text>().color = Color.Lerp(clr_transparent, clr_set, color_timer_center/msg_time_center);

		Timer();
	}

	void Timer()
	{
		// All three counters run down by frame time and clamp at 0.
		if(timer > 0)
		{
			timer -= Time.deltaTime;
		}else{
			timer = 0;
		}

		if(color_timer > 0)
		{
			color_timer -= Time.deltaTime;
		}else{
			color_timer = 0;
		}

		if(color_timer_center > 0)
		{
			color_timer_center -= Time.deltaTime;
		}else{
			color_timer_center = 0;
		}
	}

	public void SetTime(float set_time)
	{
		timer = set_time;
	}

	public void SetMessage(string message, int t)
	{
		txt_message.GetComponent<UnityEngine.UI.Text>().text = message;
		txt_message.GetComponent<UnityEngine.UI.Text>().color = clr_set;
		// t is both the starting value and the full length of the fade.
		color_timer = t;
		msg_time = t;
	}

	public void SetMessageCenter(string message, int t)
	{
		txt_message_center.GetComponent<UnityEngine.UI.Text>().text = message;
		txt_message_center.GetComponent<UnityEngine.UI.Text>().color = clr_set;
		color_timer_center = t;
		msg_time_center = t;
	}	

	public void FloatingMessage(string message, float spd)
	{
		GameObject go = (GameObject)Instantiate(floating_message, Vector3.zero, Quaternion.Euler(0, 0, 0));
		go.transform.SetParent(GameObject.Find("Canvas").transform);
		go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		// Starts 200 units below the anchor; FadingMsg moves it up at spd and destroys it once y
		// passes 0.
		go.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -200, 1);
		go.GetComponent<UnityEngine.UI.Text>().text = message;
		go.GetComponent<FadingMsg>().movement = new Vector2(0, spd);
	}

	public void ApplyPenalty()
	{

		penalty = true;
		money -= 200;
		// Money never goes below 0. moneyf is resynced so the next ApplyRewardMeters does not
		// restore the deducted sum.
		if(money < 0){ money = 0; }
		moneyf = money;
		SetMessage("Time out! -$200", 5);
	}

	public void ApplyReward(string msg, int reward)
	{		
		penalty = false;
		// Rewards restart the 120 s timer, as checkpoints do.
		SetTime(120);
		moneyf += reward;
		money += reward;
		PlayerPrefs.SetInt("money", money);
		PlayerPrefs.Save();
		SetMessageCenter(msg + " + " + reward.ToString() + " Cr", 5);
	}

	public void ApplyRewardMeters(float reward)
	{		
		moneyf += reward;
		// Fractions build up in moneyf and money shows the rounded total; e.g. 0.05 per frame
		// raises money by 1 about every 20 frames. Any direct change to money must also update
		// moneyf, or the next call here overwrites it.
		money = Mathf.RoundToInt(moneyf);
	}

	public void CheckpointReached()
	{		
		penalty = false;
		SetTime(120);
		moneyf += 100;
		money += 100;
		PlayerPrefs.SetInt("money", money);
		PlayerPrefs.Save();
		SetMessage("Checkpoint reached! +$100", 5);
	}

	public void RepositionCar()
	{
		// Keeps only the heading, clearing pitch and roll.
		car.transform.rotation = Quaternion.Euler(0, car.transform.eulerAngles.y, 0);
	}
}
