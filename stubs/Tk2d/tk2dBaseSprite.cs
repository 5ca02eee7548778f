// Stands in for 2D Toolkit's tk2dBaseSprite: a sprite keeping its collection, sprite name, colour and scale (art is a blank placeholder).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection;
    public int spriteId;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    // The sprite shown; kept even when the collection doesn't list it, since all art is a placeholder.
    public string CurrentSpriteName { get; private set; }

    public bool SetSprite(string name) { return SetSprite(Collection, name); }

    public bool SetSprite(tk2dSpriteCollectionData collection, string name)
    {
        Collection = collection;
        CurrentSpriteName = name;
        spriteId = collection != null ? collection.GetSpriteIdByName(name) : -1;
        return spriteId >= 0;
    }

    public bool SetSprite(tk2dSpriteCollectionData collection, int id)
    {
        Collection = collection;
        spriteId = id;
        CurrentSpriteName = collection != null && id >= 0 && id < collection.spriteDefinitions.Length ? collection.spriteDefinitions[id].name : null;
        return CurrentSpriteName != null;
    }

    public void ReloadTextures()
    {
        if (Collection != null) Collection.LoadTextures();
    }
}
