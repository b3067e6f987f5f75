// Stand-in for the Unity engine's host side, storage, input and platform, written for this project:
// the host (the player) builds scenes and runs frames through Engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static int errors;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> to_destroy = new List<GameObject>();
		internal static string pending_level;
		static List<(BoxCollider, BoxCollider)> touching = new List<(BoxCollider, BoxCollider)>();

		// Keeps the object out of the scene until it is instantiated.
		public static void Prefab(GameObject g) { g.prefab = true; }

		internal static IEnumerable<GameObject> Scene()
		{
			return objects.Where(g => !Root(g).prefab).ToArray();
		}

		static GameObject Root(GameObject g) { return g.transform.parent == null ? g : Root(g.transform.parent.gameObject); }

		static bool Under(GameObject o, GameObject g) { return o == g || (o.transform.parent != null && Under(o.transform.parent.gameObject, g)); }

		public static void Load(string name)
		{
			objects.ForEach(g => g.destroyed = true);
			objects.Clear();
			touching.Clear();
			Application.loadedLevelName = name;
			scenes[name]();
		}

		public static void Frame()
		{
			MonoBehaviour[] all = Object.FindObjectsOfType<MonoBehaviour>();
			// Awake runs here on the next Frame, where Unity calls it as soon as the object is
			// created or instantiated.
			foreach(MonoBehaviour m in all.Where(m => !m.awoken))
			{
				m.awoken = true;
				Call(m, "Awake", null);
			}
			foreach(MonoBehaviour m in all.Where(m => m.enabled && !m.started && m.gameObject.activeInHierarchy))
			{
				m.started = true;
				Call(m, "Start", null);
			}
			foreach(MonoBehaviour m in all.Where(m => m.enabled && m.started && m.gameObject.activeInHierarchy))
			{
				Call(m, "Update", null);
			}
			Triggers();
			foreach(GameObject g in to_destroy)
			{
				if(g.transform.parent != null){ g.transform.parent.children.Remove(g.transform); }
				objects.Where(o => Under(o, g)).ToList().ForEach(o => o.destroyed = true);
			}
			to_destroy.Clear();
			objects.RemoveAll(g => g.destroyed);
			if(pending_level != null)
			{
				string level = pending_level;
				pending_level = null;
				Load(level);
			}
		}

		/// <summary>
		/// Any two overlapping BoxColliders get trigger messages here, with no Rigidbody or
		/// isTrigger needed as Unity requires. Overlap compares boxes aligned to the world axes and
		/// ignores rotation, where Unity uses oriented boxes.
		/// </summary>
		static void Triggers()
		{
			BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
			var now = new List<(BoxCollider, BoxCollider)>();
			for(int i = 0; i < boxes.Length; i++)
			{
				for(int j = i + 1; j < boxes.Length; j++)
				{
					if(Overlap(boxes[i], boxes[j])){ now.Add((boxes[i], boxes[j])); }
				}
			}
			foreach(var p in now.Except(touching))
			{
				Send(p.Item1, p.Item2, "OnTriggerEnter");
			}
			foreach(var p in touching.Except(now).Where(p => p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy && !p.Item1.gameObject.destroyed && !p.Item2.gameObject.destroyed))
			{
				Send(p.Item1, p.Item2, "OnTriggerExit");
			}
			touching = now;
		}

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 d = (a.transform.position + a.center) - (b.transform.position + b.center);
			Vector3 s = (Vector3.Scale(a.size, a.transform.localScale) + Vector3.Scale(b.size, b.transform.localScale)) * 0.5f;
			return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
		}

		// Sent to disabled scripts too, as Unity does.
		static void Send(BoxCollider a, BoxCollider b, string message)
		{
			foreach(MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToArray()){ Call(m, message, new object[]{ b }); }
			foreach(MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToArray()){ Call(m, message, new object[]{ a }); }
		}

		// A script's exception is printed and counted, and the frame goes on, as in Unity's console.
		internal static void Call(MonoBehaviour m, string method, object[] args)
		{
			MethodInfo f = m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(f == null || f.GetParameters().Length != (args == null ? 0 : args.Length)){ return; }
			try
			{
				f.Invoke(m, args);
			}
			catch(TargetInvocationException e)
			{
				errors++;
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName;

		public static void LoadLevel(string name) { Engine.pending_level = name; }
	}

	public static class Input
	{
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration;

		/// <summary>
		/// An axis that was never set reads 0 in this stub, unlike Unity, which throws for an axis
		/// not set up in its input settings.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }
	}

	// Kept in PlayerPrefs.txt in the working directory, one key=value a line.
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs()
		{
			if(prefs == null)
			{
				prefs = new Dictionary<string, string>();
				if(File.Exists(file))
				{
					foreach(string line in File.ReadAllLines(file).Where(l => l.Contains('=')))
					{
						prefs[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
					}
				}
			}
			return prefs;
		}

		public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
		public static int GetInt(string key) { return HasKey(key) ? int.Parse(prefs[key]) : 0; }
		public static string GetString(string key) { return HasKey(key) ? prefs[key] : ""; }
		public static void SetInt(string key, int value) { Prefs()[key] = value.ToString(); }
		public static void SetString(string key, string value) { Prefs()[key] = value; }
		public static void Save() { File.WriteAllLines(file, Prefs().Select(p => p.Key + "=" + p.Value)); }
		public static void DeleteAll() { prefs = new Dictionary<string, string>(); }
	}
}
