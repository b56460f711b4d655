/*
 * Drives the game headlessly from text commands. Start points the save folder, resets the engine,
 * loads the save and scene 0, and runs one frame. Command then turns each line into waits, taps,
 * state dumps or application messages. Objects are addressed by slash-separated paths built by
 * PathOf, and Find matches a path only against active objects, so what can be tapped is what Show
 * lists. Every command that changes state ends by running one frame, so its effects appear in the
 * next Show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

/// <summary>
/// Runs the game as the Unity player does: scene 0, the frame loop, taps and application messages.
/// </summary>
public class Player
{
	/// <summary>
	/// Seconds passed as the time step for every frame this class runs.
	/// </summary>
	public const float FrameTime = 0.1f;

	// Sets the save folder (emptied when clean), loads scene 0 and runs its first frame.
	public static Player Start(string saveFolder, bool clean)
	{
		string path = Path.GetFullPath(saveFolder);
		// With clean set, the folder and everything in it is deleted, then recreated empty.
		if (clean && Directory.Exists(path))
			Directory.Delete(path, true);
		Directory.CreateDirectory(path);
		// Set before SaveGame is created, so LoadAll reads from this folder; scene 0 is registered
		// before it is loaded.
		Application.persistentDataPath = path;
		Engine.Reset();
		SaveGame.saveGame = new SaveGame();
		SaveGame.saveGame.LoadAll();
		Engine.RegisterScene(0, Scene0.Build);
		Engine.LoadScene(0);
		Engine.RunFrame(FrameTime);
		return new Player();
	}

	public string Command(string line)
	{
		// Splitting into at most four words keeps any spaces inside the last one, so "tap Path
		// Method some text" passes "some text" as the argument, while the path and method must be
		// single words. Success returns an empty string; otherwise the result is an error message
		// or the Show output.
		string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "wait":
				// The seconds are parsed with the invariant culture, so "1.5" means one and a half
				// on every machine.
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
				return "";
			case "tap":
				return Tap(words[1], words.Length > 2 ? words[2] : null, words.Length > 3 ? words[3] : null);
			case "show":
				return Show();
			case "pause":
				// Pause answers with Show so the state right after the pause message is visible;
				// resume runs a frame instead.
				Engine.SendToAll("OnApplicationPause", true);
				return Show();
			case "resume":
				Engine.SendToAll("OnApplicationPause", false);
				Engine.RunFrame(FrameTime);
				return "";
			case "quit":
				Engine.Quit();
				return "";
		}
		return "unknown command: " + words[0];
	}

	// A tap sends NGUI's OnClick; with a method, it calls that handler on a script of the object.
	public string Tap(string path, string method, string argument)
	{
		// OnClick is sent without requiring a receiver, so tapping an object with no handler still
		// returns "", while a named method that no script has returns an error.
		GameObject go = Find(path);
		if (go == null)
			return "nothing at " + path;
		if (method == null)
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		else if (!Call(go, method, argument))
			return "no " + method + " on " + path;
		// One frame runs so the tap's effects are in place before the next command.
		Engine.RunFrame(FrameTime);
		return "";
	}

	// An object's path from its root; the second and later siblings of one name are "Name#1", "Name#2"...
	static string PathOf(GameObject go)
	{
		// Only earlier siblings of the same name are counted, so for children A, B, A the third
		// gets "A#1" while the first stays "A". Roots have no parent, so two roots of one name
		// both get the plain name.
		Transform parent = go.transform.parent;
		int index = 0;
		for (int i = 0; parent != null && parent.GetChild(i) != go.transform; i++)
			if (parent.GetChild(i).name == go.name)
				index++;
		string name = index == 0 ? go.name : go.name + "#" + index;
		return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
	}

	static GameObject Find(string path)
	{
		// Walks every root's subtree in order and returns the first active object whose path
		// matches, or null.
		foreach (GameObject root in Engine.roots.ToArray())
			foreach (GameObject go in Engine.Subtree(root))
				if (go.activeInHierarchy && PathOf(go) == path)
					return go;
		return null;
	}

	static bool Call(GameObject go, string method, string argument)
	{
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] ps = m.GetParameters();
				// A method matches by name when it takes no parameter and no argument was given,
				// or takes one parameter and an argument was given. Scripts and their methods are
				// searched in order, and the first match is invoked.
				if (m.Name != method || ps.Length > 1 || (ps.Length == 1) != (argument != null))
					continue;
				object[] args = null;
				if (ps.Length == 1)
				{
					Type type = ps[0].ParameterType;
					// Enums parse by member name or number; other types go through
					// Convert.ChangeType with the invariant culture, so "0.5" gives a float and
					// "true" a bool.
					args = new[] { type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture) };
				}
				// Static methods are invoked without a target.
				m.Invoke(m.IsStatic ? null : script, args);
				return true;
			}
		return false;
	}

	// Each active object that shows something, with its path; then what was said, scheduled or opened.
	public string Show()
	{
		StringBuilder text = new StringBuilder();
		// The screen line appears only once ScreenSystem has woken and set Instance.
		if (ScreenSystem.Instance != null)
			text.AppendLine("screen: " + ScreenSystem.GetCurrentScreenID());
		foreach (GameObject root in Engine.roots.ToArray())
			foreach (GameObject go in Engine.Subtree(root))
			{
				if (!go.activeInHierarchy)
					continue;
				// One object can give several lines: label text with line breaks shown as " / ",
				// sprite and texture names in brackets, toggles as (on) or (off), and progress
				// bars to two decimals, e.g. 0.5 as "= 0.50".
				string path = PathOf(go);
				UILabel label = go.GetComponent<UILabel>();
				if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
					text.AppendLine(path + ": " + label.text.Replace("\n", " / "));
				UISprite sprite = go.GetComponent<UISprite>();
				if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
					text.AppendLine(path + " [" + sprite.spriteName + "]");
				UITexture texture = go.GetComponent<UITexture>();
				if (texture != null && texture.mainTexture != null)
					text.AppendLine(path + " [" + texture.mainTexture.name + "]");
				UnityEngine.UI.Text debugText = go.GetComponent<UnityEngine.UI.Text>();
				if (debugText != null && debugText.text.Length > 0)
					text.AppendLine(path + ": " + debugText.text.Replace("\n", " / "));
				UIToggle toggle = go.GetComponent<UIToggle>();
				if (toggle != null)
					text.AppendLine(path + " (" + (toggle.value ? "on" : "off") + ")");
				UIProgressBar bar = go.GetComponent<UIProgressBar>();
				if (bar != null)
					text.AppendLine(path + " = " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
			}
		foreach (string said in UAP_AccessibilityManager.spoken)
			text.AppendLine("say: " + said);
		// Spoken text is cleared after it is listed, so each line shows once; scheduled
		// notifications are not cleared and repeat in every Show.
		UAP_AccessibilityManager.spoken.Clear();
		foreach (var n in NotificationManager.scheduled)
			text.AppendLine("notification in " + n.delay + ": " + n.title + " - " + n.message);
		// TrimEnd drops the newline after the last line; with nothing to show the result is "".
		return text.ToString().TrimEnd();
	}
}
