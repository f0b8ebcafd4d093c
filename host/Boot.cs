using System;
using JALVEDOR.NC;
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
		/// <summary>The notices that mark the way from the loading screen to the player's base; the host logs each.</summary>
		public static readonly string[] Milestones =
		{
			"GAME_LOAD_SCREEN_LOADED",
			"JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED",
			"JALVEDOR.NC.Context.GameLoader.FINISHED",
			"GAME_LOAD_SCREEN_UNLOADED",
		};

		public static StandInServers Servers { get; private set; }

		/// <summary>The stand-in servers' address and login port that the settings name: those the host started, else the
		/// default ports on 127.0.0.1 (servers that already run).</summary>
		public static string Host { get; private set; }
		public static int LoginPort { get; private set; }

		/// <summary>
		/// Points the platform's web requests, its login server list and the replay store at the stand-in servers (in
		/// every run, so none reaches an address the code names), registers the scene builders and builds the boot
		/// scene, or the scene named by pScene.
		/// </summary>
		public static void Start(StandInServers pServers, string pScene)
		{
			Servers = pServers;
			if (Environment.GetEnvironmentVariable("GAME_NET_LOG") != null)
			{
				typeof(JALVEDOR.Network.NetworkSettings).GetProperty("Logger").SetValue(null, new JALVEDOR.Log.DummyLogger(0xFF, "net", 0));
			}
			StandInServerOptions defaults = new StandInServerOptions();
			Host = pServers != null ? pServers.Host : defaults.Host;
			LoginPort = pServers != null ? pServers.LoginPort : defaults.LoginPort;
			string http = pServers != null ? pServers.HttpBaseUrl : "http://" + Host + ":" + defaults.HttpPort;
			JALVEDOR.SOP.SopUrlHelper.BaseUrl = http;
			IGGSDKPlugin.EventConfigUrl = http + "/sop/event";
			// Without a maintenance answer the login server list stays empty and the code's own address is used.
			SopGameProperty.Instance.AddServerData(new SopLoginServerData(Host, LoginPort));
			// The replay store's addresses are settings: they point at the stand-in HTTP service.
			JALVEDOR.ZenriTia.SharedData.ReplaySettingsData.Create();
			var replay = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.ReplaySettingsData>(JALVEDOR.ZenriTia.SharedData.ReplaySettingsData.DEBUG_REPLAY).Data;
			replay.ReplayUploadServerUrl = StandInServers.ReplayUploadUrlAt(http);
			replay.ReplayDownloadServerUrl = StandInServers.ReplayDownloadUrlAt(http);
			foreach (string key in Milestones)
			{
				string milestone = key;
				NotificationCenter.Instance.AddListener(milestone, () => Debug.Log("[host] " + milestone));
			}
			NotificationCenter.Instance.AddListener<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", pParent => Debug.Log("[host] JALVEDOR.NC.Context.GameScene.STARTED"));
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
