/*
 * Asset holding lists of text entry ids per season, edited through serialized fields.
 */
using UnityEngine;
using JALVEDOR.NC;

public class SeasonalTextDefinition : ScriptableObject
{
    [SerializeField]
    private TextDefinition[] definitions;

    public TextDefinition[] Definitions
    { get{ return definitions; } }

    public TextDefinition GetDefinition(JALVEDOR.Helpers.AnnualSeason pSeason)
    {
        // Scans the array in order, so if a season appears twice only its earliest definition is
        // returned. No match returns null, and a null array throws when the loop starts.
        foreach(TextDefinition def in definitions)
        {
            if(pSeason == def.Season)
            {
                return def;
            }
        }

        return null;
    }

    [System.Serializable]
    public class TextDefinition
    {
        [SerializeField]
        public JALVEDOR.Helpers.AnnualSeason season;

        [TextEntry]
        [SerializeField]
        private int[] textEntryList;

        public JALVEDOR.Helpers.AnnualSeason Season
        { get{ return season; } }

        public int[] TextEntries
        { get{ return textEntryList; } }
    }
}
