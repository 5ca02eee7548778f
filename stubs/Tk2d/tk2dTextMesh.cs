// Stands in for 2D Toolkit's tk2dTextMesh: keeps its text; Commit (or the next frame) shows it as FormattedText.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    string pending = "";
    bool dirty;

    public Color color = Color.white;
    public Color color2 = Color.white;
    public bool useGradient;
    public Vector3 scale = Vector3.one;
    public tk2dFontData font;

    public string text
    {
        get { return pending; }
        set
        {
            pending = value ?? "";
            dirty = true;
        }
    }

    // The text the mesh shows.
    public string FormattedText { get; private set; }

    public void Commit()
    {
        FormattedText = pending;
        dirty = false;
    }

    void Update()
    {
        if (dirty) Commit();
    }
}
