/*
 * Tracks timed buffs and debuffs on the attributes an IAttributeProvider reports, and computes
 * each attribute's current value from the provider's base value and its modifications. The
 * constructor and SetAttributeProvider create one AttributeModifier for each reported attribute.
 * ModifyAttribute and ModifyAttributeMultiplicatively add modifications and return ids that
 * RemoveAttributeModifier takes. Update, called regularly, drops modifications whose time has run
 * out. Every change reads the value before and after and passes both to the Applied or Expired
 * event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// One AttributeModifier per attribute the provider reports; each modification gets an id so
	/// its source can take it back early. Raises events when a modification starts or expires.
	/// </summary>
	public class AttributeModifierCollection : IAttributeModifier
	{
		/// <summary>
		/// Arguments are the value before, the value after, the attribute and the duration as the
		/// caller passed it, so zero or negative stays as given rather than the substituted
		/// constant.
		/// </summary>
		public event Action<float, float, AttributeType, float> AttributeModificationApplied;
		public event Action<float, float, AttributeType> AttributeModificationExpired;

		/// <summary>
		/// Zero or negative durations last the whole battle.
		/// </summary>
		private const float DURATION_LONGER_THAN_A_BATTLE = 1000000;

		private readonly Dictionary<AttributeType, AttributeModifier> modifiersCollection;
		/// <summary>
		/// Its order sets the order in which Update checks attributes and GetDebugString lists
		/// them.
		/// </summary>
		private AttributeType[] attributesToModify;
		private IAttributeProvider attributeProvider;

		public AttributeModifierCollection(IAttributeProvider pAttributeProvider)
		{
			modifiersCollection = new Dictionary<AttributeType, AttributeModifier>(AttributeTypeComparer.Instance);
			SetAttributeProvider(pAttributeProvider);
		}

		public IAttributeProvider AttributeProvider
		{
			get { return attributeProvider; }
		}

		/// <summary>
		/// Replacing the provider drops every active modification.
		/// </summary>
		public void SetAttributeProvider(IAttributeProvider pAttributeProvider)
		{
			// Clearing first keeps attributes of an earlier provider, and their modifications,
			// from lingering.
			modifiersCollection.Clear();
			attributeProvider = pAttributeProvider;
			attributesToModify = attributeProvider.GetAvailableAttributes();
			for (int i = 0; i < attributesToModify.Length; ++i)
			{
				modifiersCollection[attributesToModify[i]] = new AttributeModifier();
			}
		}

		public void Update()
		{
			for (int i = 0; i < attributesToModify.Length; ++i)
			{
				AttributeType attributeType = attributesToModify[i];
				// Read before expiry, so the event compares the value with the expired
				// modifications still applied against the value without them.
				float previousValue = GetModifiedAttribute(attributeType);
				if (modifiersCollection[attributeType].Update() && AttributeModificationExpired != null)
				{
					AttributeModificationExpired(previousValue, GetModifiedAttribute(attributeType), attributeType);
				}
			}
		}

		/// <summary>
		/// pPercentage is a fraction of the base value: 0.2 on a base of 10 gives 12.
		/// </summary>
		public uint ModifyAttribute(AttributeType pAttributeType, float pPercentage, float pDuration, int pNonStackSourceID = 0)
		{
			return Modify(pAttributeType, pPercentage, pDuration, pNonStackSourceID, AttributeModifierStackingSemantics.Add);
		}

		/// <summary>
		/// Multiplies the result after the additive part: 0.5 together with a 0.2 additive on base
		/// 10 gives (10 + 2) * 0.5 = 6.
		/// </summary>
		public uint ModifyAttributeMultiplicatively(AttributeType pAttributeType, float pPercentage, float pDuration, int pNonStackSourceID = 0)
		{
			return Modify(pAttributeType, pPercentage, pDuration, pNonStackSourceID, AttributeModifierStackingSemantics.PostMultiply);
		}

		/// <summary>
		/// Attributes the provider did not report are ignored and give id 0.
		/// </summary>
		private uint Modify(AttributeType pAttributeType, float pValue, float pDuration, int pNonStackSourceID, AttributeModifierStackingSemantics pSemantics)
		{
			AttributeModifier modifier;
			if (!modifiersCollection.TryGetValue(pAttributeType, out modifier))
			{
				// AttributeModifier numbers its ids from 1, so 0 never names a real modification.
				return 0;
			}

			float previousValue = GetModifiedAttribute(pAttributeType);
			float duration = pDuration > 0 ? pDuration : DURATION_LONGER_THAN_A_BATTLE;
			uint identifier = modifier.Stack(pValue, duration, pNonStackSourceID, pSemantics);

			if (AttributeModificationApplied != null)
			{
				AttributeModificationApplied(previousValue, GetModifiedAttribute(pAttributeType), pAttributeType, pDuration);
			}

			return identifier;
		}

		/// <summary>
		/// pSemantics must match how the modification was added; an id from
		/// ModifyAttributeMultiplicatively needs PostMultiply, or nothing is removed.
		/// </summary>
		public void RemoveAttributeModifier(AttributeType pAttributeType, uint pModifierInstanceIdentifier, AttributeModifierStackingSemantics pSemantics = AttributeModifierStackingSemantics.Add)
		{
			AttributeModifier modifier;
			if (!modifiersCollection.TryGetValue(pAttributeType, out modifier))
			{
				return;
			}

			float previousValue = GetModifiedAttribute(pAttributeType);
			if (modifier.Remove(pModifierInstanceIdentifier, pSemantics) && AttributeModificationExpired != null)
			{
				AttributeModificationExpired(previousValue, GetModifiedAttribute(pAttributeType), pAttributeType);
			}
		}

		public bool CanModifyAttribute(AttributeType pAttributeType)
		{
			return modifiersCollection.ContainsKey(pAttributeType);
		}

		/// <summary>
		/// Never below zero. Throws for an attribute the provider did not report.
		/// </summary>
		public float GetModifiedAttribute(AttributeType pAttributeType)
		{
			float value = modifiersCollection[pAttributeType].CalculateModifiedAttribute(attributeProvider.GetAttribute(pAttributeType));
			// An additive -1.5 on base 10 gives -5, which is returned as 0.
			return Mathf.Max(value, 0);
		}

		public string GetDebugString()
		{
			StringBuilder resultString = new StringBuilder();
			resultString.Append("[ ");
			for (int i = 0; i < attributesToModify.Length; ++i)
			{
				AttributeType type = attributesToModify[i];
				resultString.Append("(").Append(type.ToString()).Append(": ").Append(attributeProvider.GetAttribute(type));
				resultString.Append(" -> ").Append(GetModifiedAttribute(type)).Append(")");
				if (i < attributesToModify.Length - 1)
				{
					resultString.Append(", ");
				}
			}
			resultString.Append(" ]");
			return resultString.ToString();
		}
	}
}
