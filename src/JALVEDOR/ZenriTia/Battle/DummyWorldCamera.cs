/*
 * Implements IBattleWorldCamera with no effect: the gesture toggle is ignored.
 */
namespace JALVEDOR.ZenriTia.Battle
{
	public class DummyWorldCamera : IBattleWorldCamera
	{
		public DummyWorldCamera()
		{
		}

		public void EnableGestureHandler(bool pEnable)
		{
		}
	}
}
