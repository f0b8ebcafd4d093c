using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single Overscreen Text intention can have a custom color / sound.
/// </summary>
[Serializable]
public class OverScreenTextStyle
{
    public string IntentionName;
    public Color Colour = Color.red;
    public string SoundFXId;    
}

/// <summary>
/// Designer-friendly settings for overscreen text
/// </summary>
public class OverScreenTextSettings : ScriptableObject
{
    /// <summary>
    /// A new asset starts with one style per Intention name, in enum order.
    /// </summary>
    public List<OverScreenTextStyle> Settings = InitializeDefaultList();

    static List<OverScreenTextStyle> InitializeDefaultList()
    {
        // Names instead of values are stored so that reordering the enum keeps each style matched
        // to its intention; LoadSettings parses them back.
        string[] enumNames = System.Enum.GetNames( typeof(OverScreenText.Intention) );

        List<OverScreenTextStyle> list = new List<OverScreenTextStyle>( enumNames.Length );

        for(int i = 0; i < enumNames.Length; i++)
        {
            //Create a style and store it's intention by looking up the name by index
            OverScreenTextStyle newStyle = new OverScreenTextStyle();
            newStyle.IntentionName = enumNames[i];

            list.Add(newStyle);
        }

        return list;
    }
}
