using System.Collections.Generic;

namespace JALVEDOR.Animation
{
	/// <summary>
	/// Registry of the live mesh animators; an animator leaves it when it is destroyed.
	/// </summary>
	public static class MeshAnimatorController
	{
		private static readonly HashSet<MeshAnimator> animators = new HashSet<MeshAnimator>();

		public static void RemoveAnimator(MeshAnimator pAnimator)
		{
			animators.Remove(pAnimator);
		}
	}
}
