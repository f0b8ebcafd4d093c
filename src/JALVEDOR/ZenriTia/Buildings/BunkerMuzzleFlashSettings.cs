/*
 * Holds scene-authored settings for a bunker's firing effects: the muzzle flash position, the
 * perimeter shape used to place effects, and a list of firing angles marked invalid, each exposed
 * through a getter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BunkerMuzzleFlashSettings : MonoBehaviour
	{
		[SerializeField]
		protected UnityEngine.Transform zFacingMuzzleFlashPosition;
		public UnityEngine.Transform MuzzleFlashPosition
		{
			get { return this.zFacingMuzzleFlashPosition; }
		}

		[SerializeField]
		protected BunkerFXPerimeterShape approximateBuildingShape;
		public BunkerFXPerimeterShape EffectPlacementPerimeterShape
		{
			get { return this.approximateBuildingShape; }
		}

		[SerializeField]
		protected List<InvalidFiringAngle> invalidFiringAngles = new List<InvalidFiringAngle>();
		public List<InvalidFiringAngle> InvalidFiringAngles
		{
			get { return this.invalidFiringAngles; }
		}
	}
}
