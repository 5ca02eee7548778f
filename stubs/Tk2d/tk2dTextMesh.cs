// Stands in for 2D Toolkit's tk2dTextMesh: keeps its text.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    string pending = "";

    public Color color = Color.white;
    public Color color2 = Color.white;
    public bool useGradient;
    public Vector3 scale = Vector3.one;
    public tk2dFontData font;

    public string text
    {
        get { return pending; }
        set { pending = value ?? ""; }
    }

    // Rebuilds the mesh; there is no mesh to draw here.
    public void Commit() { }
}
