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

	[Fact]
	public void Launch_loads_title_and_asks_the_popup_on_Android_only()
	{
		Assert.DoesNotContain("popup", Output(() => Start("launch")));
		Assert.Equal("title", Application.loadedLevelName);
		Application.platform = RuntimePlatform.Android;
		Assert.Contains("appnext: popup APPNEXT_LAUNCH_PLACEMENT_ID", Output(() => Player.Start("launch")));
	}
}
