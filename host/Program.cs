using System;
using System.IO;

/// <summary>The start: registers the scenes and prefabs, loads the first scene and runs the typed commands.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.RegisterAll();
		HostPlayer.Start();
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while((line = input.ReadLine()) != null)
			if(!HostPlayer.Execute(line))
				break;
		return 0;
	}
}
