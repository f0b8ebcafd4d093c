/*
 * Base component for one pooled magic effect object. It holds the effect type and preload count
 * that the pool reads, caches its transform, and offers virtual lifecycle hooks for subclasses to
 * override. By default, preloading hides the object, starting moves it to the given position, and
 * the other hooks do nothing.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.MovementSystem;
using System;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
	public class BaseMagicEffectItem : MonoBehaviour
	{
		public MagicEffectType effectType;
		public int preloadCapacity = 1;
		private Transform cachedTransform;
		/// <summary>
		/// -1 means the prefab's start size has not been read yet.
		/// </summary>
		private float baseStartSize = -1f;
		public Transform CachedTransform
		{
			get {
				// ReferenceEquals skips Unity's overloaded null check, so the transform is fetched
				// only once.
				if (ReferenceEquals(cachedTransform, null))
				{
					cachedTransform = transform;
				}
				return cachedTransform;
			}
		}

		public delegate void PreStartCallback(params object[] parameters);

		public virtual void OnPreload()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Yields nothing by default, so a caller waiting on this coroutine continues at once.
		/// </summary>
		public virtual IEnumerator OnPreStartMagic(Vector3 pPosition, int pRadius, PreStartCallback pOnPreStartCallback, Vector3 pTargetPosition)
		{
			yield break;
		}

		public virtual void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			CachedTransform.position = pPosition;
		}

		public virtual void OnUpdateMagic(Vector3 pCurrentPosition)
		{

		}

		public virtual void OnTargetsAffected(IAttackableEntity pLastAffectedTarget, Action<BaseMagicEffectItem> pTargetsAffectCallback)
		{

		}

		public virtual void OnEndMagic()
		{

		}

		public virtual void Dispose()
		{

		}

		/// <summary>
		/// Sizes the particles for the magic radius from the prefab's own start size, so a pooled item reused keeps the
		/// same size for the same radius.
		/// </summary>
		protected void ScaleStartSize(int pRadius)
		{
			if (baseStartSize < 0f)
			{
				baseStartSize = particleSystem.startSize;
			}
			// Always scales from the stored base size: a base of 0.5 with radius 3 gives 1.5,
			// however many times the item is reused.
			particleSystem.startSize = baseStartSize * pRadius;
		}
	}
}
