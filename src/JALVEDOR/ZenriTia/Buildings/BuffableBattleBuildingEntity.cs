/*
 * Gives a battle building a modifiable attribute set, starting from a
 * BasicBuildingAttributeProvider. Update advances the modifier collection, and setting the scene
 * object hooks an AttributeChangeEffectPlayer, when the object has one, to that same modifier.
 */
using UnityEngine;
using JALVEDOR.AI;
using JALVEDOR.Data;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Skill;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BuffableBattleBuildingEntity : BattleBuildingEntity, IUpdatableBattleBuilding, IAttributeModifiableEntity
	{
		protected AttributeModifierCollection genericAttributeModifier;

		public BuffableBattleBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel,
			Point2D pTopLeftCoord, GameObject pInstantiatedObject) :
				base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			this.genericAttributeModifier = new AttributeModifierCollection(new BasicBuildingAttributeProvider());
		}

		public IAttributeModifier AttributeModifier
		{
			get { return this.genericAttributeModifier; }
		}

		/// <summary>
		/// Absorption reads the DamageSusceptibility attribute, so modifiers on that attribute
		/// apply here.
		/// </summary>
		public override float DamageAbsorption
		{
			get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.DamageSusceptibility); }
		}

		public AttributeChangeEffectPlayer AttributeChangeEffectPlayer { get; protected set; }

		/// <summary>
		/// Reads from SceneObject, so it runs from SetSceneObject after the base call has set it.
		/// </summary>
		protected void InitializeAttributeChangeEffectPlayer()
		{
			this.AttributeChangeEffectPlayer = SceneObject.GetComponent<AttributeChangeEffectPlayer>();
			if(this.AttributeChangeEffectPlayer != null && this.AttributeModifier != null)
			{
				this.AttributeChangeEffectPlayer.Init(this.AttributeModifier);
			}
		}

		public override void SetSceneObject(GameObject pSceneObject)
		{
			base.SetSceneObject(pSceneObject);
			InitializeAttributeChangeEffectPlayer();
		}

		public virtual void Update()
		{
			genericAttributeModifier.Update();
		}
	}
}
