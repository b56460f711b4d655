using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The old key-value save. Gameplay converts it into SaveGame, and the old cloud format is
/// written into it. Values are kept as invariant strings in memory; SaveFile writes them to disk.
/// </summary>
public static class LoadAndSave
{
	const string kFileName = "LoadAndSave.json";

	static Dictionary<string, string> sValues;
	static string sLoadedPath;

	// Loaded on first use, and again when the save folder changes
	static Dictionary<string, string> Values
	{
		get {
			string path = Path.Combine(Application.persistentDataPath, kFileName);
			if(sValues == null || sLoadedPath != path) {
				sLoadedPath = path;
				sValues = File.Exists(path)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
					: new Dictionary<string, string>();
			}
			return sValues;
		}
	}

	public static T LoadValue<T>(string key, T defaultValue)
	{
		string value;
		if(!Values.TryGetValue(key, out value)) {
			return defaultValue;
		}
		return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public static void SaveValue<T>(string key, T value)
	{
		Values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public static bool HasKey(string key)
	{
		return Values.ContainsKey(key);
	}

	public static void SaveFile()
	{
		Dictionary<string, string> values = Values;
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(sLoadedPath, JsonSerializer.Serialize(values));
	}
}
