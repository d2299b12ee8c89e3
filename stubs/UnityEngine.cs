// Stand-in for the Unity engine: only the members the game's scripts call, each doing its real work, and
// PlayerLoop.Frame, which plays one frame as Unity's player loop does. No renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool kept;

		/// <summary>
		/// A component passed here marks only itself, so its GameObject is still cleared on load,
		/// unlike Unity, which keeps the component's root object.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => target.kept = true;

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			// The clone starts active, with no children and shallow-copied components, where Unity
			// copies the whole hierarchy and the original's active state.
			var copy = new GameObject (original.name + "(Clone)");
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.parent = parent;
			copy.components.AddRange (original.components.Select (part => part.CopyTo (copy)));
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();

		internal List<Component> components = new List<Component>();

		public string name;

		public Transform transform = new Transform();

		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			all.Add (this);
		}

		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T> ().FirstOrDefault ();

		public Component AddComponent(Type type)
		{
			var part = (Component)Activator.CreateInstance (type);
			part.gameObject = this;
			components.Add (part);
			return part;
		}

		public static GameObject Find(string name) => all.Find (o => o.activeSelf && o.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;

		internal Component CopyTo(GameObject owner)
		{
			var copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		private List<(IEnumerator routine, double until)> routines = new List<(IEnumerator, double)>();

		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext ()) {
				routines.Add ((routine, PlayerLoop.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
			}
		}

		internal void Call(string method)
		{
			GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
		}

		internal void Resume()
		{
			var due = routines.Where (r => r.until <= PlayerLoop.time).ToList ();
			routines.RemoveAll (due.Contains);
			due.ForEach (r => StartCoroutine (r.routine));
		}
	}

	public static class PlayerLoop
	{
		internal static double time;

		// Start once on each new behaviour, Update on each one of an active object, then each coroutine due.
		public static void Frame(float deltaTime)
		{
			time += deltaTime;
			var live = GameObject.all.Where (o => o.activeSelf).SelectMany (o => o.components).OfType<MonoBehaviour> ().Where (b => b.enabled).ToList ();
			foreach (MonoBehaviour b in live.Where (b => !b.started)) {
				b.started = true;
				b.Call ("Start");
			}
			live.ForEach (b => b.Call ("Update"));
			live.ForEach (b => b.Resume ());
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class Transform
	{
		public Transform parent;

		public Vector2 localPosition;

		public Vector2 position => parent == null ? localPosition : parent.position + localPosition;

		public void Translate(Vector2 translation) => localPosition = localPosition + translation;
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 down => new Vector2 (0, -1);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);

		public static Vector2 operator *(Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
	}

	public struct Color
	{
		public float r, g, b;

		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(Color32 c) => new Color (c.r / 255f, c.g / 255f, c.b / 255f);
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static int Range(int minInclusive, int maxExclusive) => random.Next (minInclusive, maxExclusive);

		/// <summary>
		/// Can never return max, unlike Unity's float Range, which includes it.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine (message);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Held in memory only and lost when the process ends, unlike Unity's PlayerPrefs, which
		/// are saved to disk.
		/// </summary>
		private static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key) => ints.TryGetValue (key, out int value) ? value : 0;

		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Environment.MachineName;
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
		public int fontSize;
	}

	public class Image : Behaviour
	{
		public Color color;
	}

	public class Button : Behaviour
	{
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.Behaviour
	{
		public string text;
		public UnityEngine.Color color;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		private static string active;

		public static Action<string> sceneLoaded;	// builds a scene's objects, as Unity would from its file

		public static Scene GetActiveScene() => new Scene { name = active };

		public static void LoadScene(string sceneName)
		{
			// Clears and builds at once, where Unity completes a single-scene load in the next
			// frame.
			GameObject.all.RemoveAll (o => !o.kept);
			active = sceneName;
			sceneLoaded?.Invoke (sceneName);
		}
	}
}

namespace UnityEngine.Purchasing
{
}
