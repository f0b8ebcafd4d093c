using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Skill
{
	/// <summary>
	/// The timed modifications stacked on one attribute. Additive ones are fractions summed onto
	/// the base value (0.2 adds 20 percent); result scales multiply the result (0.5 halves it).
	/// Durations run on the battle clock (BattleUtils.Time).
	/// </summary>
	public class AttributeModifier
	{
		private class Modification
		{
			public uint Id;
			public float Value;
			public float ExpiryTime;
			public int SourceId;
			public AttributeModifierStackingSemantics Semantics;
		}

		private readonly List<Modification> modifications = new List<Modification>();
		private uint nextId = 1;

		public void StackAdditiveModification(float pValue, float pDuration)
		{
			Stack(pValue, pDuration, 0, AttributeModifierStackingSemantics.Add);
		}

		public void StackResultScale(float pScale, float pDuration)
		{
			Stack(pScale, pDuration, 0, AttributeModifierStackingSemantics.PostMultiply);
		}

		/// <summary>
		/// Adds a modification and returns its id. A non-zero pSourceId replaces the earlier
		/// modification of the same source and semantics instead of stacking on it.
		/// </summary>
		public uint Stack(float pValue, float pDuration, int pSourceId, AttributeModifierStackingSemantics pSemantics)
		{
			Modification modification = null;
			if (pSourceId != 0)
			{
				modification = modifications.Find(m => m.SourceId == pSourceId && m.Semantics == pSemantics);
			}

			if (modification == null)
			{
				modification = new Modification();
				modification.Id = nextId++;
				modifications.Add(modification);
			}

			modification.Value = pValue;
			modification.ExpiryTime = BattleUtils.Time.Time + pDuration;
			modification.SourceId = pSourceId;
			modification.Semantics = pSemantics;

			return modification.Id;
		}

		/// <summary>
		/// Drops the modification with the given id and semantics; true if there was one.
		/// </summary>
		public bool Remove(uint pId, AttributeModifierStackingSemantics pSemantics)
		{
			return modifications.RemoveAll(m => m.Id == pId && m.Semantics == pSemantics) > 0;
		}

		public float CalculateModifiedAttribute(float pBaseValue)
		{
			float additive = 0;
			float preScale = 1;
			float postScale = 1;

			for (int i = 0; i < modifications.Count; ++i)
			{
				Modification modification = modifications[i];
				switch (modification.Semantics)
				{
					case AttributeModifierStackingSemantics.PreMultiply:
						preScale *= modification.Value;
						break;
					case AttributeModifierStackingSemantics.Add:
						additive += modification.Value;
						break;
					case AttributeModifierStackingSemantics.PostMultiply:
						postScale *= modification.Value;
						break;
				}
			}

			return (pBaseValue * preScale + pBaseValue * additive) * postScale;
		}

		/// <summary>
		/// Removes expired modifications; true if any expired on this call.
		/// </summary>
		public bool Update()
		{
			float now = BattleUtils.Time.Time;
			return modifications.RemoveAll(m => m.ExpiryTime <= now) > 0;
		}
	}
}
