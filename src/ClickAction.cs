/// <summary>
/// The menu button that was pressed.
/// </summary>
public enum ClickAction
{
    Support,
    Map,
    Purchase,
    Help,
    Close
}
