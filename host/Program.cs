using System;

// The start: does the Unity player's part for the game in src/ (see README.md).
// Usage: dotnet run --project host [-- [--data DIR] [SCENE]]; commands are read one a line from standard input.
public static class Program
{
	public static int Main(string[] args)
	{
		string dataFolder = Environment.GetEnvironmentVariable("GAME_DATA");
		string scene = GameHost.FirstScene;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) dataFolder = args[++i];
			else scene = args[i];
		}

		var host = new GameHost { Echo = Console.Out };
		host.Boot(dataFolder, scene);
		Console.Out.WriteLine("Data folder: " + host.DataFolder);
		string line;
		while (!host.Quit && (line = Console.In.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			Console.Out.WriteLine("> " + line.Trim());
			host.Run(line);
		}
		if (!host.Quit) host.Run("quit");
		return 0;
	}
}
