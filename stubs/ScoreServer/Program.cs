// Stand-in for the game's score/version server: starts ScoreServer.
//   dotnet run --project stubs/ScoreServer [port] [version]   (or SCORE_PORT, SCORE_VERSION; port 8080 by default)
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SCORE_PORT");
		string version = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SCORE_VERSION");
		ScoreServer server = new ScoreServer(version);
		server.Start(string.IsNullOrEmpty(port) ? 8080 : int.Parse(port));
		Console.WriteLine("score server on 127.0.0.1:" + (string.IsNullOrEmpty(port) ? "8080" : port));
		Thread.Sleep(Timeout.Infinite);
	}
}
