using System;

// The start: does the Unity player's part for the game in src/ (see README.md).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
