using System;
using System.Diagnostics;
using System.Threading;
using StandInServer;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// The start: does the engine's part that Unity would do. It starts the stand-in servers, registers a builder for each
	/// scene the game loads by name, builds the boot scene and runs frames.
	/// Options: --seconds N (run time, default 60), --scene NAME (boot that scene instead of the game's boot scene),
	/// --no-servers (use servers that already run), --fast (frames as fast as possible).
	/// </summary>
	public static class Program
	{
		public const float FRAME_SECONDS = 1f / 30f;

		public static int Main(string[] pArgs)
		{
			double seconds = 60;
			string scene = null;
			bool servers = true;
			bool fast = false;
			for (int i = 0; i < pArgs.Length; i++)
			{
				switch (pArgs[i])
				{
					case "--seconds": seconds = double.Parse(pArgs[++i], System.Globalization.CultureInfo.InvariantCulture); break;
					case "--scene": scene = pArgs[++i]; break;
					case "--no-servers": servers = false; break;
					case "--fast": fast = true; break;
					default: Console.Error.WriteLine("unknown option " + pArgs[i]); return 2;
				}
			}

			StandInServers standIns = servers ? new StandInServers() : null;
			if (standIns != null)
			{
				standIns.Start();
			}
			try
			{
				if (Environment.GetEnvironmentVariable("GAME_NET_LOG") != null)
				{
					typeof(JALVEDOR.Network.NetworkSettings).GetProperty("Logger").SetValue(null, new JALVEDOR.Log.DummyLogger(0xFF, "net", 0));
				}
				Boot.Start(standIns, scene);
				Stopwatch clock = Stopwatch.StartNew();
				while (clock.Elapsed.TotalSeconds < seconds && !EngineLoop.QuitRequested)
				{
					EngineLoop.Frame(FRAME_SECONDS);
					if (!fast)
					{
						int wait = (int)(Time.frameCount * FRAME_SECONDS * 1000 - clock.ElapsedMilliseconds);
						if (wait > 0)
						{
							Thread.Sleep(wait);
						}
					}
				}
			}
			finally
			{
				if (standIns != null)
				{
					standIns.Stop();
				}
			}
			return 0;
		}
	}
}
