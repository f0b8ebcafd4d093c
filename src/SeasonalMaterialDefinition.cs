/*
 * Asset that maps annual seasons to materials. GetDefinition scans the serialized array in order
 * and returns the first entry whose season matches, or null when none does.
 */
using UnityEngine;
using AnnualSeason = JALVEDOR.Helpers.AnnualSeason;

public class SeasonalMaterialDefinition : ScriptableObject
{
	[SerializeField]
	private MaterialDefinition[] definitions;
	
	public MaterialDefinition[] Definitions
	{
		get
		{
			return definitions;
		}
	}
	
	public MaterialDefinition GetDefinition(AnnualSeason pSeason)
	{
		// If two entries share a season, the later one is never returned.
		foreach(MaterialDefinition iDefinition in definitions)
		{
			if(pSeason == iDefinition.Season)
			{
				return iDefinition;
			}
		}
		return null;
	}
	
	[System.Serializable]
	public class MaterialDefinition
	{
		[SerializeField]
		public AnnualSeason season;
		
		[SerializeField]
		private Material material;
		
		public AnnualSeason Season
		{
			get
			{
				return this.season;
			}
		}
		
		public Material Material
		{
			get
			{
				return this.material;
			}
		}
	}
}
