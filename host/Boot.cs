using System;
using StandInServer;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// What Unity does before the first frame: the scenes the game loads by name get their builders, then the boot scene
	/// (build index 0) is built. The tests start the game through here too.
	/// </summary>
	public static class Boot
	{
		public static StandInServers Servers { get; private set; }

		/// <summary>Registers the scene builders and builds the boot scene, or the scene named by pScene.</summary>
		public static void Start(StandInServers pServers, string pScene)
		{
			Servers = pServers;
			Scenes.RegisterAll();
			if (pScene != null)
			{
				Application.LoadLevel(pScene);
			}
			else
			{
				Scenes.BuildBootScene();
			}
		}
	}
}
