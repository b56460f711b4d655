// Stand-in for Unity's static services: Time, Debug, Application, Screen, Input, PlayerPrefs, Resources and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Same as deltaTime in this stub, which has no time scale; Unity's unscaledDeltaTime
		/// ignores Time.timeScale.
		/// </summary>
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			deltaTime = dt;
			time += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
	}

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPlayer");
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return false; } }
		public static string installerName { get { return "host"; } }
		// The addresses opened, newest last (for tests); each is also printed.
		public static readonly List<string> openedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Console.WriteLine("OpenURL " + url);
		}

		public static void Quit() { Engine.Quit(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 in this stub, while Unity gives the current screen or window height in
		/// pixels.
		/// </summary>
		public static int height { get { return 1920; } }
	}

	public static class Input
	{
		/// <summary>
		/// Always false in this stub, unlike Unity, which reports whether the key is held down.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }
	}

	// Kept in a file in the save folder, read on every call and written on every change.
	public static class PlayerPrefs
	{
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				Dictionary<string, string> values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0)
							values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			// A stored value that is not an integer, such as one saved by SetString, throws here,
			// while Unity returns defaultValue.
			return Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }

		// Every change is already written.
		public static void Save()
		{
		}

		private static void Set(string key, string value)
		{
			Dictionary<string, string> values = Values;
			values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "\t" + pair.Value);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		// Registers a prefab: Instantiate of what Load returns runs the builder again.
		public static void Register(string path, Func<GameObject> builder)
		{
			GameObject asset = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
			asset.m_PrefabBuilder = builder;
			s_Prefabs[path] = asset;
		}

		// A registered prefab, else a file under Resources/: text as a TextAsset, an image as a Texture2D.
		public static Object Load(string path)
		{
			if (s_Prefabs.TryGetValue(path, out GameObject prefab))
				return prefab;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string ext in new[] { ".txt", ".csv", ".json", ".bytes" })
				if (File.Exists(file + ext))
					return new TextAsset(File.ReadAllText(file + ext)) { name = path };
			if (File.Exists(file + ".png"))
				return new Texture2D { name = path };
			return null;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// As in Unity, the scene is rebuilt when the next frame begins, not while the caller runs.
		public static void LoadScene(int sceneBuildIndex) { Engine.s_PendingScene = sceneBuildIndex; }
	}
}
