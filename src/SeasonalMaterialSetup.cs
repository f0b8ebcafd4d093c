/*
 * On Awake, replaces the required Renderer's material with the one the assigned definition lists
 * for the current season. If the season is not known, it uses the persisted season, but only when
 * considerPersistentSeason is enabled. Otherwise the material is left unchanged.
 */
using UnityEngine;
using AnnualSeason = JALVEDOR.Helpers.AnnualSeason;

[RequireComponent(typeof(Renderer))]
public class SeasonalMaterialSetup : MonoBehaviour
{
	[SerializeField]
	private bool considerPersistentSeason;
	
	[SerializeField]
	private SeasonalMaterialDefinition definition;
	
	public bool IsConsideringPersistentSeason
	{
		get
		{
			return considerPersistentSeason;
		}
	}
	
	public SeasonalMaterialDefinition Definition
	{
		get
		{
			return definition;
		}
	}
	
	void Awake()
	{
		if(JALVEDOR.Helpers.IsSeasonKnown())
		{
			AnnualSeason season = JALVEDOR.Helpers.GetCurrentSeason();
			UpdateMaterial(season);
		}
		else if(IsConsideringPersistentSeason)
		{
			AnnualSeason season = JALVEDOR.Helpers.GetPersistedSeason();
			UpdateMaterial(season);
		}
	}
	
	void UpdateMaterial(AnnualSeason pSeason)
	{
		SeasonalMaterialDefinition.MaterialDefinition definition =
			this.definition.GetDefinition(pSeason);
		
		// If the definition has no entry for the season, the renderer keeps its current material.
		if(definition != null)
		{
			// Assigning renderer.material gives this renderer its own material instance.
			renderer.material = definition.Material;
		}
	}
}
