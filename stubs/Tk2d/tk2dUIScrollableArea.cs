// Stands in for 2D Toolkit's tk2dUIScrollableArea: a scrolling area whose content sits under contentContainer.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;
}
