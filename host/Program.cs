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
	/// --no-servers (use servers that already run, on the default ports).
	/// --free-ports: the stand-in servers listen on free ports (for a run beside others).
	/// </summary>
	public static class Program
	{
		public const float FRAME_SECONDS = 1f / 30f;

		public static int Main(string[] pArgs)
		{
			double seconds = 60;
			string scene = null;
			bool servers = true;
			StandInServerOptions options = new StandInServerOptions();
			for (int i = 0; i < pArgs.Length; i++)
			{
				switch (pArgs[i])
				{
					case "--seconds": seconds = double.Parse(pArgs[++i], System.Globalization.CultureInfo.InvariantCulture); break;
					case "--scene": scene = pArgs[++i]; break;
					case "--no-servers": servers = false; break;
					case "--free-ports": options = new StandInServerOptions { LoginPort = 0, GamePort = 0, HttpPort = 0 }; break;
					default: Console.Error.WriteLine("unknown option " + pArgs[i]); return 2;
				}
			}

			StandInServers standIns = servers ? new StandInServers(options) : null;
			if (standIns != null)
			{
				standIns.Start();
			}
			try
			{
				Boot.Start(standIns, scene);
				Run(seconds, null);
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

		/// <summary>
		/// Runs frames of FRAME_SECONDS, at the pace of the wall clock (the game's timers count frame time and the servers
		/// answer in wall time), for up to pSeconds of wall time or until pUntil holds or the game quits. True when pUntil
		/// held.
		/// </summary>
		public static bool Run(double pSeconds, Func<bool> pUntil)
		{
			Stopwatch clock = Stopwatch.StartNew();
			int frames = 0;
			while (clock.Elapsed.TotalSeconds < pSeconds && !EngineLoop.QuitRequested)
			{
				if (pUntil != null && pUntil())
				{
					return true;
				}
				EngineLoop.Frame(FRAME_SECONDS);
				frames++;
				int wait = (int)(frames * FRAME_SECONDS * 1000 - clock.ElapsedMilliseconds);
				if (wait > 0)
				{
					Thread.Sleep(wait);
				}
			}
			return pUntil != null && pUntil();
		}
	}
}
