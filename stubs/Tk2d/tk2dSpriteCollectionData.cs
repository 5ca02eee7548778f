// Stands in for 2D Toolkit's tk2dSpriteCollectionData: the sprites' names (the art is a blank placeholder).
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public bool TexturesLoaded { get; private set; } = true;

    public int GetSpriteIdByName(string name) { return Array.FindIndex(spriteDefinitions, d => d.name == name); }

    public void UnloadTextures() { TexturesLoaded = false; }

    internal void LoadTextures() { TexturesLoaded = true; }
}
