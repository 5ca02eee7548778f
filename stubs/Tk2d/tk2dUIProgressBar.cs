// Stands in for 2D Toolkit's tk2dUIProgressBar: a bar filled to Value (0..1).
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    float value;

    public float Value
    {
        get { return value; }
        set { this.value = System.Math.Clamp(value, 0f, 1f); }
    }
}
