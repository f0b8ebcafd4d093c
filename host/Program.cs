using System;

namespace GameHost
{
	/// <summary>
	/// The start: does the engine's part that Unity would do (boot scene, scene builders, frames).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] pArgs)
		{
			Console.WriteLine("host: nothing to run yet");
			return 0;
		}
	}
}
