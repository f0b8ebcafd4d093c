/*
 * Picks the scene name for a requested environment type from a definition asset that the static
 * constructor loads once from Resources, then loads that scene additively and asynchronously.
 * LoadEnvironment waits for server time: if it is not yet known, it registers a single-use
 * listener for the server time update notification and loads from there. Otherwise it loads at
 * once. Holiday sets are checked in order: Halloween, then Christmas, then Valentines, then
 * regular scenes. Only the first holiday that matches is used.
 */
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Network;

namespace JALVEDOR.ZenriTia
{
	public class EnvironmentSceneLoader
	{
		#region Enumerations
		public enum EnvironmentType
		{
			PlayerBase,
			PvP,
			Mission,
			Arena,
		}
		#endregion
		
		#region Static Fields
		static string SCENE_DEFINITION_PATH = "EnvironmentScenes";
		static EnvironmentSceneDefinition sceneDefinition;
		#endregion
		
		#region Static Constructor
		static EnvironmentSceneLoader()
		{
			sceneDefinition = UnityEngine.Resources.Load(SCENE_DEFINITION_PATH) as EnvironmentSceneDefinition;
		}
		#endregion
		
		#region Methods
		public static void LoadEnvironment(EnvironmentType pType)
		{
			if(ServerTime.IsKnown == false)
			{
				// The closure captures pType, so the deferred load still uses the type that was
				// requested.
				NotifyDelegate serverTimeResolvedListener = delegate() {
					PerformEnvironmentLoading(pType);
				};
				NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.ZenriTia.ServerTimeNotification.SERVER_TIME_UPDATED", serverTimeResolvedListener);
			}
			else
			{
				PerformEnvironmentLoading(pType);
			}	
		}
		static void PerformEnvironmentLoading(EnvironmentType pType)
		{
			string sceneName = string.Empty;
			
			if(JALVEDOR.Helpers.IsHalloween())
			{
				sceneName = GetSceneName(sceneDefinition.HalloweenScenes, pType);
			}
			else if(JALVEDOR.Helpers.IsChristmas())
			{
				sceneName = GetSceneName(sceneDefinition.ChristmasScenes, pType);
			}
			else if(JALVEDOR.Helpers.IsValentines())
			{
				sceneName = GetSceneName(sceneDefinition.ValentinesScenes, pType);
			}
			else
			{
				sceneName = GetSceneName(sceneDefinition.RegularScenes, pType);
			}
			// Additive loading keeps scenes that are already open, such as the HUD and logic
			// scenes loaded by the battle context.
			UnityEngine.Application.LoadLevelAdditiveAsync(sceneName);
		}
		
		public static string GetSceneName(EnvironmentSceneDefinition.Definition pDefinition, EnvironmentType pType)
		{
			string sceneName = string.Empty;
			switch(pType)
			{
			case EnvironmentType.Arena:
				sceneName = pDefinition.Arena;
				break;
			case EnvironmentType.Mission:
				sceneName = pDefinition.Mission;
				break;
			case EnvironmentType.PlayerBase:
				sceneName = pDefinition.PlayerBase;
				break;
			case EnvironmentType.PvP:
				sceneName = pDefinition.PvP;
				break;
			// Any value outside the four declared members, for example (EnvironmentType)7, falls
			// back to the player base scene.
			default:
				sceneName = pDefinition.PlayerBase;
				break;
			}
			return sceneName;
		}
		#endregion
	}
}
