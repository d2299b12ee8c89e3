// Plays Unity's part: builds each scene's objects, plays 60 frames a second and turns typed lines into a
// player's clicks and typing.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public static class Program
{
	/// <summary>
	/// One frame's length in seconds, 1/60; "wait" turns seconds into frames at this rate, and the
	/// tests step the loop with it.
	/// </summary>
	public const float frame = 1f / 60;

	/// <summary>
	/// Fields with these names get objects that start inactive, so GameObject.Find skips them until
	/// the game shows them.
	/// </summary>
	private static readonly string[] hidden = { "leaderBoard", "consentBut", "profileUpdaterNew", "profileLogin", "errorButton", "errorButton1" };

	// Builds a scene's objects, each public UI field of its components wired to an object named after it.
	public static void Build(string scene)
	{
		Type[] parts = scene == "Start" ? new[] { typeof(Login), typeof(Main), typeof(MainSceneDropFirst) }
			: scene == "Main" ? new[] { typeof(Main), typeof(Profile), typeof(MainSceneDrop) }
			: scene == "3x3" ? new[] { typeof(Main) } : new Type[0];
		foreach (Type type in parts) {
			// Login's object is named LoginMain and each other one after its type, the names the
			// tests look them up by.
			Component part = new GameObject (type == typeof(Login) ? "LoginMain" : type.Name).AddComponent (type);
			// Only fields the type itself declares are wired, so inherited ones such as gameObject
			// are left alone.
			foreach (var field in type.GetFields ().Where (f => f.DeclaringType == type && (f.FieldType == typeof(GameObject) || f.FieldType.IsSubclassOf (typeof(Component))))) {
				var o = new GameObject (field.Name);
				o.SetActive (!hidden.Contains (field.Name));
				if (field.Name == "ballimage") {
					o.AddComponent (typeof(Image));
				}
				field.SetValue (part, field.FieldType == typeof(GameObject) ? o : o.AddComponent (field.FieldType));
			}
		}
	}

	// A fresh start: no object of an earlier run stays; scene "Start" is loaded and one frame played.
	public static void Begin()
	{
		// Even the kept LoginMain goes, so the next Start signs in again.
		GameObject.all.Clear ();
		SceneManager.sceneLoaded = Build;
		SceneManager.LoadScene ("Start");
		PlayerLoop.Frame (frame);
	}

	public static void Main()
	{
		Begin ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			try {
				// The line splits into at most three words, so a set value keeps its spaces: "set
				// _pass a b" gives set, _pass and "a b".
				Do (line.Split (' ', 3));
				PlayerLoop.Frame (frame);
			} catch (Exception e) {
				// Invoke wraps a method's exception, so the inner message is logged; a name that
				// no behaviour has fails in First.
				Debug.Log ((e.InnerException ?? e).Message);
			}
		}
	}

	private static void Do(string[] words)
	{
		// Behaviours are searched in object creation order, so the first one with a matching
		// member gets the command.
		var parts = GameObject.all.SelectMany (o => o.components).OfType<MonoBehaviour> ().ToList ();
		switch (words [0]) {
		case "click":
			MonoBehaviour target = parts.First (p => p.GetType ().GetMethod (words [1], Type.EmptyTypes) != null);
			target.GetType ().GetMethod (words [1], Type.EmptyTypes).Invoke (target, null);
			break;
		case "set":
			string value = words.Length > 2 ? words [2] : "";
			if (words [1].StartsWith ("PlayerPrefs.")) {
				// Drops the 12-character prefix, so PlayerPrefs.consent sets the key consent.
				PlayerPrefs.SetInt (words [1].Substring (12), int.Parse (value));
				break;
			}
			MonoBehaviour owner = parts.First (p => p.GetType ().GetField (words [1]) != null);
			var field = owner.GetType ().GetField (words [1]);
			// Text fields get their text set; other fields take the value converted, e.g. "500"
			// for an int field.
			if (field.FieldType == typeof(Text)) {
				((Text)field.GetValue (owner)).text = value;
			} else {
				field.SetValue (owner, Convert.ChangeType (value, field.FieldType));
			}
			break;
		case "wait":
			// Seconds times 60, truncated: wait 1.5 plays 90 frames and wait 0.01 plays none,
			// before the frame Main adds after each command.
			for (int i = (int)(float.Parse (words [1]) * 60); i > 0; i--) {
				PlayerLoop.Frame (frame);
			}
			break;
		case "show":
			Console.WriteLine (SceneManager.GetActiveScene ().name);
			GameObject.all.ForEach (o => Console.WriteLine (Show (o)));
			break;
		}
	}

	private static string Show(GameObject o)
	{
		string line = o.name;
		Text text = o.GetComponent<Text> ();
		TextMeshProUGUI tmp = o.GetComponent<TextMeshProUGUI> ();
		Image image = o.GetComponent<Image> ();
		Vector2 at = o.transform.position;
		if (!o.activeSelf || text?.enabled == false) {
			line += " (hidden)";
		}
		if (text != null || tmp != null) {
			line += " \"" + (text != null ? text.text : tmp.text)?.Replace ("\n", " | ") + "\"";
		}
		if (image != null) {
			// Channels are scaled from 0–1 to 0–255, so a colour made from a Color32 prints its
			// bytes again.
			line += " " + string.Join (",", new[] { image.color.r, image.color.g, image.color.b }.Select (c => Math.Round (c * 255)));
		}
		if (at.x != 0 || at.y != 0) {
			line += " " + at.x + "," + at.y;
		}
		return line;
	}
}
