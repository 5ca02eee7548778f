// Stands in for 2D Toolkit's tk2dFontData: a font asset (no glyphs here).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}
