/*
 * Tests the game through the player. Each test builds a scene with Player.Start, runs frames with
 * Player.Run, Engine.Frame or Until, and checks what the scripts left in the scene, in
 * PlayerPrefs.txt and on standard output. The engine, input, preferences, Application.platform and
 * GameCore.instance are static and shared by all tests. For that reason the Start helper resets
 * the preferences, the platform and the error count before each scene. Output captures what a step
 * prints, while Steer and Shown read back steering and labels. Frame counts rely on Time.deltaTime
 * being 1/60, so 60 frames make one second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
	/// <summary>
	/// Each pref is split at '=', and only the part up to a second '=' is kept as the value.
	/// DeleteAll clears memory only, so the file holds the last saved prefs until a script saves
	/// again.
	/// </summary>
	static void Start(string scene, params string[] prefs)
	{
		PlayerPrefs.DeleteAll();
		foreach(string p in prefs){ PlayerPrefs.SetString(p.Split('=')[0], p.Split('=')[1]); }
		Application.platform = RuntimePlatform.LinuxPlayer;
		Engine.errors = 0;
		Player.Start(scene);
	}

	/// <summary>
	/// Console.Out is put back in finally, so a step that throws still leaves later output on the
	/// console.
	/// </summary>
	static string Output(Action run)
	{
		TextWriter before = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try{ run(); }finally{ Console.SetOut(before); }
		return output.ToString();
	}

	/// <summary>
	/// done is checked before each frame, so no frame runs if it already holds; after 10000 frames
	/// the assertion fails the test.
	/// </summary>
	static void Until(Func<bool> done)
	{
		for(int i = 0; !done(); i++)
		{
			Assert.True(i < 10000);
			Engine.Frame();
		}
	}

	/// <summary>
	/// Axis and tilt are given opposite signs, so the sign of the x change over 10 frames shows
	/// which one the car followed: Steer(-1, 1) &gt; 0 means tilt.
	/// </summary>
	static float Steer(float axis, float tilt)
	{
		Input.axes["Horizontal"] = axis;
		Input.acceleration = new Vector3(tilt, 0, 0);
		float x = GameCore.instance.car.transform.localPosition.x;
		for(int i = 0; i < 10; i++){ Engine.Frame(); }
		return GameCore.instance.car.transform.localPosition.x - x;
	}

	static string Shown(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	[Fact]
	public void Launch_loads_title_and_asks_the_popup_on_Android_only()
	{
		// Player.Start here, unlike the Start helper, keeps the Android platform just set.
		Assert.DoesNotContain("popup", Output(() => Start("launch")));
		Assert.Equal("title", Application.loadedLevelName);
		Application.platform = RuntimePlatform.Android;
		Assert.Contains("appnext: popup APPNEXT_LAUNCH_PLACEMENT_ID", Output(() => Player.Start("launch")));
	}

	[Fact]
	public void Route_ends_once_the_distance_reaches_its_length()
	{
		Start("drive", "steering=arrows", "level=Rennes:Nantes");
		Player.Run("60 -1 1");
		// The 60 frames first bring the car up to speed. The distance is then moved forward so
		// that the next 10 frames finish the route.
		EndlessCore.instance.distance = 106900;
		Player.Run("10 0 1");
		Assert.Equal("finished", GameCore.instance.gamestate);
		Assert.Equal("well done!\nwelcome to\nNantes", Shown("txt_message_end"));
		Assert.True(GameCore.instance.car.GetComponent<EndlessCarController>().is_obstacle);
		Assert.Contains("car_at=Nantes", File.ReadAllText("PlayerPrefs.txt"));
		Assert.Contains("money=" + GameCore.instance.money, File.ReadAllText("PlayerPrefs.txt"));
	}

	[Fact]
	public void Checkpoint_type_keeps_its_objects_and_freedrive_hides_them_and_plays_on()
	{
		Start("drive");
		Assert.All(new[]{ "Checkpoint", "arrow", "txt_time", "txt_message" }, n => Assert.NotNull(GameObject.Find(n)));
		Start("drive", "gametype=freedrive");
		Assert.All(new[]{ "Checkpoint", "arrow", "txt_time", "txt_message" }, n => Assert.Null(GameObject.Find(n)));
		Player.Run("600 -1 1");
		// A canister copied onto the car overlaps it on the next frame, which triggers the pickup.
		GameObject canister = (GameObject)Object.Instantiate(EndlessCore.instance.fuel_object, GameCore.instance.car.transform.position, Quaternion.identity);
		Assert.Contains("sound: snd_fuel", Output(() => Player.Run("2 -1 1")));
		Assert.False(canister);
		Assert.True(Object.FindObjectOfType<Fuel>().fuel > 0.999f);
		Assert.Equal(0, Engine.errors);
	}

	[Fact]
	public void Menu_ads_hide_more_games_everywhere_and_show_the_popup_on_Android_only()
	{
		// ShowPopup is sent to the scripts on the ads object, as a button press would send it.
		string shown = Output(() => { Start("title"); Player.Run("ads ShowPopup"); });
		Assert.Contains("appnext: hide more games", shown);
		Assert.DoesNotContain("popup", shown);
		Application.platform = RuntimePlatform.Android;
		shown = Output(() => { Player.Start("title"); Player.Run("ads ShowPopup"); });
		Assert.Contains("appnext: hide more games", shown);
		Assert.Contains("appnext: popup APPNEXT_SCENE_PLACEMENT_ID", shown);
	}

	[Fact]
	public void Showroom_turns_the_car_about_Y_and_its_wheel_about_X()
	{
		Start("title");
		// Start already ran one frame, so with these 59 the display has turned for 60 frames, one
		// second. The 20 degrees mean 20 per second, and the wheel's 10 degrees mean 10 per
		// second.
		Player.Run("59 0 0");
		Assert.InRange(GameObject.Find("display").transform.eulerAngles.y, 19.9f, 20.1f);
		Assert.InRange(GameObject.Find("wheel").transform.localRotation.eulerAngles.x, 9.9f, 10.1f);
	}

	[Fact]
	public void Buying_a_car_saves_its_flag_for_the_next_scene()
	{
		Start("title");
		Assert.Equal(0, Object.FindObjectOfType<CarInfo>().bought);
		Player.Run("display Buy");
		Assert.Contains("roadster_bought=1", File.ReadAllText("PlayerPrefs.txt"));
		// The reload keeps the preferences, so the new CarInfo reads the bought flag back.
		Player.Start("title");
		Assert.Equal(1, Object.FindObjectOfType<CarInfo>().bought);
	}

	[Fact]
	public void Driving_scene_reads_car_money_and_level_with_the_route_in_either_direction()
	{
		// car=1 picks the second prefab in cars, the van.
		Start("drive", "car=1", "money=500", "level=Orleans:Angers");
		Assert.Equal(500, GameCore.instance.money);
		Assert.Equal(133000, Object.FindObjectOfType<RoadSegment>().total_distance_m);
		Assert.Equal("van", GameCore.instance.car.GetComponent<CarInfo>().brand);
		Assert.Equal("Car", GameCore.instance.car.transform.parent.gameObject.name);
		Assert.Null(GameObject.Find("grp_end"));
	}

	[Fact]
	public void Driving_scene_falls_back_to_Brest_Rennes_the_first_car_and_2000_credits()
	{
		Start("drive");
		Assert.Equal(2000, GameCore.instance.money);
		Assert.Equal(238000, Object.FindObjectOfType<RoadSegment>().total_distance_m);
		Assert.Equal("Rennes", Object.FindObjectOfType<RoadSegment>().to_city);
		Assert.Equal("roadster", GameCore.instance.car.GetComponent<CarInfo>().brand);
	}

	[Fact]
	public void Steering_modes_show_their_controls_and_steer_by_tilt_or_axis()
	{
		Start("drive");
		// With no steering pref, the buttons and the wheel are hidden and the car follows the
		// tilt.
		Assert.All(new[]{ "btn_left", "btn_right", "img_wheel" }, n => Assert.Null(GameObject.Find(n)));
		Assert.True(Steer(-1, 1) > 0);
		Start("drive", "steering=wheel");
		Assert.All(new[]{ "btn_left", "btn_right" }, n => Assert.Null(GameObject.Find(n)));
		Assert.True(Steer(-1, 1) < 0);
		// MyInput turns img_wheel to -h * 90 about z, so h = -1 gives 90 degrees.
		Assert.InRange(GameObject.Find("img_wheel").transform.localRotation.eulerAngles.z, 89.9f, 90.1f);
		Start("drive", "steering=arrows");
		Assert.Null(GameObject.Find("img_wheel"));
		Assert.NotNull(GameObject.Find("btn_left"));
		Assert.True(Steer(-1, 1) < 0);
	}

	[Fact]
	public void Driving_steps_the_speed_shows_it_and_keeps_the_car_within_5_of_the_centre()
	{
		Start("drive", "steering=arrows");
		RoadSegment road = Object.FindObjectOfType<RoadSegment>();
		Player.Run("10 0 1");
		// At pedal 1, 10 frames reach the roadster's max_speed of 100, shown as 100 * 3.6 = 360
		// km/h.
		Assert.Equal(100, road.speed);
		Assert.Equal("360 km/h", Shown("txt_speed"));
		// The shown metres are the distance less 100 / 60 * 10, about 16.7, rounded.
		Assert.Equal(Mathf.RoundToInt(EndlessCore.instance.distance - 100 / 60f * 10) + " m", Shown("txt_distance"));
		Player.Run("10 0 -1");
		Assert.Equal(20, road.speed);
		Player.Run("10 0 0");
		Assert.Equal(30, road.speed);
		Player.Run("60 1 0");
		// One second of full right steer leaves the car between 4.8 and 5 on x, with a roll of
		// about 5 degrees.
		Assert.InRange(GameCore.instance.car.transform.localPosition.x, 4.8f, 5f);
		Assert.InRange(GameCore.instance.car.transform.localRotation.eulerAngles.z, 4.9f, 5.1f);
	}

	[Fact]
	public void Road_recycles_its_first_piece_and_puts_the_special_piece_past_its_mark()
	{
		Start("drive");
		RoadSegment road = Object.FindObjectOfType<RoadSegment>();
		GameObject[] before = (GameObject[])road.road.Clone();
		// Runs until slot 0 holds another piece, that is, until the road recycles once.
		Until(() => road.road[0] != before[0]);
		Assert.False(before[0]);
		Assert.Equal(before.Skip(1), road.road.Take(5));
		Assert.Equal("segment_b(Clone)", road.road[5].name);
		Assert.Equal(road.positions[5].transform.position, road.road[5].transform.position);
		// 3001 passes the 3000 mark that Player.Drive sets for the bridge, so the piece recycled
		// after the current last one is a bridge copy.
		EndlessCore.instance.distance = 3001;
		GameObject last = road.road[5];
		Until(() => road.road[4] == last);
		Assert.Equal("bridge(Clone)", road.road[5].name);
	}

	[Fact]
	public void Credits_come_from_distance_and_double_near_top_speed()
	{
		Start("drive", "steering=arrows");
		Player.Run("10 0 1");
		float money = GameCore.instance.moneyf;
		Player.Run("60 0 1");
		// One second near top speed earns 20 credits with the doubling. After coasting, 30 frames
		// are half a second and earn about 1.5.
		Assert.InRange(GameCore.instance.moneyf - money, 19.95f, 20.05f);
		Assert.Equal("hi speed x2", Shown("txt_bonus_hispeed"));
		Player.Run("10 0 0");
		money = GameCore.instance.moneyf;
		Player.Run("30 0 0");
		Assert.InRange(GameCore.instance.moneyf - money, 1.45f, 1.55f);
		Assert.Equal("", Shown("txt_bonus_hispeed"));
	}

	[Fact]
	public void Fuel_drains_with_speed_and_consumption_and_an_empty_tank_ends_the_run()
	{
		Start("drive", "car=1", "steering=arrows");
		Fuel gauge = Object.FindObjectOfType<Fuel>();
		Player.Run("60 -1 1");
		float fuel = gauge.fuel;
		Player.Run("60 -1 1");
		// The van (car=1) at full pedal loses about 0.035 of the tank per second. The gauge moves
		// left by the empty share of its 200 width.
		Assert.InRange(fuel - gauge.fuel, 0.0350f, 0.0361f);
		Assert.Equal(-(1 - gauge.fuel) * 200, gauge.transform.localPosition.x, 3);
		Until(() => GameCore.instance.gamestate == "out of fuel");
		Assert.Equal("out of fuel", Shown("txt_message_end"));
		Assert.True(GameCore.instance.car.GetComponent<EndlessCarController>().is_obstacle);
		Assert.Contains("money=" + GameCore.instance.money, File.ReadAllText("PlayerPrefs.txt"));
	}

	[Fact]
	public void Spawning_brings_traffic_in_three_lanes_at_its_interval_then_coins_canisters_and_a_sign()
	{
		Start("drive", "steering=arrows");
		Player.Run("60 -1 1");
		var traffic = new List<GameObject>();
		var spawned_at = new List<float>();
		GameObject coin = null, canister = null, sign = null;
		Until(() =>
		{
			// Each newly seen Opponent is recorded with the distance at the frame it appeared,
			// until a sign copy is found.
			foreach(GameObject o in GameObject.FindGameObjectsWithTag("Opponent").Where(o => !traffic.Contains(o)))
			{
				traffic.Add(o);
				spawned_at.Add(EndlessCore.instance.distance);
			}
			coin = coin ?? GameObject.FindGameObjectWithTag("Coin");
			canister = canister ?? GameObject.FindGameObjectWithTag("Canister");
			sign = GameObject.Find("sign(Clone)");
			return sign;
		});
		Assert.All(traffic, o => Assert.False(o.GetComponent<CollisionCar>().enabled));
		Assert.All(traffic, o => Assert.InRange(o.transform.position.x, -3, 3));
		Assert.Contains(traffic, o => o.transform.position.x < -1);
		Assert.Contains(traffic, o => o.transform.position.x > 1);
		// Each pair of consecutive traffic spawns must lie between 1000 and 1017 apart in
		// distance.
		Assert.All(spawned_at.Skip(1).Zip(spawned_at, (b, a) => b - a), d => Assert.InRange(d, 1000, 1017));
		Assert.NotNull(coin);
		Assert.Equal(1.5f, canister.transform.localScale.x);
		// The sign shows the destination and the kilometres left on the 238000 route, rounded: at
		// a distance of 100000 it would read "Rennes 138".
		Assert.Equal("Rennes " + Mathf.RoundToInt((238000 - EndlessCore.instance.distance) / 1000), sign.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void Pickups_pay_a_coin_and_fill_the_tank_and_traffic_collects_nothing()
	{
		Start("drive", "steering=arrows");
		Player.Run("60 -1 1");
		float money = GameCore.instance.moneyf;
		Object coin = Object.Instantiate(EndlessCore.instance.coins_object, GameCore.instance.car.transform.position, Quaternion.identity);
		Assert.Contains("sound: snd_coin", Output(() => Engine.Frame()));
		Assert.False(coin);
		// The coin pays 5, and the allowance up to 5.5 covers the credits earned by distance in
		// the same frame.
		Assert.InRange(GameCore.instance.moneyf - money, 5, 5.5f);
		Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "+5 Cr");
		Object canister = Object.Instantiate(EndlessCore.instance.fuel_object, GameCore.instance.car.transform.position, Quaternion.identity);
		Assert.Contains("sound: snd_fuel", Output(() => Player.Run("2 -1 1")));
		Assert.False(canister);
		Assert.Equal("tank full", Shown("txt_message"));
		Assert.True(Object.FindObjectOfType<Fuel>().fuel > 0.999f);
		Until(() => GameObject.FindGameObjectWithTag("Opponent"));
		// A coin placed on traffic must still exist two frames later, so only the car collects
		// pickups.
		coin = Object.Instantiate(EndlessCore.instance.coins_object, GameObject.FindGameObjectWithTag("Opponent").transform.position, Quaternion.identity);
		Player.Run("2 -1 1");
		Assert.True(coin);
	}

	[Fact]
	public void Touching_traffic_crashes_and_the_car_drifts_back_and_goes()
	{
		Start("drive", "steering=arrows");
		Player.Run("1 0 1");
		Assert.Contains("sound: snd_crash", Output(() => Until(() => GameCore.instance.gamestate == "crashed")));
		Assert.Equal("crashed", Shown("txt_message_end"));
		Assert.Contains("money=" + GameCore.instance.money, File.ReadAllText("PlayerPrefs.txt"));
		GameObject car = GameCore.instance.car;
		float z = 0;
		Until(() => { if(car){ z = car.transform.position.z; } return !car; });
		// The car's last z before it is destroyed lies between -40 and -39, so it drifted back
		// about 40 before going.
		Assert.InRange(z, -40, -39);
	}

	[Fact]
	public void Traffic_leaving_the_side_box_pays_a_near_miss()
	{
		Start("drive", "steering=arrows");
		Player.Run("60 -1 1");
		float money = GameCore.instance.moneyf;
		string shown = Output(() => Until(() =>
		{
			// money is reset every frame, so this waits for a single frame that pays 50 or more.
			bool paid = GameCore.instance.moneyf - money >= 50;
			money = GameCore.instance.moneyf;
			return paid;
		}));
		Assert.Contains("sound: snd_close", shown);
		Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "near miss +50 Cr");
	}

	[Fact]
	public void Checkpoint_pays_sets_the_timer_moves_and_spins_and_the_arrow_points_at_it()
	{
		Start("drive", "steering=arrows");
		float money = GameCore.instance.moneyf;
		// Thirty frames steering left with no pedal bring the car to the checkpoint box at x -4.
		// It pays about 100 and leaves the timer between 119 and 120.
		Player.Run("30 -1 0");
		Assert.InRange(GameCore.instance.moneyf - money, 100, 102);
		Assert.Equal("Checkpoint reached! +$100", Shown("txt_message"));
		Assert.InRange(GameCore.instance.timer, 119, 120);
		Transform checkpoint = GameObject.Find("Checkpoint").transform;
		Assert.Equal(4, Math.Abs(checkpoint.position.x));
		Assert.InRange(checkpoint.eulerAngles.y, 30, 32);
		Vector3 to = checkpoint.position - GameObject.Find("arrow").transform.position;
		Vector3 pointing = GameObject.Find("arrow").transform.rotation * new Vector3(0, 0, 1);
		Assert.Equal(0, pointing.y, 3);
		// The arrow's forward direction is level, and its cross product with the way to the
		// checkpoint is zero on y, so the two are parallel in the XZ plane.
		Assert.Equal(0, pointing.x * to.z - pointing.z * to.x, 3);
	}

	[Fact]
	public void Messages_fade_over_their_seconds_and_a_floating_message_rises_and_goes()
	{
		Start("drive");
		Text text = GameObject.Find("txt_message").GetComponent<Text>();
		GameCore.instance.SetMessage("hello", 2);
		Assert.Equal(1, text.color.a);
		Player.Run("60 0 0");
		// SetMessage runs over 2 seconds: after one second the alpha is about half, and after 121
		// frames it is 0.
		Assert.InRange(text.color.a, 0.45f, 0.55f);
		Player.Run("61 0 0");
		Assert.InRange(text.color.a, 0, 0.01f);
		GameCore.instance.FloatingMessage("up", 500);
		GameObject floating = GameObject.Find("floating_message(Clone)");
		Player.Run("12 0 0");
		Assert.Equal(-100, floating.GetComponent<RectTransform>().anchoredPosition.y, 2);
		Player.Run("20 0 0");
		Assert.False(floating);
	}

	[Fact]
	public void Car_sound_follows_speed_and_sideways_step()
	{
		Start("drive", "steering=arrows");
		CarAudioContoller audio = GameCore.instance.car.GetComponent<CarAudioContoller>();
		Player.Run("10 0 1");
		// Pitch fits speed / 50: 100 gives 2, and 20 gives 0.4.
		Assert.Equal(2, audio.engine.pitch, 3);
		Player.Run("10 0 -1");
		Assert.Equal(0.4f, audio.engine.pitch, 3);
		Player.Run("1 1 -1");
		// One frame at full steer gives a skid volume of 0.5, and a frame with no steer gives 0.
		Assert.Equal(0.5f, audio.skid.volume, 3);
		Player.Run("1 0 -1");
		Assert.Equal(0, audio.skid.volume);
	}

	[Fact]
	public void GameCore_penalty_stops_at_0_reward_saves_and_reposition_levels_the_car()
	{
		Start("drive", "money=300");
		GameCore.instance.ApplyPenalty();
		Player.Run("1 0 0");
		// Each penalty takes 200: 300 becomes 100, and from 100 it stops at 0 rather than going to
		// -100.
		Assert.Equal(100, GameCore.instance.money);
		Assert.Equal("Time out! -$200", Shown("txt_message"));
		GameCore.instance.ApplyPenalty();
		Assert.Equal(0, GameCore.instance.money);
		GameCore.instance.ApplyReward("bonus", 300);
		Assert.Equal(300, GameCore.instance.money);
		Assert.Contains("money=300", File.ReadAllText("PlayerPrefs.txt"));
		Assert.Equal(120, GameCore.instance.timer);
		Assert.Equal("bonus + 300 Cr", Shown("txt_message_center"));
		GameCore.instance.car.transform.rotation = Quaternion.Euler(10, 30, 5);
		GameCore.instance.RepositionCar();
		Assert.InRange(GameCore.instance.car.transform.eulerAngles.y, 29.9f, 30.1f);
		// After RepositionCar the yaw of 30 stays while pitch and roll are gone, so the car's up
		// vector has y 1.
		Assert.Equal(1, (GameCore.instance.car.transform.rotation * new Vector3(0, 1, 0)).y, 3);
	}
}
