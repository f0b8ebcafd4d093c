/*
 * Drives the pooled graphics for one magic id through its stages. A shared definition, loaded once
 * from Resources, lists the effect prefabs for each id. Preload makes preloadCapacity copies of
 * each prefab under the battle pool and queues them by effect type. PreStartMagic runs the
 * PreStart items in sequence, StartMagic shows the OnField items and the front Controllable item,
 * UpdateMagic forwards the position, OnTargetsAffected lends out OnTarget items until each reports
 * back, and EndMagic and Dispose end and destroy the queued items. Before Preload, the stages do
 * nothing and PreStartMagic calls its callback at once.
 */
using JALVEDOR.ZenriTia.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
	public class BattleMagicGraphic : IDisposable, IBattleMagicGraphics
	{
		/// <summary>
		/// Compares the enum by value and hashes it as its int, giving the dictionary a comparer
		/// made for this type.
		/// </summary>
		protected class MagicEffectTypeComparer : IEqualityComparer<MagicEffectType>
		{
			static MagicEffectTypeComparer instance;
			private MagicEffectTypeComparer() { }
			public static MagicEffectTypeComparer Instance
			{
				get {
					if (instance == null)
					{
						instance = new MagicEffectTypeComparer();
					}
					return instance;
				}
			}

			public bool Equals(MagicEffectType pX, MagicEffectType pY)
			{
				return pX == pY;
			}

			public int GetHashCode(MagicEffectType pObj)
			{
				return (int)pObj;
			}
		}

		protected static readonly string definitionPath;
		protected static MagicEffectDefinition effectDefinition;
		/// <summary>
		/// Runs once for the type, so every instance shares one loaded definition.
		/// </summary>
		static BattleMagicGraphic()
		{
			definitionPath = "Magic/MagicEffectDefinition";
			if (effectDefinition == null)
			{
				effectDefinition = Resources.Load<MagicEffectDefinition>(definitionPath);
			}
		}

		protected MagicID id;
		protected Dictionary<MagicEffectType, Queue<BaseMagicEffectItem>> effectInstances;
		protected Action preStartCallback;
		public BattleMagicGraphic(MagicID pID)
		{
			id = pID;
		}

		public virtual void Preload()
		{
			List<BaseMagicEffectItem> magicEffectList = effectDefinition.GetEffectListById(id);
			// A null list means the id has no effects, and effectInstances then stays null.
			if (magicEffectList != null)
			{

				effectInstances = new Dictionary<MagicEffectType, Queue<BaseMagicEffectItem>>(MagicEffectTypeComparer.Instance);

				foreach (BaseMagicEffectItem item in magicEffectList)
				{
					// Items with the same effectType share one queue.
					if (!effectInstances.ContainsKey(item.effectType))
					{
						effectInstances.Add(item.effectType, new Queue<BaseMagicEffectItem>());
					}
					for (int i = 0; i < item.preloadCapacity; ++i)
					{
						// Each copy is parented under the battle pool and then told to preload,
						// which hides it by default.
						GameObject instance = (GameObject)UnityEngine.Object.Instantiate(item.gameObject);
						instance.transform.parent = BattlePool.Instance.CachedTransform;
						BaseMagicEffectItem effectItem = instance.GetComponent<BaseMagicEffectItem>();
						effectInstances[item.effectType].Enqueue(effectItem);
						effectItem.OnPreload();
					}
				}
			}
		}
		public virtual void PreStartMagic(Vector3 pPosition, int pRadius, Action pOnPreStartCompleted, Vector3 pTargetPosition = default(Vector3))
		{
			if (effectInstances != null && effectInstances.ContainsKey(MagicEffectType.PreStart))
			{
				// Only the latest callback is kept. It runs when an item calls its pre-start
				// callback, not when the sequence ends.
				preStartCallback = pOnPreStartCompleted;
				BattleUtils.CoroutineProcessor.StartCoroutine(TriggerPreStartMagicInSequence(pPosition, pRadius, pTargetPosition));
			}
			else
			{
				// Without PreStart items, the completion callback runs synchronously.
				pOnPreStartCompleted();
			}
		}

		protected virtual IEnumerator TriggerPreStartMagicInSequence(Vector3 pPosition, int pRadius, Vector3 pTargetPosition)
		{
			// Each item's pre-start coroutine finishes before the next item is activated.
			foreach (BaseMagicEffectItem item in effectInstances[MagicEffectType.PreStart])
			{
				item.gameObject.SetActive(true);
				yield return BattleUtils.CoroutineProcessor.StartCoroutine(item.OnPreStartMagic(pPosition, pRadius, OnPreStartCallback, pTargetPosition));
			}
		}

		/// <summary>
		/// Its signature matches PreStartCallback so items can call it with any arguments, and the
		/// arguments are ignored.
		/// </summary>
		private void OnPreStartCallback(params object[] parameters)
		{
			if (preStartCallback != null)
			{
				preStartCallback();
			}
		}

		public virtual void StartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			if (effectInstances != null && effectInstances.ContainsKey(MagicEffectType.OnField))
			{
				foreach (BaseMagicEffectItem item in effectInstances[MagicEffectType.OnField])
				{
					item.gameObject.SetActive(true);
					item.OnStartMagic(pPosition, pRadius, pDuration);
				}
			}

			if (effectInstances != null && effectInstances.ContainsKey(MagicEffectType.Controllable))
			{
				// Peek leaves the item in the queue, so GetCurrentPosition later reads this same
				// item.
				BaseMagicEffectItem item = effectInstances[MagicEffectType.Controllable].Peek();
				item.gameObject.SetActive(true);
				item.OnStartMagic(pPosition, pRadius, pDuration);
			}
		}

		public virtual void UpdateMagic(Vector3 pCurrentPosition)
		{
			if (effectInstances != null)
			{
				if (effectInstances.ContainsKey(MagicEffectType.OnField))
				{
					foreach (BaseMagicEffectItem item in effectInstances[MagicEffectType.OnField])
					{
						item.OnUpdateMagic(pCurrentPosition);
					}
				}

				if (effectInstances.ContainsKey(MagicEffectType.Controllable))
				{
					foreach (BaseMagicEffectItem item in effectInstances[MagicEffectType.Controllable])
					{
						item.OnUpdateMagic(pCurrentPosition);
					}
				}
			}
		}

		public virtual Vector3 GetCurrentPosition()
		{
			if (effectInstances != null && effectInstances.ContainsKey(MagicEffectType.Controllable))
			{
				BaseMagicEffectItem item = effectInstances[MagicEffectType.Controllable].Peek();
				return item.CachedTransform.position;
			}
			return Vector3.zero;
		}

		public virtual Vector3 GetTargetPosition()
		{
			return Vector3.zero;
		}

		public virtual void OnTargetsAffected(AStarList<IAttackableEntity> pLastAffectedTargets)
		{
			if (effectInstances != null && effectInstances.ContainsKey(MagicEffectType.OnTarget))
			{
				// Lends out no more items than are queued: 5 targets and 3 queued items means only
				// the first 3 targets get an effect.
				int count = Mathf.Min(pLastAffectedTargets.Count, effectInstances[MagicEffectType.OnTarget].Count);
				for (int i = 0; i < count; i++)
				{
					// A dequeued item is out of the pool until it reports back through
					// OnTargetAffectDone.
					BaseMagicEffectItem item = effectInstances[MagicEffectType.OnTarget].Dequeue();
					item.gameObject.SetActive(true);
					item.OnTargetsAffected(pLastAffectedTargets[i], OnTargetAffectDone);
				}
			}
		}

		protected virtual void OnTargetAffectDone(BaseMagicEffectItem item)
		{
			// Puts the item at the back of its queue, moves it back under the battle pool and
			// hides it.
			effectInstances[MagicEffectType.OnTarget].Enqueue(item);
			item.CachedTransform.parent = BattlePool.Instance.CachedTransform;
			item.gameObject.SetActive(false);
		}

		public virtual void EndMagic()
		{
			if (effectInstances != null)
			{
				// Items currently lent to targets are in no queue, so this loop and Dispose skip
				// them.
				foreach (Queue<BaseMagicEffectItem> items in effectInstances.Values)
				{
					foreach (BaseMagicEffectItem item in items)
					{
						item.OnEndMagic();
					}
				}
			}
		}

		public virtual void Dispose()
		{
			if (effectInstances != null)
			{
				foreach (Queue<BaseMagicEffectItem> items in effectInstances.Values)
				{
					foreach (BaseMagicEffectItem item in items)
					{
						// Destroy receives the GameObject, so the pooled objects are removed
						// from the scene along with the component.
						UnityEngine.Object.Destroy(item.gameObject);
					}
					items.Clear();
				}
				// effectInstances is left non-null but empty, so later calls find no keys and do
				// nothing.
				effectInstances.Clear();
			}
		}
	}
}
