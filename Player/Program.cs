using System;

/// <summary>Reads input lines from standard input and writes the screen after each one; the application quits when the input ends.</summary>
public static class Program
{
	public static void Main()
	{
		Player player = new Player();
		Console.Write( player.Screen() );
		string line;
		while( (line = Console.ReadLine()) != null )
		{
			Console.Write( "> " + line + "\n" );
			try
			{
				Console.Write( player.Send( line ) );
			}
			catch( Exception e )
			{
				Console.Write( "?? " + e.GetBaseException().Message + "\n" );
			}
		}
		UnityEngine.Engine.Quit();
	}
}
