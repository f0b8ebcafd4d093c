/*
 * Tracks stacked percentage modifiers for each attribute that an IAttributeProvider reports,
 * keeping one AttributeModifier per attribute. Modified values are always computed on demand from
 * the provider's current base value. Additive and multiplicative requests share one path, which
 * samples the value before and after stacking and raises an applied event with both values.
 * Modifiers advance only when Update is called, and an expired event is raised when a modifier
 * reports expiry. Replacing the provider discards every modifier and rebuilds the set for the new
 * provider's attributes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace JALVEDOR.ZenriTia.Skill
{		
	public class GenericAttributeModifier
	{
		public event Action<float, float, AttributeType, float> AttributeModificationApplied;
		public event Action<float, float, AttributeType> AttributeModificationExpired;
		/// <summary>
		/// Substituted for any negative duration, so a negative duration asks for an effectively
		/// unbounded modification.
		/// </summary>
		private const int DURATION_LONGER_THAN_A_BATTLE = 1000000;

		/// <summary>
		/// Has one entry per available attribute. The Modify methods ignore keys that are missing
		/// here, and GetModifiedAttribute throws on them.
		/// </summary>
		private Dictionary<AttributeType, AttributeModifier> modifiersCollection;
		/// <summary>
		/// Cached from the provider and used as the iteration order in Update and GetDebugString.
		/// </summary>
		private AttributeType[] attributesToModify;
		protected IAttributeProvider attributeProvider;


		public GenericAttributeModifier( IAttributeProvider pAttributeProvider )
		{
			modifiersCollection = new Dictionary<AttributeType, AttributeModifier>( AttributeTypeComparer.Instance );
			SetAttributeProvider( pAttributeProvider );
		}
		

		public IAttributeProvider AttributeProvider
		{
			get { return attributeProvider; }
		}


		public void SetAttributeProvider( IAttributeProvider pAttributeProvider )
		{
			// Clearing first drops every stacked modification from the old provider without
			// raising any expired events.
			modifiersCollection.Clear();
			attributeProvider = pAttributeProvider;
			attributesToModify = attributeProvider.GetAvailableAttributes();
			for( int i = 0 ; i < attributesToModify.Length ; ++i )
			{
				// If the provider returns a duplicate attribute type, Add throws.
				modifiersCollection.Add( attributesToModify[ i ], new AttributeModifier() );
			}
		}


		/// <summary>
		/// Each attribute is handled independently, so one call can raise several expired events.
		/// </summary>
		public virtual void Update()
		{
			for( int i = 0 ; i < attributesToModify.Length ; ++i )
			{
				UpdateAttribute( attributesToModify[ i ] );
			}
		}


		/// <summary>
		/// Created once and shared by all instances; it routes to StackAdditiveModification.
		/// </summary>
		private static readonly Action<AttributeModifier, float, float> ApplyAdditiveModification =
		(AttributeModifier modifier, float percent, float duration) =>
		{
			modifier.StackAdditiveModification( percent, duration );
		};
		public void ModifyAttribute( AttributeType pAttributeType, float pPercentage, float pDuration )
		{
			ModifyAttributeCommon( pAttributeType, pPercentage, pDuration, ApplyAdditiveModification );
		}


		/// <summary>
		/// Created once and shared by all instances; it routes to StackResultScale.
		/// </summary>
		private static readonly Action<AttributeModifier, float, float> ApplyMultiplicativeModification =
		(AttributeModifier modifier, float percent, float duration) =>
		{
			modifier.StackResultScale( percent, duration );
		};
		public void ModifyAttributeMultiplicatively( AttributeType pAttributeType, float pPercentage, float pDuration )
		{
			ModifyAttributeCommon( pAttributeType, pPercentage, pDuration, ApplyMultiplicativeModification );
		}


		/// <summary>
		/// An unknown attribute type is silently ignored and raises no event. Listeners receive the
		/// caller's original duration: for a duration of -1, the modifier gets 1000000 but the
		/// event still reports -1.
		/// </summary>
		private void ModifyAttributeCommon( AttributeType pAttributeType, float pPercentage, float pDuration, Action<AttributeModifier, float, float> pApplyAttributeModification )
		{
			if( modifiersCollection.ContainsKey( pAttributeType ) )
			{
				float previousValue = GetModifiedAttribute( pAttributeType );
				AttributeModifier modifier = modifiersCollection[ pAttributeType ];
				float duration = pDuration;
				if( duration < 0 )
				{
					duration = DURATION_LONGER_THAN_A_BATTLE;
				}

				pApplyAttributeModification( modifier, pPercentage, duration );

				float afterValue = GetModifiedAttribute( pAttributeType );
				OnAttributeModified( previousValue, afterValue, pAttributeType, pDuration );
			}
		}


		public bool CanModifyAttribute( AttributeType pAttributeType )
		{
			return modifiersCollection.ContainsKey( pAttributeType );
		}


		public float GetModifiedAttribute( AttributeType pAttributeType )
		{
			// Throws KeyNotFoundException for an attribute that the provider did not list.
			AttributeModifier modifier = modifiersCollection[ pAttributeType ];
			float value = modifier.CalculateModifiedAttribute( attributeProvider.GetAttribute( pAttributeType ) );
			// Clamps at zero; for example, if the modifier turns a base of 10 into -5, the result
			// is 0.
			return Mathf.Max( value, 0 );
		}
		

		private void UpdateAttribute( AttributeType pAttributeType )
		{
			// Sampled before modifier.Update because that call can change the result. The after
			// value is read only when the modifier has expired.
			float previousValue = GetModifiedAttribute( pAttributeType );
			AttributeModifier modifier = modifiersCollection[ pAttributeType ];
			bool expired = modifier.Update();

			if( expired )
			{
				float afterValue = GetModifiedAttribute( pAttributeType );
				OnAttributeModificationExpired( previousValue, afterValue, pAttributeType );
			}
		}


		/// <summary>
		/// Protected so that subclasses can raise it. The null check skips the call when no handler
		/// is attached.
		/// </summary>
		protected void OnAttributeModified( float pPreviousValue, float pAfterValue, AttributeType pAttributeType, float pDuration )
		{
			if( AttributeModificationApplied != null )
			{
				AttributeModificationApplied( pPreviousValue, pAfterValue, pAttributeType, pDuration );
			}
		}


		protected void OnAttributeModificationExpired( float pPreviousValue, float pAfterValue, AttributeType pAttributeType )
		{
			if( AttributeModificationExpired != null )
			{
				AttributeModificationExpired( pPreviousValue, pAfterValue, pAttributeType );
			}
		}


		public string GetDebugString()
		{
			// Produces text like "[ (X: 10 -> 12), (Y: 5 -> 5) ]", showing the original and then
			// the modified value. With no attributes the result is "[  ]".
			StringBuilder resultString = new StringBuilder();
			resultString.Append( "[ " );
			for( int i = 0 ; i < attributesToModify.Length ; ++i )
			{
				AttributeType type = attributesToModify[ i ];
				float modifiedValue = GetModifiedAttribute( type );
				float originalValue = AttributeProvider.GetAttribute( type );

				resultString.Append( "(" );
				resultString.Append( type.ToString() );
				resultString.Append( ": " );
				resultString.Append( originalValue );
				resultString.Append( " -> " );
				resultString.Append( modifiedValue );
				resultString.Append( ")" );

				// Adds a separator only between entries, not after the last one.
				if( i < attributesToModify.Length - 1 )
				{
					resultString.Append( ", " );
				}
			}
			resultString.Append( " ]" );
			return resultString.ToString();
		}
	}
}
