// Stands in for 2D Toolkit's tk2dUIItem: a clickable UI item; the host touches it with SimulateClick and SimulatePress.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event System.Action OnClick, OnDown, OnUp;

    // Clicks the item as a touch would: only an enabled item on an active object answers; as in the engine, an
    // exception in a handler is logged and the game goes on.
    public bool SimulateClick() { return Raise(OnClick); }

    // Holds the item down, or lifts the touch off it: up, then the click a lift over the item makes.
    public bool SimulatePress(bool down) { return down ? Raise(OnDown) : Raise(OnUp) | Raise(OnClick); }

    bool Raise(System.Action touch)
    {
        if (!enabled || !gameObject.activeInHierarchy || touch == null) return false;
        try { touch(); }
        catch (System.Exception e) { Debug.LogException(e); }
        return true;
    }
}
