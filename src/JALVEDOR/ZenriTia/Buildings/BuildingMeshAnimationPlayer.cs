/*
 * Loads a building's mesh animation group from a serialized asset, loops an idle clip, and plays a
 * random click clip each time the building is selected. The animator, the click names and the
 * selection subscription are only set in the load callback, so LoadAnimation must run first. When
 * a click clip ends, SetToDefault goes back to idle and clears the finished handlers.
 */
using System;

using UnityEngine;

using JALVEDOR.Animation;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BuildingMeshAnimationPlayer:MonoBehaviour {
		
		#region SERIALIZABLE_FIELD
		[SerializeField] TextAsset meshAnimation;
		[SerializeField] int selectAnimationCount;
		#endregion

		#region PRIVATE_FIELDS
		int animationId;
		MeshAnimator meshAnimatior;
		BuildingEntityInput buildingInput;
		string[] clickAnimNames;
		#endregion

		#region PUBLIC_MTEHODS
		public void LoadAnimation(int pBuildingId)
		{
			byte[] aAnimationData = meshAnimation.bytes;
			// Offsets by 65535, so the loader key for building 3 is 65538.
			animationId = 65535 + pBuildingId;
			MeshAnimationLoader.Instance.LoadAnimationGroup (animationId, aAnimationData, OnAnimationLoaded);
		}

		public void CopyToAndLoad(int pBuildingId, GameObject pTarget)
		{
			// Gives the new component this one's asset and click count before it loads.
			BuildingMeshAnimationPlayer anotherPlayer = pTarget.AddComponent<BuildingMeshAnimationPlayer>();
			anotherPlayer.SetData(meshAnimation, selectAnimationCount);
			anotherPlayer.LoadAnimation(pBuildingId);
		}

		public void SetData(TextAsset pMeshAnimation, int pSelectAnimationCount)
		{
			meshAnimation = pMeshAnimation;
			selectAnimationCount = pSelectAnimationCount;
		}
		#endregion

		#region PRIVATE_METHODS
		void OnAnimationLoaded(MeshAnimationGroup pAnimationGroup)
		{
			MeshAnimator[] aMeshAnimators = this.gameObject.GetComponentsInChildren<MeshAnimator>(true);
			meshAnimatior = aMeshAnimators[0];

			meshAnimatior.SetAnimationGroup(pAnimationGroup);

			this.clickAnimNames = new string[this.selectAnimationCount];
			for (int i = 0; i < selectAnimationCount; i++)
			{
				// With selectAnimationCount 3 the names are Click1, Click2 and Click3.
				this.clickAnimNames[i] = "Click" + (i + 1);
			}

			this.SetToDefault(null);

			buildingInput = this.gameObject.GetComponent<BuildingEntityInput>();
			if (buildingInput != null)
			{
				buildingInput.OnEntitySelected += HandleEntitySelected;
			}
		}

		void HandleEntitySelected (Point2D obj)
		{
			// Integer Range excludes the upper bound, so the index runs from 0 to count-1.
			int aRandomIndex = UnityEngine.Random.Range(0, this.selectAnimationCount );
			meshAnimatior.Play(clickAnimNames[aRandomIndex], false);
			meshAnimatior.AnimationFinished += SetToDefault;
		}

		void SetToDefault (MeshAnimation pMeshAnimation) 
		{
			this.meshAnimatior.Play("Idle", true);
			// Assigning null removes every finished handler, so the handler added on each click
			// does not pile up.
			this.meshAnimatior.AnimationFinished = null;
		}

		void OnDestroy()
		{
			// ReferenceEquals checks the plain reference and skips Unity's overloaded null check
			// for destroyed objects.
			if (!object.ReferenceEquals (this.buildingInput, null))
			{
				this.buildingInput.OnEntitySelected -= this.HandleEntitySelected;
			}
		}

		#endregion

	}
}
