// Stand-in for the game's score/version server: starts ScoreServer.
//   dotnet run --project stubs/ScoreServer -- [port] [version]   (port 8080 by default; no version: no version file)
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		new ScoreServer(args.Length > 1 ? args[1] : null).Start(port);
		Console.WriteLine("score server on 127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}
}
