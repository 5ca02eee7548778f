// Stands in for 2D Toolkit's tk2dClippedSprite: a sprite showing only its clip rectangle (0..1 of the sprite).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Rect ClipRect = new Rect(0, 0, 1, 1);
}
