/*
 * Implements IBattleWorldCamera by passing gesture-handler enabling to a WorldCameraController.
 */
namespace JALVEDOR.ZenriTia.Battle
{
	public class BattleWorldCamera : IBattleWorldCamera
	{
		public BattleWorldCamera(WorldCameraController pCameraController)
		{
			this.cameraController = pCameraController;
		}

		public void EnableGestureHandler(bool pEnable)
		{
			cameraController.SetGestureHandlerActive(pEnable);
		}

		private WorldCameraController cameraController;
	}
}
