/*
 * Keeps a static registry of GameObjects with one list per ShakeTarget value, and runs a given
 * shake on every object registered under one target. Objects are added and removed through the
 * static methods, and Shake reads the same shared lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Effects
{
	public class ShakeTargetHandler
	{
		private static readonly int SHAKE_TARGET_COUNT;
		private static List<GameObject>[] targets;
		static ShakeTargetHandler()
		{
			// The list count equals the number of enum names, so indexing by (int)type only works
			// for values from zero up to that count minus one.
			SHAKE_TARGET_COUNT = Enum.GetNames(typeof(ShakeTarget)).Length;
			targets = new List<GameObject>[SHAKE_TARGET_COUNT];
			for (int i = 0; i < targets.Length; i++)
			{
				targets[i] = new List<GameObject>();
			}
		}

		public static void Register(GameObject pGameObject, ShakeTarget type)
		{
			targets[(int)type].Add(pGameObject);
		}

		public static void Unregister(GameObject pGameObject, ShakeTarget type)
		{
			targets[(int)type].Remove(pGameObject);
		}

		public void Shake(ShakeTarget pTarget, AbstractShake pShake)
		{
			List<GameObject> gameObjects = targets[(int)pTarget];
			for (int i = 0; i < gameObjects.Count; i++)
			{
				GameObject gameObject = gameObjects[i];
				pShake.Shake(gameObject);
			}
		}
	}
}
