// Stand-in for the game's sign-in and cloud save wrapper (PlayFab and game services): a local player, and a cloud kept in cloud.txt in the save folder.
using System;
using System.IO;
using UnityEngine;

public static class PlayerOnlineServices
{
	// Empty until Login.
	public static string PLAYFABID = "";

	private static bool s_Linked;

	private static string CloudPath { get { return Path.Combine(Application.persistentDataPath, "cloud.txt"); } }

	// Succeeds at once: linked and connected.
	public static void Login()
	{
		s_Linked = true;
		PLAYFABID = "LOCAL-PLAYER";
	}

	public static bool IsGameServiceLinked()
	{
		return s_Linked;
	}

	public static bool IsConnectedToPlayfab()
	{
		return s_Linked;
	}

	public static bool HasCloudSave()
	{
		return File.Exists(CloudPath);
	}

	public static void ConnectToNewGameServiceAccount(Action onSuccess, Action<string> onError)
	{
		Login();
		onSuccess?.Invoke();
	}

	public static void SaveToCloud(string data, Action<string> onSuccess, Action<string> onError)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(CloudPath, data);
		onSuccess("Saved");
	}

	public static void LoadFromCloud(Action<string> onSuccess, Action<string> onError)
	{
		if (!HasCloudSave())
		{
			onError("No cloud save found");
			return;
		}
		onSuccess(File.ReadAllText(CloudPath));
	}

	// Nothing to sync: the state lives in the cloud file.
	public static void SaveState()
	{
	}
}
