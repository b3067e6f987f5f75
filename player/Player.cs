// The player: the host's part that Unity plays for the game. It builds the scenes in code, plain
// boxes with no art, and runs frames as standard input asks.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
	/// <summary>
	/// Runs the scene named by the first argument, or launch when there is none. It then treats
	/// each line of standard input as one command, printing the state after the start and again
	/// after every line until input ends.
	/// </summary>
	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "launch");
		Show();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			Run(line);
			Show();
		}
	}

	public static void Start(string scene)
	{
		Engine.scenes["launch"] = () => new GameObject("launch").AddComponent<AdsLaunch>();
		Engine.scenes["title"] = Title;
		Engine.scenes["drive"] = Drive;
		Engine.Load(scene);
		// One frame of the scene it lands on: launch loads title at the end of its first.
		string shown;
		// One frame runs for each scene the start passes through, and the loop stops after the
		// first frame that loads nothing. For launch, the first frame ends by loading title, so
		// shown (launch) differs and a second frame runs in title, after which the names match.
		do
		{
			shown = Application.loadedLevelName;
			Engine.Frame();
		}
		while(shown != Application.loadedLevelName);
	}

	// "N H V": N frames with the steer H and the pedal V; "OBJECT Method": a button press.
	public static void Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Only a three-word line whose first word is an integer counts as frames. "display Buy"
		// has two words and goes to the button branch, as does any line whose first word is not a
		// number. With an integer first word, a second or third word that is not a number makes
		// float.Parse throw.
		if(w.Length == 3 && int.TryParse(w[0], out int n))
		{
			float h = float.Parse(w[1], CultureInfo.InvariantCulture);
			Input.axes["Horizontal"] = h;
			Input.axes["Vertical"] = float.Parse(w[2], CultureInfo.InvariantCulture);
			// The steer goes both to the Horizontal axis and to the tilt, so the car follows it
			// whichever steering mode MyInput uses.
			Input.acceleration = new Vector3(h, 0, 0);
			for(int i = 0; i < n; i++){ Engine.Frame(); }
		}
		else if(w.Length >= 2)
		{
			// Everything before the last word is the object name, so names with spaces work. The
			// last word is the method sent to each script on that object, and a missing or
			// inactive object only prints a notice.
			string name = string.Join(" ", w.Take(w.Length - 1));
			GameObject g = GameObject.Find(name);
			if(g){ g.SendMessage(w[w.Length - 1]); }else{ Console.WriteLine("no object " + name); }
		}
	}

	/// <summary>
	/// Prints the scene name, then every non-empty Text and TextMesh on an active object as
	/// "object: text". Text newlines become spaces so each label stays on one line. The car line
	/// follows when GameCore has a car, and the heading when a display object exists.
	/// </summary>
	static void Show()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		foreach(Text t in Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
		{
			Console.WriteLine(t.gameObject.name + ": " + t.text.Replace("\n", " "));
		}
		foreach(TextMesh t in Object.FindObjectsOfType<TextMesh>().Where(t => t.text != ""))
		{
			Console.WriteLine(t.gameObject.name + ": " + t.text);
		}
		if(GameCore.instance && GameCore.instance.car)
		{
			GameObject car = GameCore.instance.car;
			// RoadSegment, Fuel and the car's CarAudioContoller are read without null checks, so
			// this line relies on the drive scene having built all three.
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "car x {0:0.00}, speed {1:0}, fuel {2:0.00}, pitch {3:0.00}, skid {4:0.00}",
				car.transform.position.x, Object.FindObjectOfType<RoadSegment>().speed, Object.FindObjectOfType<Fuel>().fuel,
				car.GetComponent<CarAudioContoller>().engine.pitch, car.GetComponent<CarAudioContoller>().skid.volume));
		}
		GameObject display = GameObject.Find("display");
		if(display)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "heading {0:0.0}", display.transform.eulerAngles.y));
		}
	}

	static void Title()
	{
		// A roadster priced 1500 on a turning display, with one wheel child at x 1, z 1, next to
		// the ads object and its two scripts.
		GameObject ads = new GameObject("ads");
		ads.AddComponent<AdsScene>();
		ads.AddComponent<AdsLevels>();
		GameObject display = new GameObject("display");
		display.AddComponent<CarDisplayRotate>();
		CarInfo info = display.AddComponent<CarInfo>();
		info.brand = "roadster";
		info.price = 1500;
		Make("wheel", display.transform, 1, 0, 1).AddComponent<WheelRotate>();
	}

	static void Drive()
	{
		// No script runs while this builds: each one wakes and starts on the next Engine.Frame, by
		// which point every object below exists.
		GameCore core = new GameObject("GameCore").AddComponent<GameCore>();
		core.cars = new[]{ Car("roadster", 100, 0.4f), Car("van", 80, 2) };
		core.floating_message = Prefab(new GameObject("floating_message", typeof(RectTransform)));
		core.floating_message.AddComponent<Text>();
		core.floating_message.AddComponent<FadingMsg>();
		core.clr_set = new Color(1, 1, 1, 1);
		core.clr_transparent = new Color(1, 1, 1, 0);
		new GameObject("MyInput").AddComponent<MyInput>();

		EndlessCore endless = new GameObject("EndlessCore").AddComponent<EndlessCore>();
		// Traffic gets is_obstacle false, while the coin, canister and sign prefabs below get
		// true; each gets an empty wheel list.
		endless.obstacles = new[]{ Prefab(Box("traffic", null, 0, 0, 1.5f, 3)) };
		Mover(endless.obstacles[0], false).gameObject.AddComponent<CollisionCar>();
		endless.coins_object = Prefab(Box("coin", null, 0, 0, 1, 1, "Coin"));
		endless.fuel_object = Prefab(Box("canister", null, 0, 0, 1, 1, "Canister"));
		endless.spawn_every_m = 100;
		endless.spawn_fuel_every_m = 3000;
		endless.sign_object = Prefab(new GameObject("sign"));
		endless.sign_object.AddComponent<TextMesh>();
		foreach(GameObject g in new[]{ endless.coins_object, endless.fuel_object, endless.sign_object }){ Mover(g, true); }

		RoadSegment road = new GameObject("road").AddComponent<RoadSegment>();
		road.segment_length = 20;
		road.segments = new[]{ Prefab(new GameObject("segment_a")), Prefab(new GameObject("segment_b")) };
		road.special = new[]{ Prefab(new GameObject("bridge")) };
		road.special_meters = new[]{ 3000, 0 };
		// Six slots, each a position object under road that holds one placed segment_a child;
		// road[i] is the piece in slot i.
		road.positions = new GameObject[6];
		road.road = new GameObject[6];
		for(int i = 0; i < 6; i++)
		{
			road.positions[i] = Make("position" + i, road.transform);
			road.road[i] = Make("segment_a", road.positions[i].transform);
		}
		Make("reposition", null);

		Make("Car", null);
		for(int i = 0; i < 3; i++){ Make("point" + i, null, i * 2 - 2, 0, 100); }
		Make("Spawn", null, 7, 0, 100);
		Box("Checkpoint", null, -4, 0, 2, 2, "Checkpoint").AddComponent<Checkpoint>();
		Make("ChkPos", null, -4).tag = "ChkPos";
		Make("ChkPos", null, 4).tag = "ChkPos";
		Make("arrow", null, 0, 2, 5).AddComponent<Arrow>();

		Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
		foreach(string t in new[]{ "txt_money", "txt_message", "txt_message_center", "txt_distance", "txt_speed", "txt_bonus_hispeed", "txt_route", "txt_time" })
		{
			UI(t, canvas).AddComponent<Text>();
		}
		foreach(string t in new[]{ "img_coin", "img_wheel", "btn_left", "btn_right" }){ UI(t, canvas); }
		GameObject fuel = UI("img_fuel", canvas);
		fuel.AddComponent<Fuel>();
		((RectTransform)fuel.transform).sizeDelta = new Vector2(200, 20);
		UI("txt_message_end", UI("grp_end", canvas).transform).AddComponent<Text>();
		foreach(string s in new[]{ "snd_crash", "snd_fuel", "snd_coin", "snd_close" }){ Make(s, null).AddComponent<AudioSource>(); }
	}

	// A car prefab: its box, a child tagged Car for the checkpoint and a wider child for near misses.
	static GameObject Car(string brand, float max_speed, float fuel_consumption)
	{
		// The car box is 1.5 wide and 3 long, like traffic, so the two overlap whenever their
		// centres come within 1.5 on x and 3 on z.
		GameObject g = Box(brand, null, 0, 0, 1.5f, 3);
		EndlessCarController c = Mover(g, false);
		c.max_speed = max_speed;
		c.fuel_consumption = fuel_consumption;
		g.AddComponent<CollisionCar>();
		CarAudioContoller a = g.AddComponent<CarAudioContoller>();
		a.engine = Make("engine", g.transform).AddComponent<AudioSource>();
		a.skid = Make("skid", g.transform).AddComponent<AudioSource>();
		g.AddComponent<CarInfo>().brand = brand;
		// The 1 by 1 body carries the Car tag. The 5 by 3 side box reaches 2.5 to each side, so
		// traffic 2 away in the next lane overlaps it (2.5 + 0.75 > 2) but not the car box (0.75 +
		// 0.75 < 2).
		Box("body", g.transform, 0, 0, 1, 1, "Car");
		Box("side", g.transform, 0, 0, 5, 3).AddComponent<SideCollider>();
		// Only the root is marked, but Engine.Scene checks each object's root, so the children
		// stay hidden along with it.
		return Prefab(g);
	}

	static EndlessCarController Mover(GameObject g, bool is_obstacle)
	{
		EndlessCarController c = g.AddComponent<EndlessCarController>();
		c.wheels = new Transform[0];
		c.is_obstacle = is_obstacle;
		return c;
	}

	static GameObject Box(string name, Transform parent, float x, float z, float width, float length, string tag = "Untagged")
	{
		GameObject g = Make(name, parent, x, 0, z);
		g.tag = tag;
		g.AddComponent<BoxCollider>().size = new Vector3(width, 1, length);
		return g;
	}

	static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		// The parent is set before the position. SetParent keeps the world position, so setting
		// localPosition afterwards is what makes x, y and z relative to the parent.
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static GameObject UI(string name, Transform parent)
	{
		GameObject g = new GameObject(name, typeof(RectTransform));
		g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// A marked object and its children stay out of Find, FindObjectsOfType and the frame loop
	/// until Instantiate copies them. The copies are new objects and are not marked.
	/// </summary>
	static GameObject Prefab(GameObject g)
	{
		Engine.Prefab(g);
		return g;
	}
}
