using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.Animation.Model;
using UnityEngine;

namespace JALVEDOR.Animation.Data
{
	/// <summary>
	/// A deserialized animation group, copied out of its stored form so that form can be dropped,
	/// from which the playable MeshAnimationGroup is built.
	/// </summary>
	public class MeshAnimationGroupData
	{
		public MeshAnimationGroupData(MeshAnimationGroupSerializable pSource)
		{
			this.ModelName = pSource.modelName;
			this.Fps = pSource.fps;
			this.BoneNames = pSource.boneNames.ToArray();
			this.UV = new Vector2[pSource.uv.Count / 2];
			for (int i = 0; i < this.UV.Length; i++)
			{
				this.UV[i] = new Vector2(pSource.uv[i * 2], pSource.uv[i * 2 + 1]);
			}
			this.Triangles = pSource.triangles.ToArray();
			this.Animations = new Dictionary<string, MeshAnimationData>();
			foreach (MeshAnimationSerializable animation in pSource.animations)
			{
				this.Animations[animation.name] = new MeshAnimationData(animation, this.BoneNames);
			}
		}

		public string ModelName { get; private set; }

		public float Fps { get; private set; }

		public string[] BoneNames { get; private set; }

		public Vector2[] UV { get; private set; }

		public int[] Triangles { get; private set; }

		public Dictionary<string, MeshAnimationData> Animations { get; private set; }

		/// <summary>
		/// Coroutine: builds the group, waits until all its animations are built, then hands it to
		/// pCallback.
		/// </summary>
		public IEnumerator GetAnimationGroup(Action<MeshAnimationGroup> pCallback)
		{
			MeshAnimationGroup group = new MeshAnimationGroup(this);
			while (!group.IsLoaded)
			{
				yield return null;
			}
			pCallback(group);
		}
	}
}
