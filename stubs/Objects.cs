// Stand-in for the Unity engine's scene objects, written for this project: only what the game, the
// player and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) { return o != null && !(o is Component c ? c.gameObject : o).destroyed; }

		public static void Destroy(Object o)
		{
			// Only GameObjects can be destroyed here; passing a component throws
			// InvalidCastException, where Unity removes just that component.
			Engine.to_destroy.Add((GameObject)o);
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		// Copies the object with its children and components; references into the copied tree point at the copies.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = Copy((GameObject)original, null, map);
			foreach(Component c in map.Values.OfType<Component>())
			{
				for(Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
				{
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(c, Remap(f.GetValue(c), map));
					}
				}
			}
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject o, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(o.name, o.transform.GetType());
			map[o] = g;
			map[o.transform] = g.transform;
			g.tag = o.tag;
			g.active = o.active;
			g.transform.parent_transform = parent;
			g.transform.localPosition = o.transform.localPosition;
			g.transform.localRotation = o.transform.localRotation;
			g.transform.localScale = o.transform.localScale;
			foreach(Component c in o.components.Where(c => c != o.transform))
			{
				Component n = (Component)c.MemberwiseClone();
				if(n is MonoBehaviour m){ m.awoken = false; m.started = false; }
				g.components.Add(n);
				map[c] = n;
			}
			foreach(Transform child in o.transform.children)
			{
				g.transform.children.Add(Copy(child.gameObject, g.transform, map).transform);
			}
			return g;
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if(v is Array a && a.GetType().GetElementType().IsSubclassOf(typeof(Object)))
			{
				Array n = (Array)a.Clone();
				for(int i = 0; i < n.Length; i++){ n.SetValue(Remap(n.GetValue(i), map), i); }
				return n;
			}
			return v != null && map.ContainsKey(v) ? map[v] : v;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool active = true;
		internal bool prefab;
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name) : this(name, typeof(Transform)) { }

		public GameObject(string name, Type transform_type)
		{
			this.name = name;
			transform = (Transform)AddComponent(transform_type);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		/// <summary>
		/// Unlike Unity, changing the active state here calls no OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		/// <summary>
		/// Inactive children are searched here too, unlike Unity's default, which returns only
		/// components on active objects.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		public void SendMessage(string method, object value = null)
		{
			// A method that no script has is skipped silently here, where Unity's SendMessage logs
			// an error by default.
			foreach(MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
			{
				Engine.Call(m, method, value == null ? null : new[]{ value });
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.Scene().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Scene().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
	}

	public class Transform : Component
	{
		internal Transform parent_transform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parent_transform; }
			set { SetParent(value); }
		}

		Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
			set
			{
				if(parent == null){ localPosition = value; return; }
				Vector3 p = Quaternion.Inverse(parent.rotation) * (value - parent.position);
				Vector3 s = parent.lossyScale;
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		// Keeps the world position and rotation, as Unity does.
		public void SetParent(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if(parent != null){ parent.children.Remove(this); }
			parent_transform = p;
			if(p != null){ p.children.Add(this); }
			position = pos;
			rotation = rot;
		}

		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 e) { Rotate(e.x, e.y, e.z); }
		public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect { get { return new Rect { width = sizeDelta.x }; } }
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class AudioSource : Behaviour
	{
		float volume_value = 1;
		public float pitch = 1;

		public float volume { get { return volume_value; } set { volume_value = Mathf.Clamp01(value); } }

		/// <summary>
		/// Prints the object's name instead of playing any sound.
		/// </summary>
		public void Play() { Console.WriteLine("sound: " + gameObject.name); }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color;
	}
}
