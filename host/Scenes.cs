using System;
using JALVEDOR.Singleton;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// Builders for the scenes the game loads by name. No scene file is written: each builder creates the objects the
	/// game's code looks up in that scene (the project's own components, blank placeholders for art, and the
	/// NotificationSender notices the scene would send).
	/// </summary>
	public static class Scenes
	{
		public static void RegisterAll()
		{
		}

		/// <summary>The boot scene: SingletonHolder and Main.</summary>
		public static void BuildBootScene()
		{
			new GameObject("SingletonHolder").AddComponent<SingletonHolder>();
		}
	}
}
