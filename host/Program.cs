// The host: plays the Unity player's part. It sets the save folder, loads scene 0, runs frames,
// and turns typed commands into taps, printing what is on the screen.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string save = "save";
		bool clean = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--save" && i + 1 < args.Length)
				save = args[++i];
			else if (args[i] == "--clean")
				clean = true;
		}

		Player player = Player.Start(save, clean);
		Console.WriteLine(player.Command("show"));
		string line;
		while (!Engine.hasQuit && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			try
			{
				Console.WriteLine(player.Command(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		return 0;
	}
}
