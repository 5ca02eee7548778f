// Stands in for 2D Toolkit's tk2dUIItem: a clickable UI item; the host clicks it with SimulateClick.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event System.Action OnClick;

    // Clicks the item as a touch would: only an enabled item on an active object answers; as in the engine, an
    // exception in a handler is logged and the game goes on.
    public bool SimulateClick()
    {
        if (!enabled || !gameObject.activeInHierarchy || OnClick == null) return false;
        try { OnClick(); }
        catch (System.Exception e) { Debug.LogException(e); }
        return true;
    }
}
