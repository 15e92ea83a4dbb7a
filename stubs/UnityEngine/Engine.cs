// Stand-in for the Unity engine: the player loop, the object model and the host's services,
// with only the members the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		// One frame of the player loop, paced at Time.deltaTime.
		public static void Frame()
		{
			// Time.time advances by a fixed 0.02 each frame whatever the real time taken, unlike
			// Unity, where it follows the real clock.
			System.Threading.Thread.Sleep(10);
			Time.time += Time.deltaTime;
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour b in list.Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in list)
				Call(b, "Update");
			// Each coroutine steps once a frame and its yielded value is ignored, so a wait object
			// delays nothing here, unlike Unity, which waits on it.
			foreach (MonoBehaviour b in list)
				foreach (IEnumerator e in b.coroutines.ToArray())
					if (!e.MoveNext())
						b.coroutines.Remove(e);
			foreach (MonoBehaviour b in list)
				Call(b, "LateUpdate");
			foreach (UI.Graphic g in list.OfType<UI.Graphic>().Where(g => g.dirty))
				g.Rebuild();
			GUI.drawn = new List<string>();
			foreach (MonoBehaviour b in list)
				Call(b, "OnGUI");
		}

		internal static void Call(object target, string method)
		{
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
		}
	}

	public static class Time
	{
		static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float time;
		public static float deltaTime = 0.02f;
		public static float unscaledDeltaTime => deltaTime;
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
	}

	public static class Screen
	{
		public static int width = 1280, height = 640;
	}

	public static class Application
	{
		public static bool isEditor, hasQuit;
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameLoader");

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		public static void Quit()
		{
			Console.WriteLine("Quit");
			hasQuit = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	// Kept in memory for the process.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		public static void SetString(string key, string value) => values[key] = value;
		public static string GetString(string key) => values.GetValueOrDefault(key);
		public static void Save() { }
	}

	public class Object
	{
		// Removes the component from the player loop and calls its OnDestroy.
		public static void Destroy(Object obj)
		{
			// Takes effect at once and leaves the component in its GameObject's list, unlike
			// Unity, which destroys at the end of the frame.
			Engine.behaviours.Remove(obj as MonoBehaviour);
			Engine.Call(obj, "OnDestroy");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<IEnumerator> coroutines = new List<IEnumerator>();

		// Runs to the first yield now, then one step a frame.
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add(routine);
		}
	}

	public class GameObject : Object
	{
		public string name;
		public Transform transform;
		List<Component> components = new List<Component>();

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(RectTransform));
			foreach (Type type in types)
				AddComponent(type);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b)
			{
				Engine.behaviours.Add(b);
				Engine.Call(b, "Awake");
				Engine.Call(b, "OnEnable");
			}
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Transform : Component
	{
		Transform _parent;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localEulerAngles;
		public Transform parent => _parent;

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			_parent?.children.Remove(this);
			_parent = parent;
			parent?.children.Add(this);
		}

		public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);

		/// <summary>
		/// Adds the angle to the Euler angles and ignores relativeTo, unlike Unity, which composes
		/// rotations.
		/// </summary>
		public void Rotate(Vector3 axis, float angle, Space relativeTo) => localEulerAngles += axis * angle;

		Vector3 position => _parent == null ? localPosition : _parent.position + localPosition;
		public Matrix4x4 localToWorldMatrix => new Matrix4x4(position);
		public Matrix4x4 worldToLocalMatrix => new Matrix4x4(Vector3.zero - position);
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin, anchorMax, sizeDelta, anchoredPosition;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object { }

	public class SerializeField : Attribute { }

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName, int order) { }
	}
}

namespace UnityEngine.Serialization
{
	public class FormerlySerializedAs : Attribute
	{
		public FormerlySerializedAs(string oldName) { }
	}
}
