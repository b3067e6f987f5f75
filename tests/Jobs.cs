using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
	static void Start(string scene, params string[] prefs)
	{
		PlayerPrefs.DeleteAll();
		foreach(string p in prefs){ PlayerPrefs.SetString(p.Split('=')[0], p.Split('=')[1]); }
		Application.platform = RuntimePlatform.LinuxPlayer;
		Engine.errors = 0;
		Player.Start(scene);
	}

	static string Output(Action run)
	{
		TextWriter before = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try{ run(); }finally{ Console.SetOut(before); }
		return output.ToString();
	}

	static void Until(Func<bool> done)
	{
		for(int i = 0; i < 10000 && !done(); i++){ Engine.Frame(); }
		Assert.True(done());
	}

	static string Shown(string name)
	{
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	[Fact]
	public void Launch_loads_title_and_asks_the_popup_on_Android_only()
	{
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
		Object.Instantiate(EndlessCore.instance.fuel_object, GameCore.instance.car.transform.position, Quaternion.identity);
		Assert.Contains("sound: snd_fuel", Output(() => Player.Run("2 -1 1")));
		Assert.Empty(GameObject.FindGameObjectsWithTag("Canister"));
		Assert.True(Object.FindObjectOfType<Fuel>().fuel > 0.999f);
		Assert.Equal(0, Engine.errors);
	}
}
