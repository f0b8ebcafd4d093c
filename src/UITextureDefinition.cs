/*
 * An editor asset that fills uiTextures with every PNG under two project folders.
 * GenerateDefinition clears the list, searches both folders recursively, merges the paths, then
 * loads each one and keeps the ones that load as Texture2D.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;

// Used in editor

public class UITextureDefinition : ScriptableObject
{
    public List<Texture2D> uiTextures;

    readonly string texturePath = "Assets/UIAssets/Atlases/StandardUI/AtlasTextures";
    readonly string backgroundPath = "Assets/UIAssets/Backgrounds";

    public void GenerateDefinition()
    {
        if (uiTextures == null)
        {
            uiTextures = new List<Texture2D>();
        }

        // The list is rebuilt from scratch on each run, so textures removed from disk drop out.
        uiTextures.Clear();

        List<string> files = Directory.GetFiles(texturePath, "*.png", SearchOption.AllDirectories).ToList<string>();
        List<string> backgrounds = Directory.GetFiles(backgroundPath, "*.png", SearchOption.AllDirectories).ToList<string>();

        // Union drops duplicate path strings.
        List<string> filesPaths = files.Union(backgrounds).ToArray().ToList();

        foreach (string filePath in filesPaths)
        {
            if (filePath.EndsWith(".png"))
            {
                Texture2D texture = Resources.LoadAssetAtPath<Texture2D>(filePath);

                // Paths that fail to load as a Texture2D are skipped rather than added as null.
                if (texture != null)
                {
                    uiTextures.Add(texture);
                }
            }
        }
    }
}
