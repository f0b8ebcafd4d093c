/*
 * Maps a MagicID to its list of effect prefabs through a linear search over serialized pairs. The
 * first pair with a matching ID wins. An ID with no pair yields null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
	public class MagicEffectDefinition : ScriptableObject
	{
		#region Public Fields
		
		public List<MagicEffectPair> MagicEffects;
		
		#endregion
		
		#region Methods
		
		public List<BaseMagicEffectItem> GetEffectListById(MagicID pID)
		{
			foreach(MagicEffectPair effectPair in MagicEffects)
			{
				if(effectPair.ID == pID)
				{
					return effectPair.Effects;
				}
			}
			
			return null;
		}
		
		#endregion
	}

	#region Custom Classes
	
	[System.Serializable]
	public class MagicEffectPair
	{
		public MagicID ID;
		public List<BaseMagicEffectItem> Effects;
	}
	
	#endregion
}
